/*
 * Checks that CaptureSettings properties persist through Settings.ini under UserAppDataPath and
 * read back unchanged, and that WritePrivateProfileString edits one key of an INI section in place
 * or returns false when it cannot write.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static NorviTo.Tests.TestEnvironment;

namespace NorviTo.Tests
{
    public class CaptureSettingsTests
    {
        [Fact]
        public void ASettingWrittenIsReadBackFromTheFile()
        {
            // Reset runs first so that Bounds starts out as Rectangle.Empty.
            Reset();
            Assert.Equal(Rectangle.Empty, CaptureSettings.Bounds);
            CaptureSettings.Bounds = new Rectangle(1, 2, 300, 400);
            CaptureSettings.WindowState = FormWindowState.Maximized;
            CaptureSettings.IntegrationTime = 12.5m;

            // The decimal 12.5m is stored as the text 12.5 and parsed back to the same value.
            Assert.Contains("IntegrationTime=12.5", File.ReadAllText(Path.Combine(CaptureSettings.UserAppDataPath, "Settings.ini")));
            Assert.Equal(new Rectangle(1, 2, 300, 400), CaptureSettings.Bounds);
            Assert.Equal(FormWindowState.Maximized, CaptureSettings.WindowState);
            Assert.Equal(12.5m, CaptureSettings.IntegrationTime);
        }

        [Fact]
        public void WritePrivateProfileStringReplacesOneKeyAndKeepsTheOthers()
        {
            var file = Path.Combine(NewFolder(), "Transfers.ini");
            File.WriteAllText(file, "[Other]\nx=1\n[Transfers]\nx=Old\ny=Pending\n");

            // Key x keeps its place with the new value, while the new key z is added after y; the
            // x=1 under [Other] is untouched because keys belong to their section.
            Assert.True(CaptureSettings.WritePrivateProfileString("Transfers", "x", "Pending", file));
            Assert.True(CaptureSettings.WritePrivateProfileString("Transfers", "z", "Pending", file));
            Assert.Equal(new[] { "[Other]", "x=1", "[Transfers]", "x=Pending", "y=Pending", "z=Pending" }, File.ReadAllLines(file));
        }

        [Fact]
        public void WritePrivateProfileStringFailsWhenTheFileCannotBeWritten()
        {
            // The missing subfolder is not created, so the write reports false without throwing.
            Assert.False(CaptureSettings.WritePrivateProfileString("Transfers", "x", "Pending", Path.Combine(NewFolder(), "missing", "Transfers.ini")));
        }
    }
}
