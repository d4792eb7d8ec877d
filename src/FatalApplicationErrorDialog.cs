using System.Windows.Forms;

namespace NorviTo
{
	public partial class FatalApplicationErrorDialog : Form
	{
		public FatalApplicationErrorDialog()
		{
			InitializeComponent();
			// The logs are written to the same per-user folder as the settings file.
			labelMessage.Text = "An unrecoverable error has occurred.\n\n"
				+ "The error was written to the log in the folder:\n"
				+ CaptureSettings.UserAppDataPath + "\n\n"
				+ "The program will now close.";
		}
	}
}
