using NorviTo.Wrappers;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace NorviTo
{
	public partial class LicensingDialog : Form
	{
		// The license MainForm checks for; images from a sensor without it are watermarked.
		const string LicenseType = "TWAIN";

		// A key is 32 hex digits, the 16 bytes WriteLicense stores on the sensor.
		const int LicenseKeyLength = 16;

		public IXrayWrapper XrayWrapper { get; set; }

		public LicensingDialog()
		{
			InitializeComponent();
		}

		void LicensingDialog_Load(object sender, EventArgs e)
		{
			XrayWrapper.EnumerateDevices();
			var count = XrayWrapper.DeviceIds.Length;

			// A key can only be applied when exactly one sensor is plugged in, so it is clear
			// which sensor receives it; the designer leaves key entry disabled otherwise.
			if (count == 0)
			{
				labelStatus.Text = Properties.Resources.StringLicensingNoSensor;
				return;
			}

			if (count > 1)
			{
				labelStatus.Text = Properties.Resources.StringLicensingMultipleSensors;
				return;
			}

			labelSerialNumber.Text = XrayWrapper.GetSerialNumber(0);
			ShowLicenseState(XrayWrapper.VerifyLicense(0, LicenseType));
			textBoxLicenseKey.Enabled = true;
			buttonApply.Enabled = true;
		}

		void buttonApply_Click(object sender, EventArgs e)
		{
			var key = ParseLicenseKey(textBoxLicenseKey.Text);
			if (key == null)
			{
				labelStatus.Text = Properties.Resources.StringInvalidLicense;
				return;
			}

			// Writing to the sensor blocks this thread, so the label is painted first.
			labelStatus.Text = Properties.Resources.StringUpdating;
			labelStatus.Refresh();

			XrayWrapper.WriteLicense(0, key);
			var licensed = XrayWrapper.VerifyLicense(0, LicenseType);
			ShowLicenseState(licensed);
			labelStatus.Text = licensed ? Properties.Resources.StringLicenseApplied : Properties.Resources.StringInvalidLicense;
		}

		void ShowLicenseState(bool licensed)
		{
			labelLicenseState.Text = licensed ? Properties.Resources.StringLicensed : Properties.Resources.StringNotLicensed;
		}

		/// <summary>
		/// Returns the 16 bytes of a key typed as exactly 32 hex digits, the first pair being the
		/// first byte, or null for any other text. Surrounding whitespace is ignored.
		/// </summary>
		static byte[] ParseLicenseKey(string text)
		{
			var hex = text.Trim();
			if (hex.Length != LicenseKeyLength * 2 || !hex.All(Uri.IsHexDigit))
			{
				return null;
			}

			var key = new byte[LicenseKeyLength];
			for (var i = 0; i < key.Length; i++)
			{
				key[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
			}

			return key;
		}
	}
}
