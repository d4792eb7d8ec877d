/*
 * Runs the built program as a separate process under mono. HOME, XDG_DATA_HOME and the sensor
 * folder variable point at test folders, and the transfer folder is passed as its one argument.
 * Settings.ini and the dated log both live in a data subfolder under the given home. Tests
 * therefore write settings there before the start and read the log to tell how far the program has
 * got. Each run ends by killing the process or by pressing Enter in its message boxes.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using static NorviTo.Tests.TestEnvironment;

namespace NorviTo.Tests
{
    /// <summary>
    /// Starts NorviTo.exe the way a user does, with its own home folder.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void StartMakesTheFoldersRemovesOldFilesAndOpensTheWindow()
        {
            var home = NewFolder();
            var transfer = Path.Combine(home, "transfer");
            WriteSettings(home, "EnableDiagnosticLogging=True", "CaptureFolderRetention=10");
            // The log aged 30 days must be gone after the start.
            var oldLog = Aged(Path.Combine(LogFolder(home), "DentalXrayCapture_2000_01_01.txt"), 30);
            Directory.CreateDirectory(Path.Combine(transfer, "Capture"));
            // With CaptureFolderRetention=10, the backup aged 10 days is deleted and the one aged
            // 9 days is kept.
            var oldCapture = Aged(Path.Combine(transfer, "Capture", "1_1.bmp"), 10);
            var recentCapture = Aged(Path.Combine(transfer, "Capture", "2_2.bmp"), 9);

            using (var program = Start(home, NewFolder(), transfer))
            {
                WaitFor(() => Log(home).Contains("Initializing X-ray API."), "the window to arm");
                // The program is killed once it logs the arm step, and the checks that follow read
                // the files it left.
                program.Kill();
            }
            Assert.Contains("Application start", Log(home));
            Assert.False(File.Exists(oldLog));
            Assert.False(File.Exists(oldCapture));
            Assert.True(File.Exists(recentCapture));

            // A bad argument falls back to the folder under Documents. Without diagnostic logging
            // only the error is written.
            WriteSettings(home);
            // Today's log is deleted so the check below sees only this run's lines.
            File.Delete(LogFile(home));
            // An empty transfer folder argument is the bad argument here.
            using (var program = Start(home, NewFolder(), ""))
            {
                // The fallback is checked as a Capture folder under the program's folder in home,
                // since HOME points there.
                WaitFor(() => Log(home).Contains("Could not create the transfer folder!") && Directory.Exists(Path.Combine(home, "GEM Xray Capture", "Capture")), "the default folder");
                program.Kill();
            }
            Assert.DoesNotContain("Application start", Log(home));
        }

        [Fact]
        public void AnUnhandledErrorIsLoggedAndShownAndEndsTheProgram()
        {
            var home = NewFolder();
            var sensors = Reset();
            Plug(sensors);
            // AutoAcceptDelay=0 sends the exposure as soon as it is captured.
            WriteSettings(home, "EnableDiagnosticLogging=True", "BinnedCapture=True", "AutoAcceptXray=True", "AutoAcceptDelay=0");
            var transfer = Path.Combine(home, "transfer");

            using (var program = Start(home, sensors, transfer))
            {
                WaitFor(() => Log(home).Contains("Sensor is ready for radiation."), "armed");
                // Auto send then fails to save the image.
                Directory.Delete(transfer, true);
                Expose(sensors);
                WaitFor(() => Log(home).Contains("[Fatal]"), "the fatal error");

                // Enter closes the message box titled Fatal Error.
                PressEnter("Fatal Error");
                // Leaving asks about the image that was not sent.
                PressEnter("Warning");
                // WaitForExit takes milliseconds, so the program has 20 seconds to end.
                Assert.True(program.WaitForExit(20000));
            }
        }

        private static Process Start(string home, string sensors, string transferFolder)
        {
            // Both paths are quoted so spaces survive, and an empty folder still passes as an
            // empty argument.
            var info = new ProcessStartInfo("mono", $"\"{typeof(MainForm).Assembly.Location}\" \"{transferFolder}\"") { UseShellExecute = false };
            // UseShellExecute must be false for EnvironmentVariables to reach the child process.
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, "data");
            info.EnvironmentVariables["IO_XRAYUSB_DIR"] = sensors;
            return Process.Start(info);
        }

        private static string LogFolder(string home)
        {
            // CreateDirectory also returns a folder that already exists, so callers can write into
            // it before the program has run.
            return Directory.CreateDirectory(Path.Combine(home, "data", "GEM Xray Capture")).FullName;
        }

        private static string LogFile(string home)
        {
            // The file name carries today's date as yyyy_MM_dd.
            return Path.Combine(LogFolder(home), $"DentalXrayCapture_{DateTime.Now:yyyy_MM_dd}.txt");
        }

        private static string Log(string home)
        {
            // A missing log reads as empty, so WaitFor conditions stay false until it appears.
            return File.Exists(LogFile(home)) ? File.ReadAllText(LogFile(home)) : string.Empty;
        }

        private static void WriteSettings(string home, params string[] settings)
        {
            // With no settings this writes only the section header, which the tests use as the
            // defaults.
            File.WriteAllText(Path.Combine(LogFolder(home), "Settings.ini"), "[Settings]\n" + string.Join("\n", settings) + "\n");
        }

        private static string Aged(string path, int days)
        {
            File.WriteAllText(path, "");
            // Mono gives the older of the change and write times as the creation time.
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-days));
            return path;
        }

        /// <summary>
        /// Presses Enter in the other program's window of that title, through xdotool.
        /// </summary>
        private static void PressEnter(string title)
        {
            var window = string.Empty;
            // The assignment inside the condition keeps the last search output; an empty output
            // means no such window exists yet.
            WaitFor(() => (window = Xdotool($"search --name \"{title}\"")).Length > 0, title);
            // If several windows match, the first ID is used.
            Xdotool($"key --window {window.Split('\n')[0]} Return");
        }

        private static string Xdotool(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit, which avoids waiting on a
                // full pipe.
                var output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return output;
            }
        }
    }
}
