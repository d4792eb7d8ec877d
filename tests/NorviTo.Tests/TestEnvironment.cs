using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorviTo.Tests
{
    /// <summary>
    /// Gives each test its own settings, transfer folder and stand-in sensors, and drives the
    /// forms through the message loop.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "NorviTo.Tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A new name in each test, so sensors that an earlier window left armed never take this
        /// test's exposures.
        /// </summary>
        private static string SensorName { get; set; }

        static TestEnvironment()
        {
            // Mono puts LocalApplicationData, and so CaptureSettings.UserAppDataPath, here.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }

        /// <summary>
        /// Starts from default settings and an empty sensor folder; returns that folder.
        /// </summary>
        public static string Reset()
        {
            File.Delete(Path.Combine(CaptureSettings.UserAppDataPath, "Settings.ini"));
            // Small images keep the tests quick.
            CaptureSettings.BinnedCapture = true;
            var sensors = NewFolder();
            SensorName = Path.GetFileName(sensors);
            Environment.SetEnvironmentVariable("IO_XRAYUSB_DIR", sensors);
            return sensors;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Plugs in a stand-in sensor, a 600 unless told, with serial 1234567.
        /// </summary>
        public static void Plug(string sensors, string type = "600")
        {
            File.WriteAllText(SensorFile(sensors, ".sensor"), type + " 1234567");
        }

        public static string SensorFile(string sensors, string extension)
        {
            return Path.Combine(sensors, SensorName + extension);
        }

        /// <summary>
        /// Drops an exposure of a binned 600 sensor in three upright bands at 1000, 1500 and
        /// 2000, which the program shows white, mid grey and black.
        /// </summary>
        public static void Expose(string sensors, int width = 525, int height = 790)
        {
            var pixels = new byte[width * height * 2];
            for (var i = 0; i < width * height; i++)
            {
                BitConverter.GetBytes((ushort)(1000 + 500 * (i % width * 3 / width))).CopyTo(pixels, i * 2);
            }

            // Written under another name first, so the stand-in never sees half a file.
            var path = SensorFile(sensors, ".raw");
            File.WriteAllBytes(path + ".tmp", pixels);
            File.Move(path + ".tmp", path);
        }

        public static MainForm ShowMainForm(string transferFolder)
        {
            Directory.CreateDirectory(Path.Combine(transferFolder, "Capture"));
            var form = new MainForm { TransferFolder = transferFolder };
            form.Show();
            return form;
        }

        /// <summary>
        /// Makes one exposure and waits until the sensors are armed again with its backup saved.
        /// </summary>
        public static void Capture(MainForm form, string sensors)
        {
            var backups = Directory.GetFiles(Path.Combine(form.TransferFolder, "Capture")).Length;
            Expose(sensors);
            WaitFor(() => Directory.GetFiles(Path.Combine(form.TransferFolder, "Capture")).Length > backups && Status(form) == "Trigger", "a capture");
        }

        /// <summary>
        /// The grey level of one pixel of a saved image, and its size.
        /// </summary>
        public static int Grey(string path, int x, int y, out Size size)
        {
            using (var bitmap = new Bitmap(path))
            {
                size = bitmap.Size;
                return bitmap.GetPixel(x, y).R;
            }
        }

        /// <summary>
        /// Starts from default settings with one sensor plugged in, and shows the main window
        /// once it has armed that sensor.
        /// </summary>
        public static MainForm ShowArmedMainForm(out string sensors)
        {
            sensors = Reset();
            Plug(sensors);
            var form = ShowMainForm(NewFolder());
            WaitFor(() => Status(form) == "Trigger", "armed");
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static string Status(Form form)
        {
            return Find<Label>(form, "labelStatus").Text;
        }

        /// <summary>
        /// Runs the message loop until the condition holds; fails after 20 seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "Timed out waiting for " + what);
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Handles the next modal windows in turn (message boxes and dialogs), each with its own
        /// action, from a timer that runs inside their message loops.
        /// </summary>
        public static void AnswerDialogs(params Action<Form>[] answers)
        {
            var queue = new Queue<Action<Form>>(answers);
            var handled = new List<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !handled.Contains(f));
                if (dialog == null) return;
                handled.Add(dialog);
                if (queue.Count == 1) timer.Stop();
                // Run after the tick, so a dialog that the answer opens meets a running timer.
                var answer = queue.Dequeue();
                dialog.BeginInvoke((Action)(() => answer(dialog)));
            };
            timer.Start();
        }

        public static Action<Form> Answer(DialogResult result)
        {
            return dialog => dialog.DialogResult = result;
        }
    }
}
