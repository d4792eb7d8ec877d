/*
 * Drives MainForm end to end through the TestEnvironment helpers. Each test resets the settings
 * and a sensor folder, plugs a sensor by writing a file and drops exposures into that folder. It
 * then pumps the message loop with WaitFor until the status label shows an expected text. Modal
 * questions are answered by queuing AnswerDialogs before the click or close that opens them,
 * because the answers run from a timer inside the modal loop. Results are read back from the
 * transfer folder: backups in its Capture subfolder, sent bitmaps at its top level, and the
 * Transfers.ini list.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static NorviTo.Tests.TestEnvironment;

namespace NorviTo.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartUpCleanUpDeletesTheOldListAndAbandonsOrListsStrandedImages()
        {
            // Reset leaves the sensor folder empty, so after the clean-up the window reports no
            // sensors instead of arming.
            Reset();
            var transfer = NewFolder();
            // An earlier list with a Pending entry, plus a bitmap at the top of the transfer
            // folder, make up a session that ended without sending.
            File.WriteAllText(Path.Combine(transfer, "Transfers.ini"), "[Transfers]\nold=Pending\n");
            File.WriteAllText(Path.Combine(transfer, "1_2.bmp"), "");
            // No declines sending the stranded image, which the test then expects in the Abandoned
            // subfolder.
            AnswerDialogs(Answer(DialogResult.No));
            using (var form = ShowMainForm(transfer))
            {
                WaitFor(() => Status(form) == "No sensors found.", "the arm after the clean-up");
                Assert.False(File.Exists(Path.Combine(transfer, "Transfers.ini")));
                Assert.True(File.Exists(Path.Combine(transfer, "Abandoned", "1_2.bmp")));
            }

            File.WriteAllText(Path.Combine(transfer, "3_4.bmp"), "");
            // This time Yes accepts the stranded 3_4.bmp, which is listed as Pending in a new
            // Transfers.ini, and the window closes on its own.
            AnswerDialogs(Answer(DialogResult.Yes));
            using (var form = ShowMainForm(transfer))
            {
                WaitFor(() => !form.Visible, "the window to close");
                Assert.Contains("3_4=Pending", File.ReadAllText(Path.Combine(transfer, "Transfers.ini")));
            }
        }

        [Fact]
        public void ArmsAndDisarms()
        {
            var sensors = Reset();
            using (var form = ShowMainForm(NewFolder()))
            {
                WaitFor(() => Status(form) == "No sensors found.", "no sensors");
                Plug(sensors);
                Find<Button>(form, "buttonArmDisarm").PerformClick();
                WaitFor(() => Status(form) == "Trigger", "armed");
                Find<Button>(form, "buttonArmDisarm").PerformClick();
                // Disarming is checked without WaitFor, so the status must already read disarmed
                // when PerformClick returns.
                Assert.Equal("disarmed", Status(form));
            }
        }

        [Fact]
        public void CaptureSavesAnInvertedTurnedBackupAndRearms()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                // Cable Right turns the image a quarter clockwise, so the white band is on top.
                CaptureSettings.SensorOrientation = 1;
                Capture(form, sensors);

                var backup = Directory.GetFiles(Path.Combine(form.TransferFolder, "Capture")).Single();
                // The backup name starts with the serial 1234567 from Plug, padded with zeros to
                // ten digits, followed by an underscore and digits.
                Assert.Matches(@"0001234567_\d+\.bmp$", backup);
                // The exposure is 525 by 790 with white, grey and black bands from left to right;
                // a quarter turn clockwise makes it 790 by 525, with x 395 at mid-width, y 10 in
                // the white band at the top and y 514 in the black band at the bottom.
                Assert.Equal(255, Grey(backup, 395, 10, out var size));
                Assert.Equal(0, Grey(backup, 395, 514, out size));
                Assert.Equal(new Size(790, 525), size);
                Assert.True(Find<Button>(form, "buttonTransferClose").Enabled);
                // Sends the image, so none is left waiting when the form is disposed.
                TransferAndClose(form);
            }
        }

        [Fact]
        public void ThumbnailsSelectRemoveAndScroll()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                Capture(form, sensors);
                Capture(form, sensors);
                Capture(form, sensors);
                var thumbnails = Find<Panel>(form, "panelThumbnails");
                // Three thumbnails overflow the panel, so the scroll bar is enabled.
                Assert.True(Find<VScrollBar>(form, "vScrollBar").Enabled);

                // The newest image is drawn on top; the oldest starts in the third slot.
                Click(thumbnails, 90, 430);
                // Rotate acts on the selected thumbnail, the oldest one, turning it from 525 by
                // 790 to 790 by 525.
                Find<Button>(form, "buttonRotate90").PerformClick();
                AnswerDialogs(Answer(DialogResult.Yes));
                // A click at 170, 12 in the top slot, confirmed by the queued Yes, removes the
                // newest image.
                Click(thumbnails, 170, 12);

                var files = TransferAndClose(form);
                Assert.Equal(2, files.Length);
                // Files sort by name, serial and then digits, so files[0] is the oldest, rotated
                // image and files[1] is the untouched middle one, still upright at 525 by 790.
                Grey(files[0], 0, 0, out var size);
                Assert.Equal(new Size(790, 525), size);
                Grey(files[1], 0, 0, out size);
                Assert.Equal(new Size(525, 790), size);
            }

            using (var form = ShowArmedMainForm(out var sensors))
            {
                Capture(form, sensors);
                var thumbnails = Find<Panel>(form, "panelThumbnails");
                // The only image is removed the same way, which leaves nothing to send.
                AnswerDialogs(Answer(DialogResult.Yes));
                Click(thumbnails, 170, 12);
                // Where the removed thumbnail was drawn, a click selects nothing.
                Click(thumbnails, 90, 100);
                // With no image left, Transfer & Close is disabled.
                Assert.False(Find<Button>(form, "buttonTransferClose").Enabled);
            }
        }

        [Fact]
        public void EnhanceShowsTheImageWithTheEnhancementSettings()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                // The expected values below read GammaAmount 200 as a gamma of 2; smoothing and
                // sharpening are also on, but x 262 lies inside the flat middle band, which covers
                // columns 175 to 349 of 525.
                CaptureSettings.ApplyGamma = true;
                CaptureSettings.GammaAmount = 200;
                CaptureSettings.ApplyPreSmoothing = true;
                CaptureSettings.ApplySharpening = true;
                CaptureSettings.ApplyPostSmoothing = true;
                Capture(form, sensors);
                // Enhancement is turned on only after the capture, so it changes the sent image
                // and not the backup.
                Find<CheckBox>(form, "checkBoxApplyEnhancement").Checked = true;

                var backup = Directory.GetFiles(Path.Combine(form.TransferFolder, "Capture")).Single();
                var sent = TransferAndClose(form).Single();
                // Mid grey 127 through a gamma of 2.
                Assert.Equal(127, Grey(backup, 262, 10, out _));
                // 255 × (127 / 255)^(1/2) ≈ 255 × 0.706 ≈ 180.
                Assert.Equal(180, Grey(sent, 262, 10, out _));
            }
        }

        [Fact]
        public void RotateAndFlipTurnTheSelectedImage()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                Capture(form, sensors);
                // White band: left, then right, then bottom, then top.
                Find<Button>(form, "buttonFlip").PerformClick();
                Find<Button>(form, "buttonRotate90").PerformClick();
                Find<Button>(form, "buttonRotate180").PerformClick();

                var sent = TransferAndClose(form).Single();
                // The two turns add up to three quarters, so the upright 525 by 790 exposure comes
                // out 790 by 525.
                Assert.Equal(255, Grey(sent, 395, 10, out var size));
                Assert.Equal(new Size(790, 525), size);
            }
        }

        [Fact]
        public void TransferAndCloseListsEachImageAsPending()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                Capture(form, sensors);
                Capture(form, sensors);

                var files = TransferAndClose(form);
                // Each sent bitmap gets a key in Transfers.ini made of its file name without the
                // extension.
                var list = File.ReadAllText(Path.Combine(form.TransferFolder, "Transfers.ini"));
                Assert.Equal(2, files.Length);
                Assert.StartsWith("[Transfers]", list);
                Assert.All(files, file => Assert.Contains(Path.GetFileNameWithoutExtension(file) + "=Pending", list));
                // Transfer & Close also hides the window.
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void AutoSendCountsDownThenTransfersAndArmDiscards()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                // With auto accept on, a capture is followed by a countdown shown as Accept n/5
                // instead of an immediate rearm.
                CaptureSettings.AutoAcceptXray = true;
                CaptureSettings.AutoAcceptDelay = 5;
                Expose(sensors);
                WaitFor(() => Status(form) == "Accept 5/5", "the countdown");
                // Arming during the countdown drops the pending image: the sensor rearms and
                // Transfer & Close stays disabled.
                Find<Button>(form, "buttonArmDisarm").PerformClick();
                WaitFor(() => Status(form) == "Trigger", "armed again");
                Assert.False(Find<Button>(form, "buttonTransferClose").Enabled);

                // A delay of 1 lets the second exposure be sent and the window close, so only that
                // one bitmap reaches the transfer folder.
                CaptureSettings.AutoAcceptDelay = 1;
                Expose(sensors);
                WaitFor(() => !form.Visible, "the window to close");
                Assert.Single(Directory.GetFiles(form.TransferFolder, "*.bmp"));
            }
        }

        [Fact]
        public void SettingsAreSavedAndAutoSendIsRefusedWhileImagesWait()
        {
            using (var form = ShowArmedMainForm(out var sensors))
            {
                Capture(form, sensors);
                // Two answers are queued: the first edits the settings dialog, and the second
                // answers OK to the next modal window that opens after it.
                AnswerDialogs(
                    dialog =>
                    {
                        // 80 is the gamma shown with default settings, since Reset deleted
                        // Settings.ini.
                        Assert.Equal(80, Find<NumericUpDown>(dialog, "numericUpDownGammaAmount").Value);
                        Find<NumericUpDown>(dialog, "numericUpDownGammaAmount").Value = 150;
                        Find<CheckBox>(dialog, "checkBoxAutoAccept").Checked = true;
                        dialog.Close();
                    },
                    Answer(DialogResult.OK));
                Find<Button>(form, "buttonSettings").PerformClick();

                Assert.Equal(150, CaptureSettings.GammaAmount);
                // Auto accept is turned back off because an image is still waiting, while the
                // gamma change is kept.
                Assert.False(CaptureSettings.AutoAcceptXray);
                WaitFor(() => Status(form) == "Trigger", "armed again");
                TransferAndClose(form);
            }
        }

        [Fact]
        public void AdvancedSensorSettingsAreUsedAtTheNextArm()
        {
            // A new, empty folder is given as the correction files folder.
            var corrections = NewFolder();
            using (var form = ShowArmedMainForm(out var sensors))
            {
                AnswerDialogs(
                    dialog =>
                    {
                        // Advanced opens a second modal dialog from inside the first; the
                        // AnswerDialogs timer is still running when it appears, so the second
                        // answer reaches it.
                        Find<Button>(dialog, "buttonAdvanced").PerformClick();
                        dialog.Close();
                    },
                    dialog =>
                    {
                        Find<NumericUpDown>(dialog, "numericUpDownGain").Value = 3;
                        Find<CheckBox>(dialog, "checkBoxUseCorrectionFiles").Checked = true;
                        Find<TextBox>(dialog, "textBoxCorrectionFilesFolder").Text = corrections;
                        dialog.Close();
                    });
                Find<Button>(form, "buttonSettings").PerformClick();

                // The advanced values are stored, and the rearm that uses them reports an error;
                // the status is checked without WaitFor, so it is already set when PerformClick
                // returns.
                Assert.Equal(3, CaptureSettings.SensorGain);
                Assert.Equal(corrections, CaptureSettings.CorrectionFilesFolder);
                Assert.Equal("Error setting the pixel value correction file, please contact Support", Status(form));
            }
        }

        [Fact]
        public void CloseAsksWhileImagesWaitAndKeepsTheWindowLayout()
        {
            // Bounds set on the open window are expected back on the next MainForm, together with
            // the enhancement check box.
            var bounds = new Rectangle(40, 30, 720, 520);
            using (var form = ShowArmedMainForm(out var sensors))
            {
                Capture(form, sensors);
                Find<CheckBox>(form, "checkBoxApplyEnhancement").Checked = true;
                form.Bounds = bounds;

                AnswerDialogs(Answer(DialogResult.No));
                form.Close();
                // Waiting until only the main form is open shows that the question was both shown
                // and answered, and No keeps the window.
                WaitFor(() => Application.OpenForms.Count == 1, "the question");
                Assert.True(form.Visible);

                AnswerDialogs(Answer(DialogResult.Yes));
                // Yes lets the window close, so the question is answered within Close.
                form.Close();
                Assert.False(form.Visible);
            }

            // There is no Reset here, so the new window reads the settings the first one saved on
            // closing.
            using (var form = ShowMainForm(NewFolder()))
            {
                Assert.Equal(bounds, form.Bounds);
                Assert.True(Find<CheckBox>(form, "checkBoxApplyEnhancement").Checked);
            }
        }

        [Fact]
        public void SensorEventsRearmOrShowTheHardwareError()
        {
            var sensors = Reset();
            using (var form = ShowMainForm(NewFolder()))
            {
                WaitFor(() => Status(form) == "No sensors found.", "no sensors");
                // Plugging a sensor while the window shows no sensors arms it without a click.
                Plug(sensors);
                WaitFor(() => Status(form) == "Trigger", "armed after the plug");

                // An .error file beside the sensor file raises the hardware error.
                File.WriteAllText(SensorFile(sensors, ".error"), "");
                WaitFor(() => Status(form).StartsWith("The DiamondDX detector has encountered an unrecoverable error."), "the hardware error");
                File.Delete(SensorFile(sensors, ".error"));
                // After the error, arming again takes a click.
                Find<Button>(form, "buttonArmDisarm").PerformClick();
                WaitFor(() => Status(form) == "Trigger", "armed");

                // Removing the .sensor file unplugs the sensor; the window rearms and finds no
                // sensors.
                File.Delete(SensorFile(sensors, ".sensor"));
                WaitFor(() => Status(form) == "No sensors found.", "the re-arm after the unplug");
            }
        }

        private static void Click(Control control, int x, int y)
        {
            // OnMouseClick is protected, so it is called through reflection; this runs the
            // control's click handling at the given point without a real mouse.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Clicks Transfer & Close and returns the images sent, oldest first.
        /// </summary>
        private static string[] TransferAndClose(MainForm form)
        {
            Find<Button>(form, "buttonTransferClose").PerformClick();
            // GetFiles without a search option reads only the top level, leaving out the backups
            // in Capture; ordering by full path sorts by file name.
            return Directory.GetFiles(form.TransferFolder, "*.bmp").OrderBy(file => file).ToArray();
        }
    }
}
