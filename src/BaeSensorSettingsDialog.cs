using System;
using System.Windows.Forms;

namespace NorviTo
{
	public partial class BaeSensorSettingsDialog : Form
	{
		public BaeSensorSettingsDialog()
		{
			InitializeComponent();
		}

		void BaeSensorSettingsDialog_Load(object sender, EventArgs e)
		{
			// Value throws ArgumentOutOfRangeException for a stored number outside the designer
			// range: 0 to 6 for gain, 0 to 5000 for integration time, 0 to 255 for triggering level.
			numericUpDownGain.Value = CaptureSettings.SensorGain;
			numericUpDownIntegrationTime.Value = CaptureSettings.IntegrationTime;
			numericUpDownTriggeringLevel.Value = CaptureSettings.TriggeringLevel;

			// CheckedChanged fires only on a change, so the folder box stays disabled, as the
			// designer leaves it, when the setting is false.
			checkBoxUseCorrectionFiles.Checked = CaptureSettings.UseCorrectionFiles;
			textBoxCorrectionFilesFolder.Text = CaptureSettings.CorrectionFilesFolder;
		}

		void BaeSensorSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// This runs on every close, including the title-bar button, so edits are always saved.
			// They are read when the sensor is next armed.
			CaptureSettings.SensorGain = (int)numericUpDownGain.Value;
			CaptureSettings.IntegrationTime = numericUpDownIntegrationTime.Value;
			CaptureSettings.TriggeringLevel = (int)numericUpDownTriggeringLevel.Value;

			CaptureSettings.UseCorrectionFiles = checkBoxUseCorrectionFiles.Checked;
			CaptureSettings.CorrectionFilesFolder = textBoxCorrectionFilesFolder.Text.Trim();
		}

		void checkBoxUseCorrectionFiles_CheckedChanged(object sender, EventArgs e)
		{
			textBoxCorrectionFilesFolder.Enabled = checkBoxUseCorrectionFiles.Checked;
		}
	}
}
