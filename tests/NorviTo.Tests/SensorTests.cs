/*
 * Exercises the sensor wrapper and the licensing dialog directly, without MainForm, against the
 * sensor files that Plug and Expose write in the folder from Reset.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorviTo.Wrappers;
using Xunit;
using static NorviTo.Tests.TestEnvironment;

namespace NorviTo.Tests
{
    public class SensorTests
    {
        [Fact]
        public void A900SensorGivesAnImageOfItsFullSize()
        {
            var sensors = Reset();
            // Unbinned capture is needed for the full 1368 by 1896 frame, since Reset turned
            // binning on.
            CaptureSettings.BinnedCapture = false;
            Plug(sensors, "900");
            AutoExposure.Logger = Program.Logger;
            var wrapper = new e2vWrapper { Logger = Program.Logger };

            // Devices are enumerated and then armed before the exposure is dropped, and
            // TransferImage(0) reads the first device's image.
            wrapper.EnumerateDevices();
            wrapper.ArmDevices();
            Expose(sensors, 1368, 1896);
            using (var image = wrapper.TransferImage(0))
            {
                Assert.Equal(new Size(1368, 1896), image.Size);
            }
            wrapper.DisarmDevices();
        }

        [Fact]
        public void LicensingShowsTheSensorsStateAndRefusesAWrongKey()
        {
            var sensors = Reset();
            using (var dialog = new LicensingDialog { XrayWrapper = new e2vWrapper { Logger = Program.Logger } })
            {
                dialog.Show();
                // Before Plug the folder holds no sensor file.
                Assert.Equal("Error licensing, no sensor found", Find<Label>(dialog, "labelStatus").Text);
            }

            Plug(sensors);
            using (var dialog = new LicensingDialog { XrayWrapper = new e2vWrapper { Logger = Program.Logger } })
            {
                dialog.Show();
                // The serial 1234567 from Plug is shown padded to ten digits.
                Assert.Equal("0001234567", Find<Label>(dialog, "labelSerialNumber").Text);
                Assert.Equal("not licensed", Find<Label>(dialog, "labelLicenseState").Text);

                Find<TextBox>(dialog, "textBoxLicenseKey").Text = "not a key";
                Find<Button>(dialog, "buttonApply").PerformClick();
                Assert.Equal("Invalid license.", Find<Label>(dialog, "labelStatus").Text);
                // A malformed key is refused without writing the .eeprom file.
                Assert.False(File.Exists(SensorFile(sensors, ".eeprom")));

                Find<TextBox>(dialog, "textBoxLicenseKey").Text = new string('A', 32);
                Find<Button>(dialog, "buttonApply").PerformClick();
                Assert.Equal("Invalid license.", Find<Label>(dialog, "labelStatus").Text);
                Assert.Equal("not licensed", Find<Label>(dialog, "labelLicenseState").Text);
                // A key of 32 characters gets as far as writing the .eeprom file, yet the dialog
                // still reports an invalid license and the sensor as not licensed.
                Assert.True(File.Exists(SensorFile(sensors, ".eeprom")));
            }
        }
    }
}
