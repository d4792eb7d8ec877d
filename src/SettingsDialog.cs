/*
 * Lets the user edit the static CaptureSettings values and writes them back when the dialog
 * closes. Load copies each setting into its control. The CheckedChanged handlers keep each numeric
 * box enabled only while its checkbox is ticked. FormClosed copies every control back into
 * CaptureSettings. Two buttons open further modal dialogs, and one of them is given the
 * XrayWrapper that the caller set.
 */
using NorviTo.Wrappers;
using System;
using System.Windows.Forms;

namespace NorviTo
{
	public partial class SettingsDialog : Form
	{
		/// <summary>
		/// Only forwarded to the licensing dialog, whose button the constructor hides, so it may
		/// stay unset.
		/// </summary>
		public IXrayWrapper XrayWrapper { get; set; }

		public SettingsDialog()
		{
			InitializeComponent();
			buttonLicensing.Visible = false;
		}

		void SettingsDialog_Load(object sender, EventArgs e)
		{
			// Setting Checked raises CheckedChanged only when the value changes from the designer
			// default of false, and that is what enables the matching numeric box. Assigning
			// NumericUpDown.Value throws if a stored number lies outside the designer range, for
			// example a delay above 90 or a gamma below 20.
			checkBoxAutoAccept.Checked = CaptureSettings.AutoAcceptXray;
			numericUpDownAutoAcceptDelay.Value = CaptureSettings.AutoAcceptDelay;
			// Must be -1 to 3 to match the four cable positions listed in the designer.
			comboBoxOrientation.SelectedIndex = CaptureSettings.SensorOrientation;
			checkBoxBinned.Checked = CaptureSettings.BinnedCapture;

			checkBoxGamma.Checked = CaptureSettings.ApplyGamma;
			numericUpDownGammaAmount.Value = CaptureSettings.GammaAmount;

			checkBoxPreSmoothing.Checked = CaptureSettings.ApplyPreSmoothing;
			numericUpDownPreSmoothing.Value = CaptureSettings.PreSmoothingStrength;

			checkBoxSharpening.Checked = CaptureSettings.ApplySharpening;
			numericUpDownSharpeningEffect.Value = CaptureSettings.SharpeningEffect;
			numericUpDownSharpeningStrength.Value = CaptureSettings.SharpeningStrength;

			checkBoxPostSmoothing.Checked = CaptureSettings.ApplyPostSmoothing;
			numericUpDownPostSmoothing.Value = CaptureSettings.PostSmoothingStrength;
		}

		/// <summary>
		/// Runs on any close, not only through Done, so edits are stored however the dialog is
		/// dismissed.
		/// </summary>
		void SettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			CaptureSettings.AutoAcceptXray = checkBoxAutoAccept.Checked;
			CaptureSettings.AutoAcceptDelay = (int)numericUpDownAutoAcceptDelay.Value;
			CaptureSettings.SensorOrientation = comboBoxOrientation.SelectedIndex;
			CaptureSettings.BinnedCapture = checkBoxBinned.Checked;

			CaptureSettings.ApplyGamma = checkBoxGamma.Checked;
			CaptureSettings.GammaAmount = (int)numericUpDownGammaAmount.Value;

			CaptureSettings.ApplyPreSmoothing = checkBoxPreSmoothing.Checked;
			CaptureSettings.PreSmoothingStrength = (int)numericUpDownPreSmoothing.Value;

			CaptureSettings.ApplySharpening = checkBoxSharpening.Checked;
			CaptureSettings.SharpeningEffect = (int)numericUpDownSharpeningEffect.Value;
			CaptureSettings.SharpeningStrength = (int)numericUpDownSharpeningStrength.Value;

			CaptureSettings.ApplyPostSmoothing = checkBoxPostSmoothing.Checked;
			CaptureSettings.PostSmoothingStrength = (int)numericUpDownPostSmoothing.Value;
		}

		void buttonAdvanced_Click(object sender, EventArgs e)
		{
			using (var dlg = new BaeSensorSettingsDialog())
			{
				dlg.ShowDialog(this);
			}
		}

		void buttonLicensing_Click(object sender, EventArgs e)
		{
			using (var dlg = new LicensingDialog() { XrayWrapper = XrayWrapper })
			{
				dlg.ShowDialog(this);
			}
		}

		void checkBoxAutoAccept_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownAutoAcceptDelay.Enabled = checkBoxAutoAccept.Checked;
		}

		void checkBoxGamma_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownGammaAmount.Enabled = checkBoxGamma.Checked;
		}

		void checkBoxPreSmoothing_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownPreSmoothing.Enabled = checkBoxPreSmoothing.Checked;
		}

		/// <summary>
		/// Both sharpening values depend on this one checkbox.
		/// </summary>
		void checkBoxSharpening_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownSharpeningEffect.Enabled = checkBoxSharpening.Checked;
			numericUpDownSharpeningStrength.Enabled = checkBoxSharpening.Checked;
		}

		void checkBoxPostSmoothing_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownPostSmoothing.Enabled = checkBoxPostSmoothing.Checked;
		}
	}
}
