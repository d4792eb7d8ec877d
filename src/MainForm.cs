/*
 * Runs an X-ray sensor capture session in a window. It owns an IXrayWrapper, passes the wrapper's
 * window messages back to it, and moves the UI thread through the CaptureStatus states with
 * InitializeXray, ArmXray, DisarmXray and ExitXray. Each image the wrapper delivers is oriented,
 * saved as a backup BMP, added to CapturedImages and shown in the main panel and in a hand-drawn
 * thumbnail strip; SelectedImage is shared by painting, clicks and the enhance checkbox, with -1
 * meaning none. Transfer & Close or the auto-accept timer writes every image as a BMP into
 * TransferFolder and lists it in Transfers.ini. At startup a leftover INI is deleted and leftover
 * BMPs are either queued or moved aside before the sensors are armed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BitFactory.Logging;

namespace NorviTo
{
    public class MainForm : Form
    {
        #region Constants

        /// <summary>
        /// Message id passed with the window handle to XrayWrapper.Initialize; WndProc hands
        /// messages carrying this id back to the wrapper. 1024 is the Windows WM_USER base value.
        /// </summary>
        private const int WmUser = 1024;
        /// <summary>
        /// Value written for every key in the Transfers section of Transfers.ini, both for stranded
        /// images and for images written by TransferImages.
        /// </summary>
        private const string TransferValue = "Pending";

        #endregion
        #region Types

        /// <summary>
        /// Only InitializeXray and DisarmXray set Initialized, and only XrayReady sets Armed.
        /// UnInitialized is the default and is restored by ExitXray. Arm, disarm, enumerate and
        /// exit all do nothing while UnInitialized.
        /// </summary>
        private enum CaptureStatus
        {
            UnInitialized,
            Initialized,
            Armed
        }

        #endregion
        #region Fields

        private IContainer components;
        private Panel panelThumbnails;
        private Panel panelButtons;
        private Button buttonArmDisarm;
        private Button buttonSettings;
        private Button buttonTransferClose;
        private CheckBox checkBoxApplyEnhancement;
        private Timer timerAutoAccept;
        private VScrollBar vScrollBar;
        private Panel panelImage;
        private Panel panelStatus;
        private Label labelStatus;
        private ToolTip toolTip;
        private Button buttonRotate90;
        private Button buttonFlip;
        private Button buttonRotate180;

        // cached rectangles for hit detection
        private Dictionary<int, Rectangle> ThumbRectCache { get; } = new Dictionary<int, Rectangle>();
        /// <summary>
        /// Keyed by CapturedImages index, like ThumbRectCache, and rebuilt on every thumbnail
        /// paint. It holds the red close square of each caption. MouseClick tests this cache before
        /// ThumbRectCache because the close square lies inside the thumbnail rectangle.
        /// </summary>
        private Dictionary<int, Rectangle> CloseRectCache { get; } = new Dictionary<int, Rectangle>();

        #endregion
        #region Properties

        /// <summary>
        /// Root folder for transferred BMPs, Transfers.ini, the Abandoned folder and the Capture
        /// backup subfolder. Shown, TransferXray and TransferImages all combine paths with it, so
        /// it must be set before the form is shown.
        /// </summary>
        public string TransferFolder { get; set; }
        private List<XrayImage> CapturedImages { get; } = new List<XrayImage>();
        /// <summary>
        /// Index into CapturedImages, or -1 for none. Code that sets the checkbox from an image
        /// first sets this to -1, so CheckedChanged returns early instead of copying the value onto
        /// the image selected before.
        /// </summary>
        private int SelectedImage { get; set; } = -1;
        private CaptureStatus Status { get; set; }
        private bool IsInSettings { get; set; }
        private Wrappers.IXrayWrapper XrayWrapper { get; }
        /// <summary>
        /// Number of XrayReady events since the last ArmDevices call. ArmXray and DisarmXray reset
        /// it to 0. The form is only considered Armed once it reaches the number of enumerated
        /// devices.
        /// </summary>
        private int ArmedCount { get; set; }

        private static int ThumbCaptionHeight => 16;
        private static Size ThumbImageSize => new Size(175, 175);
        private static int ThumbBorderSize => 2;
        private static int ThumbSpacing => 4;
        /// <summary>
        /// 175 + 2*2 = 179 wide and 16 + 175 + 2*2 = 195 tall. With ThumbSpacing each thumbnail
        /// takes 199 pixels of vertical space.
        /// </summary>
        private static Size ThumbSize => new Size(ThumbImageSize.Width + ThumbBorderSize * 2, ThumbCaptionHeight + ThumbImageSize.Height + ThumbBorderSize * 2);

        #endregion
        #region Constructor

        public MainForm ()
        {
            // Must run first, because every following step reads or writes designer-created
            // controls.
            InitializeComponent();

            // Enable double buffering for panelImage.
            typeof(Panel).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, panelImage, new object[] { true });
            // DoubleBuffered and ResizeRedraw are protected Control members, so they are set
            // through reflection. ResizeRedraw repaints the whole panel on resize, which is needed
            // because the image is scaled to the full client rectangle.
            typeof(Panel).InvokeMember("ResizeRedraw", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, panelImage, new object[] { true });

            // Enable double buffering for panelThumbnails.
            typeof(Panel).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, panelThumbnails, new object[] { true });
            // The thumbnail strip is centered horizontally from the client width, so it also needs
            // a full repaint when resized.
            typeof(Panel).InvokeMember("ResizeRedraw", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, panelThumbnails, new object[] { true });

            // Replaces the caption and icon that InitializeComponent assigned.
            Text = "GEM X-ray Image Capture";
            Icon = Properties.Resources.GEM;

            // Setting Checked raises CheckedChanged, which returns at once because SelectedImage
            // is still -1.
            checkBoxApplyEnhancement.Checked = CaptureSettings.ApplyEnhancement;
            SetLayoutForAutoAccept(false); // don't want to resize the window yet, 'cause we haven't set our size!

            // Saved bounds are reused only if one screen's working area fully contains them. A
            // window saved on a monitor that is no longer attached fails the Contains test for
            // every screen and is centered instead.
            if (CaptureSettings.Bounds != Rectangle.Empty && Screen.AllScreens.Any(s => s.WorkingArea.Contains(CaptureSettings.Bounds)))
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = CaptureSettings.Bounds;
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
            }

            // Applied after Bounds, so the saved normal-state rectangle becomes the restore size
            // of a maximized window.
            if (CaptureSettings.WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Maximized;
            }
            
            // The concrete sensor wrapper is created here. Its logger and the static AutoExposure
            // logger share the program logger.
            XrayWrapper = new Wrappers.e2vWrapper();
            AutoExposure.Logger = Program.Logger;
            XrayWrapper.Logger = Program.Logger;

            if (XrayWrapper == null)
            {
                throw new Exception("Invalid Xray System selected.");
            }
            
            // Each handler below re-invokes itself through Invoke when InvokeRequired, so the
            // control updates always run on the thread that owns the form.
            XrayWrapper.PlugIn += XrayWrapper_PlugIn;
            XrayWrapper.UnPlug += XrayWrapper_UnPlug;
            XrayWrapper.TimingFileLoadFailure += XrayWrapper_TimingFileLoadFailure;
            XrayWrapper.CorrectionFileLoadFailure += XrayWrapper_CorrectionFileLoadFailure;
            XrayWrapper.XrayReady += XrayWrapper_XrayReady;
            XrayWrapper.Disarmed += XrayWrapper_Disarmed;
            XrayWrapper.XrayDetected += XrayWrapper_XrayDetected;
            XrayWrapper.ImageReady += XrayWrapper_ImageReady;
            XrayWrapper.ImageTransfer += XrayWrapper_ImageTransfer;
            XrayWrapper.ImageReadout += XrayWrapper_ImageReadout;
            XrayWrapper.HardwareError += XrayWrapper_HardwareError;
            XrayWrapper.DeviceSuspended += XrayWrapper_DeviceSuspended;
            XrayWrapper.DeviceOverCurrent += XrayWrapper_DeviceOverCurrent;
            XrayWrapper.EnumerationComplete += XrayWrapper_EnumerationComplete;
            XrayWrapper.NonUsb20 += XrayWrapper_NonUsb20;
        }

        #endregion
        #region WndProc

        /// <summary>
        /// Forwards the wrapper's posted messages, with WParam and LParam narrowed to uint.
        /// base.WndProc still runs afterwards, so normal message handling continues for every
        /// message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Only WmUser messages with a nonzero WParam are forwarded; a WmUser message whose
            // WParam is zero just goes to base processing.
            if (m.Msg == WmUser && m.WParam != IntPtr.Zero)
            {
                XrayWrapper.WndProc((uint)m.WParam.ToInt32(), (uint)m.LParam.ToInt32());
            }

            base.WndProc(ref m);
        }

        #endregion
        #region XrayWrapper Events

        /// <summary>
        /// Ignored while the settings dialog is open. Otherwise it re-arms to include the new
        /// sensor when already Armed.
        /// </summary>
        private void XrayWrapper_PlugIn(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_PlugIn), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogInfo("Sensor plugin.");

                // Example: with Status Initialized and DeviceIds empty from the last enumeration,
                // plugging in a sensor arms it automatically. With sensors already enumerated but
                // disarmed, the plug-in is only logged.
                if (!IsInSettings && (Status == CaptureStatus.Armed || XrayWrapper.DeviceIds.Length == 0))
                {
                    ArmXray();
                }
            }
        }

        private void XrayWrapper_UnPlug(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_UnPlug), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogInfo("Sensor unplug.");

                if (!IsInSettings && Status == CaptureStatus.Armed)
                {
                    // re-arm sensor; if any other sensors are still connected to the computer, 
                    // we"ll end up back in the Armed state, but we need to account for all the 
                    // sensors when they are unplugged by the user.
                    ArmXray();
                }
            }
        }
        
        /// <summary>
        /// The error handlers below follow one order: DisarmXray runs first and writes its own
        /// status text, then the error text and red color overwrite it. The enabled Arm button lets
        /// the user retry.
        /// </summary>
        private void XrayWrapper_TimingFileLoadFailure(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_TimingFileLoadFailure), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogError("Timing file load failure.");

                DisarmXray();
                labelStatus.Text = Properties.Resources.StringTimingFileError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        private void XrayWrapper_CorrectionFileLoadFailure(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_CorrectionFileLoadFailure), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogError("Correction file load failure.");

                DisarmXray();
                labelStatus.Text = Properties.Resources.StringCorrectionFileError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        /// <summary>
        /// Each sensor raises its own ready event. Example: with two devices enumerated, the first
        /// event leaves the Arming status in place, and the second turns the panel green and sets
        /// Armed.
        /// </summary>
        private void XrayWrapper_XrayReady(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_XrayReady), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogInfo("Sensor is ready for radiation.");

                // keep track of armed sensors, since we can"t count on the ImagingBoard as a 1-to-1 for sensors
                ArmedCount++;
                if (ArmedCount == XrayWrapper.DeviceIds.Length)
                {
                    labelStatus.Text = Properties.Resources.StringTrigger;
                    panelStatus.BackColor = Color.Green;
                    buttonArmDisarm.Text = Properties.Resources.StringDisarm;
                    buttonArmDisarm.Enabled = true;
                    Status = CaptureStatus.Armed;
                }
            }
        }

        /// <summary>
        /// Only logged; Status is changed by DisarmXray itself, not by this event.
        /// </summary>
        private void XrayWrapper_Disarmed(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_Disarmed), new[] { sender, e });
            }
            else
            {
                // Noop!
                Program.Logger.LogInfo("Sensor disarmed.");
            }
        }

        /// <summary>
        /// Disables the button while the exposure is in progress, so the sensors cannot be disarmed
        /// between detection and ImageReady. Status stays Armed.
        /// </summary>
        private void XrayWrapper_XrayDetected(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_XrayDetected), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogInfo("Sensor has detected radiation.");

                labelStatus.Text = Properties.Resources.StringTriggerDetected;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringDisarm;
                buttonArmDisarm.Enabled = false;
            }
        }

        /// <summary>
        /// TransferXray reads the image from the device named in the event args, then re-arms or
        /// starts the auto-accept countdown.
        /// </summary>
        private void XrayWrapper_ImageReady(object sender, Wrappers.DeviceEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, Wrappers.DeviceEventArgs>(XrayWrapper_ImageReady), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogInfo("Image ready for transfer.");

                // devices are suspended after exposure
                TransferXray(e.DeviceId);
            }
        }

        private void XrayWrapper_ImageTransfer(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_ImageTransfer), new[] { sender, e });
            }
            else
            {
                // Noop!
                Program.Logger.LogInfo("Image has been transferred.");
            }
        }

        private void XrayWrapper_ImageReadout(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_ImageReadout), new[] { sender, e });
            }
            else
            {
                // Noop!
                Program.Logger.LogInfo("Image readout has occurred.");
            }
        }

        private void XrayWrapper_HardwareError(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_HardwareError), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogError("Hardware error has occurred.");

                DisarmXray();
                labelStatus.Text = Properties.Resources.StringHardwareError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        /// <summary>
        /// The status text is left as DisarmXray set it; no error is shown for a suspended sensor.
        /// </summary>
        private void XrayWrapper_DeviceSuspended(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_DeviceSuspended), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogWarning("A sensor has been suspended.");

                DisarmXray();
            }
        }

        /// <summary>
        /// Same disarm-then-report order as the other error handlers, so the over-current text is
        /// what remains visible.
        /// </summary>
        private void XrayWrapper_DeviceOverCurrent(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_DeviceOverCurrent), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogError("Device was over current.");

                DisarmXray();
                labelStatus.Text = Properties.Resources.StringOverCurrentError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        private void XrayWrapper_EnumerationComplete(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_EnumerationComplete), new[] { sender, e });
            }
            else
            {
                // Noop!
                Program.Logger.LogInfo("Enumeration is completed.");
            }
        }

        /// <summary>
        /// Only logged; capture continues normally.
        /// </summary>
        private void XrayWrapper_NonUsb20(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(XrayWrapper_NonUsb20), new[] { sender, e });
            }
            else
            {
                Program.Logger.LogWarning("USB 1.1 Detected.");
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Startup runs in order: repaint, remove the old Transfers.ini, deal with stranded BMPs,
        /// then click Arm to initialize and arm. Both early Close paths return before that click,
        /// so the sensors are never initialized on them.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // modeless dialogs have issues with the correct parent window default button appearance
            Refresh();

            try
            {
                // A Transfers.ini from an earlier run is removed, so the file later holds only
                // this session's entries. If the removal throws, the app warns and closes without
                // touching the sensors.
                var transferIni = Path.Combine(TransferFolder, "Transfers.ini");
                if (File.Exists(transferIni))
                {
                    File.Delete(transferIni);
                }
            }
            catch (Exception ex)
            {
                Program.Logger.LogError("Error cleaning up transfer INI.");
                Program.Logger.LogError(ex);

                MessageBox.Show(this, Properties.Resources.StringTransferFileCleanupWarning, Properties.Resources.StringError, MessageBoxButtons.OK);
                Close();
                return;
            }

            // check for stranded Capture images from potential past issues
            var strandedImages = Directory.GetFiles(TransferFolder, "*_*.bmp");
            // The "*_*.bmp" pattern matches the serial_ticks.bmp names that TransferImages writes.
            // Directory.GetFiles with a pattern searches only the top folder, so the Capture and
            // Abandoned subfolders are not picked up.
            if (strandedImages.Length > 0 && MessageBox.Show(this, Properties.Resources.StringStrandedImagesWarning, Properties.Resources.StringWarning, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // if they choose "Yes", we don't have to worry about the images for the rest of the session, 
                // since they'll be transferred above. it's safe to just close the app now.
                Program.Logger.LogWarning("Stranded images were detected and transferred.");
                foreach (var strandedImage in strandedImages)
                {
                    // The key is the file name without extension, the same key format
                    // TransferImages uses. Closing here triggers FormClosing with an empty image
                    // list, so no prompt appears and ExitXray returns early.
                    CaptureSettings.WritePrivateProfileString("Transfers", Path.GetFileNameWithoutExtension(strandedImage), TransferValue, Path.Combine(TransferFolder, "Transfers.ini"));
                }

                Close();
                return;
            }
            else if (strandedImages.Length > 0)
            {
                Program.Logger.LogWarning("Stranded images were detected and abandoned.");

                // the customer's documentation says to zip these images and send
                // to the service center for evaluation, so create an Abandoned
                // folder and move the stranded images there
                var abandonedFolder = Path.Combine(TransferFolder, "Abandoned");
                // If the folder cannot be created, the loop below still runs; each File.Move then
                // throws and is logged per file.
                try
                {
                    if (!Directory.Exists(abandonedFolder))
                    {
                        Directory.CreateDirectory(abandonedFolder);
                    }
                }
                catch (Exception ex)
                {
                    Program.Logger.LogError($"Error creating abandoned folder: {abandonedFolder}");
                    Program.Logger.LogError(ex);
                }

                foreach (var strandedImage in strandedImages)
                {
                    try
                    {
                        var destinationFile = Path.Combine(abandonedFolder, Path.GetFileName(strandedImage));

                        Program.Logger.LogInfo($"Moving {strandedImage} to {destinationFile}");
                        // File.Move throws if a file with that name already exists in Abandoned.
                        // That image is then logged and left in TransferFolder, where the next
                        // launch finds it again.
                        File.Move(strandedImage, destinationFile);
                    }
                    catch (Exception ex)
                    {
                        Program.Logger.LogError($"Error moving stranded image: {strandedImage}");
                        Program.Logger.LogError(ex);
                    }
                }
            }

            // cycle the sensors and arm automatically since we don't know about the sensor's state at launch
            buttonArmDisarm.PerformClick();
        }

        /// <summary>
        /// Closing is cancelled only when images exist and the user answers No. Otherwise images
        /// are disposed, settings are saved and the sensors are released.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (CapturedImages.Count > 0 && MessageBox.Show(this, Properties.Resources.StringCloseWarning, Properties.Resources.StringWarning, MessageBoxButtons.YesNo) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }

            // Removes from the front until empty, disposing each bitmap owner first.
            while (CapturedImages.Count > 0)
            {
                // dispose of unsaved images to prevent resource leaks
                CapturedImages[0].Dispose();
                CapturedImages.RemoveAt(0);
            }

            // save the persistent values into the settings file
            CaptureSettings.ApplyEnhancement = checkBoxApplyEnhancement.Checked;

            // No case for Minimized, so closing while minimized keeps the previously saved state
            // and bounds. Bounds are stored only in Normal state, so a maximized close keeps the
            // last normal rectangle.
            switch (WindowState)
            {
                case FormWindowState.Normal:
                    CaptureSettings.WindowState = FormWindowState.Normal;
                    CaptureSettings.Bounds = Bounds;
                    break;
                case FormWindowState.Maximized:
                    CaptureSettings.WindowState = FormWindowState.Maximized;
                    break;
            }

            // Releases the wrapper; this does nothing if initialization never succeeded.
            ExitXray();
        }

        /// <summary>
        /// Toggles between disarm and initialize-plus-arm, based on Status alone.
        /// </summary>
        private void buttonArmDisarm_Click(object sender, EventArgs e)
        {
            if (Status == CaptureStatus.Armed)
            {
                DisarmXray();
            }
            else
            {
                // A running timer means an auto-accepted image is waiting. The image at index 0 is
                // that pending image, and it is discarded here, so the new capture replaces it
                // instead of being added beside it.
                if (timerAutoAccept.Enabled)
                {
                    // we're performing a manual arm, so stop the countdown timer for an auto-accepted image
                    timerAutoAccept.Stop();
                    CapturedImages[0].Dispose();
                    CapturedImages.RemoveAt(0);
                    SelectedImage = -1;
                    panelImage.Refresh();

                    buttonSettings.Enabled = true;
                    buttonTransferClose.Enabled = false;
                    panelThumbnails.Refresh();
                }

                // InitializeXray returns at once once initialized, so this only initializes the
                // first time or after an earlier failure. If it fails, ArmXray also returns early,
                // leaving the initialize error visible.
                InitializeXray();
                ArmXray();
            }
        }

        /// <summary>
        /// The dialog runs with the sensors disarmed and plug events suppressed. Afterwards the
        /// layout and images are refreshed for any changed settings, and arming is restored if it
        /// was on before.
        /// </summary>
        private void buttonSettings_Click(object sender, EventArgs e)
        {
            var wasArmed = false;

            // force a disarm to update the settings
            if (Status == CaptureStatus.Armed)
            {
                DisarmXray();
                wasArmed = true;
            }

            IsInSettings = true; // ignore plugin, unplug events
            using (var dialog = new SettingsDialog { XrayWrapper = XrayWrapper })
            {
                dialog.ShowDialog(this);
            }
            IsInSettings = false;

            // Auto-accept is allowed only with an empty image list. If the dialog turned it on
            // while images exist, the user is warned and it is switched back off before the layout
            // is applied.
            if (CapturedImages.Count > 0 && CaptureSettings.AutoAcceptXray)
            {
                MessageBox.Show(this, Properties.Resources.StringInvalidAutoAcceptSetting, Properties.Resources.StringWarning);
                CaptureSettings.AutoAcceptXray = false;
            }

            // Runs before the Refresh calls below, so the repaint reads each FinishedImage after
            // the clear.
            foreach (var capturedImage in CapturedImages)
            {
                capturedImage.ClearEnhancedImage();
            }

            // resize is true now that the form has its real size: hiding or showing the thumbnails
            // changes Width by the panel's width.
            SetLayoutForAutoAccept(true);
            panelImage.Refresh();
            panelThumbnails.Refresh();

            if (wasArmed)
            {
                ArmXray();
            }
        }

        /// <summary>
        /// Copies the checkbox state onto the selected image only; each image keeps its own enhance
        /// flag.
        /// </summary>
        private void checkBoxApplyEnhancement_CheckedChanged(object sender, EventArgs e)
        {
            if (SelectedImage == -1)
            {
                // handles initial checkbox state
                return;
            }

            // update the corresponding image's enhance state and redraw
            CapturedImages[SelectedImage].ApplyEnhancement = checkBoxApplyEnhancement.Checked;
            panelImage.Refresh();
            panelThumbnails.Refresh();
        }

        /// <summary>
        /// Both panels repaint because the thumbnail also draws FinishedImage, which reflects the
        /// new orientation.
        /// </summary>
        private void buttonRotate90_Click(object sender, EventArgs e)
        {
            if (SelectedImage == -1)
            {
                return;
            }

            // update the corresponding image's orientation and redraw
            CapturedImages[SelectedImage].Rotate90();
            panelImage.Refresh();
            panelThumbnails.Refresh();
        }

        private void buttonRotate180_Click(object sender, EventArgs e)
        {
            if (SelectedImage == -1)
            {
                return;
            }

            // update the corresponding image's orientation and redraw
            CapturedImages[SelectedImage].Rotate180();
            panelImage.Refresh();
            panelThumbnails.Refresh();
        }

        private void buttonFlip_Click(object sender, EventArgs e)
        {
            if (SelectedImage == -1)
            {
                return;
            }

            // update the corresponding image's orientation and redraw
            CapturedImages[SelectedImage].Flip();
            panelImage.Refresh();
            panelThumbnails.Refresh();
        }

        /// <summary>
        /// The designer makes this button the form's CancelButton, and it starts disabled until an
        /// image exists. After TransferImages empties the list, FormClosing has nothing to prompt
        /// about.
        /// </summary>
        private void buttonTransferClose_Click(object sender, EventArgs e)
        {
            TransferImages();
            Close();
        }

        #endregion
        #region Drawing & Interaction

        /// <summary>
        /// With no selection nothing is drawn, so the panel shows only its background color.
        /// </summary>
        private void panelImage_Paint(object sender, PaintEventArgs e)
        {
            if (SelectedImage == -1)
            {
                return;
            }

            PaintUtility.SetHighQualityPaint(e.Graphics);

            var displayImage = CapturedImages[SelectedImage].FinishedImage;
            PaintUtility.DrawBitmapInsideRectangle(e.Graphics, displayImage, panelImage.ClientRectangle, false);
        }

        /// <summary>
        /// Thumbnails are drawn newest-first from the top, and each one's outer and close
        /// rectangles are cached by list index for MouseClick.
        /// </summary>
        private void panelThumbnails_Paint(object sender, PaintEventArgs e)
        {
            // new pass, so clear out the rect caches; with no images, none are left to hit
            ThumbRectCache.Clear();
            CloseRectCache.Clear();

            if (CapturedImages.Count == 0)
            {
                // allows the scroll bar to hide if there's no images
                // there's only one path out of here, so no risk of missing some logic inside the loop block
                return;
            }

            PaintUtility.SetHighQualityPaint(e.Graphics);

            // Overflow height in pixels. Example: 3 images need 3 * 199 = 597, and a client height
            // of 465 leaves 132 to scroll. LargeChange is 1, so the scroll bar can reach Value ==
            // Maximum.
            var maxScrollY = CapturedImages.Count * (ThumbSize.Height + ThumbSpacing) - panelThumbnails.ClientSize.Height;
            // Value is reset to 0 whenever Maximum changes, so adding or removing a thumbnail
            // scrolls back to the top.
            if (maxScrollY > 0 && vScrollBar.Maximum != maxScrollY)
            {
                // positive value, and out of sync
                vScrollBar.Enabled = true;
                vScrollBar.Value = 0;
                vScrollBar.Maximum = maxScrollY;
            }
            else if (maxScrollY <= 0 && vScrollBar.Enabled)
            {
                // non-positive value, and out of sync
                vScrollBar.Enabled = false;
                vScrollBar.Value = 0;
                vScrollBar.Maximum = 100;
            }

            // Example: a 200-wide bordered panel has a 198 client width, so (198 - 179 - 17) / 2 =
            // 1 pixel left margin, keeping the strip clear of the scroll bar.
            var startX = (panelThumbnails.ClientRectangle.Width - ThumbSize.Width - vScrollBar.Width) / 2f;
            // Subtracting the scroll value moves every thumbnail up by the amount scrolled.
            var point = new PointF(panelThumbnails.ClientRectangle.X + startX, panelThumbnails.ClientRectangle.Y + ThumbSpacing - vScrollBar.Value);
            // Iterates from the last index, so the newest image is at the top. Cache keys stay
            // list indexes, not row positions.
            for (var i = CapturedImages.Count - 1; i > -1; i--)
            {
                var image = CapturedImages[i].FinishedImage;
                var previewRatio = PaintUtility.CalculateZoomToFitRatio(image.Size, ThumbImageSize);
                var previewSize = new SizeF(
                    image.Width * previewRatio,
                    image.Height * previewRatio
                );

                // The preview is scaled by the ratio and centered in the 175x175 area below the
                // caption. Example: if the ratio makes a 1000x750 image 175x131.25, it is placed
                // (175 - 131.25) / 2 = 21.875 pixels below the caption.
                e.Graphics.DrawImage(
                    image,
                    point.X + ThumbBorderSize + (ThumbImageSize.Width - previewSize.Width) / 2f,
                    point.Y + ThumbBorderSize + ThumbCaptionHeight + (ThumbImageSize.Height - previewSize.Height) / 2f,
                    previewSize.Width,
                    previewSize.Height
                );

                var borderColor = Color.FromArgb(68, 152, 216);
                var xIconSpacing = 3;
                // 177x193: the outer rectangle is shrunk by one border width, because a 2-pixel
                // pen is centered on the rectangle edge.
                var outer = new RectangleF(point.X, point.Y, ThumbSize.Width - ThumbBorderSize, ThumbSize.Height - ThumbBorderSize);
                var caption = new RectangleF(outer.X, outer.Y, outer.Width, ThumbCaptionHeight);
                // A 16x16 square at the right end of the caption. The X is drawn inset by
                // xIconSpacing (3 pixels) from each corner.
                var closeX = new RectangleF(outer.Right - ThumbCaptionHeight, outer.Y, ThumbCaptionHeight, ThumbCaptionHeight);

                // store rects in the cache for hit-testing
                ThumbRectCache.Add(i, Rectangle.Round(outer));
                // Rounded to integers, so hit testing matches the drawn pixels. Each index is
                // added once per pass, and the caches were cleared at the start, so Add sees no
                // duplicate keys.
                CloseRectCache.Add(i, Rectangle.Round(closeX));

                using (var pen = new Pen(borderColor, ThumbBorderSize))
                {
                    // A white caption marks the selected image; the others are gray.
                    e.Graphics.FillRectangle(i == SelectedImage ? Brushes.White : Brushes.Gray, Rectangle.Round(caption));
                    e.Graphics.FillRectangle(Brushes.Red, Rectangle.Round(closeX));
                    e.Graphics.DrawLine(Pens.White, closeX.Left + xIconSpacing, closeX.Top + xIconSpacing, closeX.Right - xIconSpacing, closeX.Bottom - xIconSpacing);
                    e.Graphics.DrawLine(Pens.White, closeX.Left + xIconSpacing, closeX.Bottom - xIconSpacing, closeX.Right - xIconSpacing, closeX.Top + xIconSpacing);

                    e.Graphics.DrawRectangle(pen, Rectangle.Round(caption));
                    e.Graphics.DrawRectangle(pen, Rectangle.Round(outer));
                }

                // show sensor SN and image timestamp in caption
                var captionText = $"{CapturedImages[i].SerialNumber} {CapturedImages[i].AcquisitionDate.ToLongTimeString()}";
                // The text is vertically centered in the 16-pixel caption and inset by the border
                // width.
                var captionTextSize = e.Graphics.MeasureString(captionText, Font);
                e.Graphics.DrawString(captionText, Font, Brushes.Black, caption.X + ThumbBorderSize, caption.Y + (caption.Height - captionTextSize.Height) / 2f);

                // Moves down one 199-pixel row.
                point.Y += ThumbSize.Height + ThumbSpacing;
            }
        }

        /// <summary>
        /// Only left clicks count. The close square is tested first because it lies inside the
        /// thumbnail rectangle.
        /// </summary>
        private void panelThumbnails_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            if (CloseRectCache.Any(t => t.Value.Contains(e.Location)))
            {
                // close button was clicked
                if (MessageBox.Show(this, Properties.Resources.StringCloseImageWarning, Properties.Resources.StringWarning, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }

                // After removal, a selection above the closed index shifts down. Example: with
                // image 3 selected and image 1 closed, SelectedImage becomes 2, the same image at
                // its new position.
                var closeIndex = CloseRectCache.First(t => t.Value.Contains(e.Location)).Key;

                CapturedImages[closeIndex].Dispose();
                CapturedImages.RemoveAt(closeIndex);
                if (SelectedImage == closeIndex)
                {
                    SelectedImage = -1; // to handle the backing checkbox
                    panelImage.Refresh();
                }
                else if (SelectedImage > closeIndex)
                {
                    SelectedImage--;
                }

                // Transfer & Close is disabled once no images remain.
                buttonTransferClose.Enabled = CapturedImages.Count > 0;
                panelThumbnails.Refresh();
            }
            else if (ThumbRectCache.Any(t => t.Value.Contains(e.Location)))
            {
                // didn't click close button, so set that as the image displayed
                var containingIndex = ThumbRectCache.First(t => t.Value.Contains(e.Location)).Key;
                // Clearing the selection first makes CheckedChanged skip its write, so the old
                // image's flag is not overwritten with the new image's value.
                SelectedImage = -1; // to handle the backing checkbox
                checkBoxApplyEnhancement.Checked = CapturedImages[containingIndex].ApplyEnhancement;
                SelectedImage = containingIndex;
                panelImage.Refresh();
                panelThumbnails.Refresh();
            }
        }

        /// <summary>
        /// Paint reads vScrollBar.Value directly, so invalidating is enough to redraw at the new
        /// offset.
        /// </summary>
        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            panelThumbnails.Invalidate();
        }

        /// <summary>
        /// Ticks every 250 ms after an auto-accepted capture. It compares the time since the newest
        /// image's AcquisitionDate with AutoAcceptDelay seconds.
        /// </summary>
        private void timerAutoAccept_Tick(object sender, EventArgs e)
        {
            // check elapsed time on most recently captured X-ray image
            var image = CapturedImages[CapturedImages.Count - 1];
            var acquisitionDate = image.AcquisitionDate;
            var elapsed = DateTime.Now - acquisitionDate;
            if (elapsed >= TimeSpan.FromSeconds(CaptureSettings.AutoAcceptDelay))
            {
                // ended up here due to auto-accept feature, so transfer images and close the app
                timerAutoAccept.Stop();
                TransferImages();
                Close();
            }
            else
            {
                // auto-accept delay has not elapsed, so show last capture time visually
                var seconds = TimeSpan.FromSeconds(CaptureSettings.AutoAcceptDelay) - elapsed;
                // The remaining time is rounded up. Example: with a 5-second delay and 1.2 s
                // elapsed, 3.8 s remain and 4 is shown.
                labelStatus.Text = string.Format(Properties.Resources.StringAutoAcceptCountdown, (int)Math.Ceiling(seconds.TotalSeconds), CaptureSettings.AutoAcceptDelay);
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        #endregion
        #region Controls Logic

        /// <summary>
        /// Example: with the 200-wide panel, hiding the thumbnails sets the minimum width to 500
        /// and shrinks Width by 200. Width changes only when resize is true and the panel's
        /// visibility actually flips.
        /// </summary>
        private void SetLayoutForAutoAccept(bool resize)
        {
            SuspendLayout();

            if (CaptureSettings.AutoAcceptXray)
            {
                // when auto-accepting, there's only one image at a time, so hide the thumbnails panel
                MinimumSize = new Size(700 - panelThumbnails.Width, 500);
                if (resize && panelThumbnails.Visible)
                {
                    Width -= panelThumbnails.Width;
                }

                panelThumbnails.Visible = false;
            }
            else
            {
                if (resize && !panelThumbnails.Visible)
                {
                    Width += panelThumbnails.Width;
                }

                MinimumSize = new Size(700, 500);
                panelThumbnails.Visible = true;
            }

            // Layout was suspended so the size and visibility changes are applied in one pass
            // here.
            ResumeLayout(true);
        }

        #endregion
        #region X-ray Logic

        /// <summary>
        /// On failure Status stays UnInitialized and the Arm button is enabled, so the next click
        /// retries initialization.
        /// </summary>
        private void InitializeXray()
        {
            if (Status != CaptureStatus.UnInitialized)
            {
                // prevent Initialization being called multiple times
                return;
            }

            try
            {
                Program.Logger.LogInfo("Initializing X-ray API.");

                labelStatus.Text = Properties.Resources.StringInitializing;
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = false;

                // The form handle and WmUser let the wrapper post messages that WndProc forwards
                // back to it.
                XrayWrapper.Initialize(Handle, WmUser);

                labelStatus.Text = Properties.Resources.StringInitialized;
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = false;
                Status = CaptureStatus.Initialized;
            }
            catch (Exception ex)
            {
                Program.Logger.LogError(ex);

                labelStatus.Text = Properties.Resources.StringInitializeError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        /// <summary>
        /// Arming only starts the sensors: Status becomes Armed later, in XrayReady, once every
        /// enumerated device reports ready.
        /// </summary>
        private void ArmXray()
        {
            if (Status == CaptureStatus.UnInitialized)
            {
                // not ready yet
                return;
            }

            if (Status == CaptureStatus.Armed)
            {
                // transition back through disarm before trying to go into the arm state
                // this covers the post-UnPlug event case, but AFAICT it doesn't hurt to
                // disarm a disarmed sensor
                DisarmXray();
            }

            try
            {
                Program.Logger.LogInfo("Arming x-ray sensors.");

                labelStatus.Text = Properties.Resources.StringArming;
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = false;

                EnumerateXray();

                // Status is left unchanged, so a later PlugIn, which sees no known devices, arms
                // automatically.
                if (XrayWrapper.DeviceIds.Length == 0)
                {
                    labelStatus.Text = Properties.Resources.StringNoSensorsFound;
                    panelStatus.BackColor = Color.Red;
                    buttonArmDisarm.Text = Properties.Resources.StringArm;
                    buttonArmDisarm.Enabled = true;
                    return;
                }

                // Reset before ArmDevices, so ready events from this arming are counted from zero.
                ArmedCount = 0;
                XrayWrapper.ArmDevices();
            }
            catch (Wrappers.CorrectionFileException)
            {
                // The correction failure handler disarms again and then shows the correction file
                // error.
                DisarmXray(); // disarm before attempting to recalibrate the correction
                XrayWrapper_CorrectionFileLoadFailure(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Program.Logger.LogError(ex);

                DisarmXray();
                labelStatus.Text = Properties.Resources.StringArmingError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        /// <summary>
        /// Sensors are re-enumerated before disarming, so unplugged devices are dropped from
        /// DeviceIds. Success always leaves Status Initialized, even with no devices found.
        /// </summary>
        private void DisarmXray()
        {
            if (Status == CaptureStatus.UnInitialized)
            {
                // not ready yet
                return;
            }

            try
            {
                Program.Logger.LogInfo("Disarming x-ray sensors.");

                labelStatus.Text = Properties.Resources.StringDisarming;
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringDisarm;
                buttonArmDisarm.Enabled = false;
                
                EnumerateXray();

                if (XrayWrapper.DeviceIds.Length == 0)
                {
                    labelStatus.Text = Properties.Resources.StringNoSensorsFound;
                    panelStatus.BackColor = Color.Red;
                    buttonArmDisarm.Text = Properties.Resources.StringArm;
                    buttonArmDisarm.Enabled = true;
                }
                else
                {
                    XrayWrapper.DisarmDevices();
                    ArmedCount = 0;

                    labelStatus.Text = Properties.Resources.StringDisarmed;
                    panelStatus.BackColor = Color.Yellow;
                    buttonArmDisarm.Text = Properties.Resources.StringArm;
                    buttonArmDisarm.Enabled = true;
                }

                // after disarm, a true state of UnInitialized is not possible to distinguish from a sensor unplug;
                // so if you unplug all the sensors while armed and then press Disarm, rather than lock out the
                // Arm state, we assume all the sensors were disarmed and allow you to transition to where you can
                // plug the sensors back in and then press Arm for a new capture session.
                Status = CaptureStatus.Initialized;
            }
            catch (Exception ex)
            {
                Program.Logger.LogError(ex);

                labelStatus.Text = Properties.Resources.StringDisarmingError;
                // On failure Status is left as it was, so the next click repeats whichever action
                // that state selects.
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringDisarm;
                buttonArmDisarm.Enabled = true;
            }
        }

        /// <summary>
        /// Disarms only when Armed, then frees the wrapper and returns to UnInitialized. A failure
        /// leaves Status unchanged.
        /// </summary>
        private void ExitXray()
        {
            if (Status == CaptureStatus.UnInitialized)
            {
                // not ready yet
                return;
            }

            try
            {
                if (Status == CaptureStatus.Armed)
                {
                    // just to save us time trying to disarm a unarmed sensor
                    DisarmXray();
                }

                Program.Logger.LogInfo("Exiting X-ray API.");

                labelStatus.Text = Properties.Resources.StringExiting;
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = false;

                XrayWrapper.Free();

                labelStatus.Text = Properties.Resources.StringExited;
                panelStatus.BackColor = Color.Yellow;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
                Status = CaptureStatus.UnInitialized;
            }
            catch (Exception ex)
            {
                Program.Logger.LogError(ex);

                labelStatus.Text = Properties.Resources.StringExitError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        /// <summary>
        /// ArmXray and DisarmXray read XrayWrapper.DeviceIds right after this call.
        /// </summary>
        private void EnumerateXray()
        {
            if (Status == CaptureStatus.UnInitialized)
            {
                // not ready yet
                return;
            }

            Program.Logger.LogInfo("Enumerating x-ray sensors.");
            XrayWrapper.EnumerateDevices();
        }

        /// <summary>
        /// Reads one device's image and applies the configured orientation and an optional
        /// watermark. It then saves a backup, adds and selects the image, and re-arms or starts the
        /// auto-accept countdown. Any failure disarms and shows a transfer error.
        /// </summary>
        private void TransferXray(byte deviceId)
        {
            try
            {
                Program.Logger.LogInfo("Transferring image.");

                labelStatus.Text = Properties.Resources.StringTransferringImage;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringDisarm;
                buttonArmDisarm.Enabled = false;
                // Refresh paints at once, so the transferring status is visible during the
                // TransferImage call that follows.
                Refresh();

                var transferBitmap = XrayWrapper.TransferImage(deviceId);

                // apply rotation based on sensor orientation (SettingsDialog)
                switch (CaptureSettings.SensorOrientation)
                {
                    // SensorOrientation 1, 2 and 3 give clockwise turns of 90, 180 and 270
                    // degrees. Any other value leaves the bitmap as is and resets the setting to
                    // 0.
                    case 0:
                        break;
                    case 1:
                        transferBitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case 2:
                        transferBitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case 3:
                        transferBitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                    default:
                        Program.Logger.LogWarning("Invalid sensor orientation was detected. Resetting to cable down.");

                        // if someone monkeys with the settings file...
                        CaptureSettings.SensorOrientation = 0;
                        break;
                }

                // The watermark goes onto the bitmap before it becomes OriginalImage, so the
                // backup, the display and the transfer all carry it.
                if (!XrayWrapper.VerifyLicense(deviceId, "TWAIN"))
                {
                    Program.Logger.LogWarning("Sensor was not licensed.");

                    // WatermarkBitmap is pricey, so only do it if we need to
                    BitmapUtility.WatermarkBitmap(transferBitmap);
                }

                // AcquisitionDate sets both the serial_ticks file names and the auto-accept
                // countdown start.
                var image = new XrayImage
                {
                    SerialNumber = XrayWrapper.GetSerialNumber(deviceId),
                    OriginalImage = transferBitmap,
                    AcquisitionDate = DateTime.Now,
                    ApplyEnhancement = checkBoxApplyEnhancement.Checked
                };

                // The backup is saved as {serial}_{ticks}.bmp in TransferFolder\Capture, the same
                // name TransferImages later uses. It stores FinishedImage as it is at capture
                // time.
                try
                {
                    // save a backup of the Capture image to View the patient's x-rays
                    var fileName = Path.Combine(TransferFolder, "Capture", $"{image.SerialNumber}_{image.AcquisitionDate.Ticks}.bmp");
                    image.FinishedImage.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch (Exception ex)
                {
                    // don't want to stop the operator if this write fails
                    Program.Logger.LogError(ex);
                }

                CapturedImages.Add(image);

                // handle selecting new image on backing checkbox
                SelectedImage = -1;
                // The new, last image becomes selected, and the checkbox shows its enhance flag
                // without the CheckedChanged write.
                checkBoxApplyEnhancement.Checked = CapturedImages[CapturedImages.Count - 1].ApplyEnhancement;
                SelectedImage = CapturedImages.Count - 1;

                buttonTransferClose.Enabled = true;
                panelImage.Refresh();
                panelThumbnails.Refresh();

                // In auto-accept mode Settings is locked and the sensors are disarmed while the
                // timer counts down to transfer and close. Otherwise the sensors re-arm for the
                // next exposure.
                if (CaptureSettings.AutoAcceptXray)
                {
                    buttonSettings.Enabled = false;
                    DisarmXray();
                    timerAutoAccept.Start();
                }
                else
                {
                    ArmXray();
                }
            }
            catch (Exception ex)
            {
                Program.Logger.LogError(ex);

                DisarmXray();
                labelStatus.Text = Properties.Resources.StringImageTransferError;
                panelStatus.BackColor = Color.Red;
                buttonArmDisarm.Text = Properties.Resources.StringArm;
                buttonArmDisarm.Enabled = true;
            }
        }

        #endregion
        #region Application Logic

        /// <summary>
        /// Empties CapturedImages into TransferFolder: each image becomes {serial}_{ticks}.bmp with
        /// a matching Pending key in Transfers.ini. An INI write that returns false is logged and
        /// the loop goes on.
        /// </summary>
        private void TransferImages( )
        {
            // Deselecting before any image is disposed makes panelImage_Paint return without
            // reading a disposed image.
            SelectedImage = -1;
            panelImage.Refresh();

            while (CapturedImages.Count > 0)
            {
                var image = CapturedImages[0];
                var fileName = $"{image.SerialNumber}_{image.AcquisitionDate.Ticks}";

                // write the bitmap out to disk
                var transferFile = Path.Combine(TransferFolder, $"{fileName}.bmp");
                image.FinishedImage.Save(transferFile, System.Drawing.Imaging.ImageFormat.Bmp);

                // add the completed item to the transfer ini file
                if (!CaptureSettings.WritePrivateProfileString("Transfers", fileName, TransferValue, Path.Combine(TransferFolder, "Transfers.ini")))
                {
                    Program.Logger.LogError("Unable to write to transfers file!");
                }

                CapturedImages[0].Dispose();
                CapturedImages.RemoveAt(0);
                // Repainting on each pass shrinks the thumbnail strip as images leave the list.
                panelThumbnails.Refresh();
            }
        }

        #endregion
        #region Misc. Windows Stuff

        /// <summary>
        /// components holds the timer and the tooltip, so disposing it releases both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer interval is 250 ms, the scroll bar's LargeChange is 1 and the form is TopMost.
        /// Docking runs from the last-added control backward: the buttons take the full-width
        /// bottom, the thumbnails the right side above them, and the status bar the bottom of the
        /// remaining area; the image panel fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MainForm));
            panelThumbnails = new Panel();
            vScrollBar = new VScrollBar();
            panelButtons = new Panel();
            buttonRotate180 = new Button();
            buttonFlip = new Button();
            buttonRotate90 = new Button();
            buttonSettings = new Button();
            buttonTransferClose = new Button();
            checkBoxApplyEnhancement = new CheckBox();
            buttonArmDisarm = new Button();
            timerAutoAccept = new Timer(components);
            panelImage = new Panel();
            panelStatus = new Panel();
            labelStatus = new Label();
            toolTip = new ToolTip(components);
            panelThumbnails.SuspendLayout();
            panelButtons.SuspendLayout();
            panelStatus.SuspendLayout();
            SuspendLayout();
            // 
            // panelThumbnails
            // 
            panelThumbnails.BackColor = Color.FromArgb(44, 44, 44);
            panelThumbnails.BorderStyle = BorderStyle.FixedSingle;
            panelThumbnails.Controls.Add(vScrollBar);
            panelThumbnails.Dock = DockStyle.Right;
            panelThumbnails.Location = new Point(584, 0);
            panelThumbnails.Name = "panelThumbnails";
            panelThumbnails.Size = new Size(200, 467);
            panelThumbnails.TabIndex = 1;
            panelThumbnails.Paint += panelThumbnails_Paint;
            panelThumbnails.MouseClick += panelThumbnails_MouseClick;
            // 
            // vScrollBar
            // 
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Enabled = false;
            vScrollBar.LargeChange = 1;
            vScrollBar.Location = new Point(181, 0);
            vScrollBar.Name = "vScrollBar";
            vScrollBar.Size = new Size(17, 465);
            vScrollBar.TabIndex = 0;
            vScrollBar.Scroll += vScrollBar_Scroll;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonRotate180);
            panelButtons.Controls.Add(buttonFlip);
            panelButtons.Controls.Add(buttonRotate90);
            panelButtons.Controls.Add(buttonSettings);
            panelButtons.Controls.Add(buttonTransferClose);
            panelButtons.Controls.Add(checkBoxApplyEnhancement);
            panelButtons.Controls.Add(buttonArmDisarm);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 467);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(784, 44);
            panelButtons.TabIndex = 2;
            // 
            // buttonRotate180
            // 
            buttonRotate180.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonRotate180.Image = Properties.Resources.Rotate180;
            buttonRotate180.Location = new Point(275, 9);
            buttonRotate180.Name = "buttonRotate180";
            buttonRotate180.Size = new Size(24, 24);
            buttonRotate180.TabIndex = 4;
            toolTip.SetToolTip(buttonRotate180, "Click to rotate the image one hundred eighty degrees");
            buttonRotate180.UseVisualStyleBackColor = true;
            buttonRotate180.Click += buttonRotate180_Click;
            // 
            // buttonFlip
            // 
            buttonFlip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonFlip.Image = Properties.Resources.Flip;
            buttonFlip.Location = new Point(301, 9);
            buttonFlip.Name = "buttonFlip";
            buttonFlip.Size = new Size(24, 24);
            buttonFlip.TabIndex = 5;
            toolTip.SetToolTip(buttonFlip, "Click to flip the image horizontally");
            buttonFlip.UseVisualStyleBackColor = true;
            buttonFlip.Click += buttonFlip_Click;
            // 
            // buttonRotate90
            // 
            buttonRotate90.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonRotate90.Image = Properties.Resources.Rotate90;
            buttonRotate90.Location = new Point(249, 9);
            buttonRotate90.Name = "buttonRotate90";
            buttonRotate90.Size = new Size(24, 24);
            buttonRotate90.TabIndex = 3;
            toolTip.SetToolTip(buttonRotate90, "Click to rotate the image ninety degrees");
            buttonRotate90.UseVisualStyleBackColor = true;
            buttonRotate90.Click += buttonRotate90_Click;
            // 
            // buttonSettings
            // 
            buttonSettings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonSettings.Location = new Point(93, 9);
            buttonSettings.Name = "buttonSettings";
            buttonSettings.Size = new Size(75, 23);
            buttonSettings.TabIndex = 1;
            buttonSettings.Text = "Settings";
            toolTip.SetToolTip(buttonSettings, "Show the settings dialog");
            buttonSettings.UseVisualStyleBackColor = true;
            buttonSettings.Click += buttonSettings_Click;
            // 
            // buttonTransferClose
            // 
            buttonTransferClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonTransferClose.DialogResult = DialogResult.Cancel;
            buttonTransferClose.Enabled = false;
            buttonTransferClose.Location = new Point(672, 9);
            buttonTransferClose.Name = "buttonTransferClose";
            buttonTransferClose.Size = new Size(100, 23);
            buttonTransferClose.TabIndex = 6;
            buttonTransferClose.Text = "Transfer && Close";
            toolTip.SetToolTip(buttonTransferClose, "Transfer captured images and close the application");
            buttonTransferClose.UseVisualStyleBackColor = true;
            buttonTransferClose.Click += buttonTransferClose_Click;
            // 
            // checkBoxApplyEnhancement
            // 
            checkBoxApplyEnhancement.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxApplyEnhancement.AutoSize = true;
            checkBoxApplyEnhancement.Location = new Point(174, 13);
            checkBoxApplyEnhancement.Name = "checkBoxApplyEnhancement";
            checkBoxApplyEnhancement.Size = new Size(69, 17);
            checkBoxApplyEnhancement.TabIndex = 2;
            checkBoxApplyEnhancement.Text = "Enhance";
            toolTip.SetToolTip(checkBoxApplyEnhancement, "Apply image enhacement to the selected x-ray");
            checkBoxApplyEnhancement.UseVisualStyleBackColor = true;
            checkBoxApplyEnhancement.CheckedChanged += checkBoxApplyEnhancement_CheckedChanged;
            // 
            // buttonArmDisarm
            // 
            buttonArmDisarm.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonArmDisarm.Location = new Point(12, 9);
            buttonArmDisarm.Name = "buttonArmDisarm";
            buttonArmDisarm.Size = new Size(75, 23);
            buttonArmDisarm.TabIndex = 0;
            buttonArmDisarm.Text = "Arm";
            toolTip.SetToolTip(buttonArmDisarm, "Arm or Disarm the x-ray sensors");
            buttonArmDisarm.UseVisualStyleBackColor = true;
            buttonArmDisarm.Click += buttonArmDisarm_Click;
            // 
            // timerAutoAccept
            // 
            timerAutoAccept.Interval = 250;
            timerAutoAccept.Tick += timerAutoAccept_Tick;
            // 
            // panelImage
            // 
            panelImage.BackColor = Color.FromArgb(44, 44, 44);
            panelImage.Dock = DockStyle.Fill;
            panelImage.Location = new Point(0, 0);
            panelImage.Name = "panelImage";
            panelImage.Size = new Size(584, 433);
            panelImage.TabIndex = 0;
            panelImage.Paint += panelImage_Paint;
            // 
            // panelStatus
            // 
            panelStatus.BackColor = Color.Yellow;
            panelStatus.Controls.Add(labelStatus);
            panelStatus.Dock = DockStyle.Bottom;
            panelStatus.Location = new Point(0, 433);
            panelStatus.Name = "panelStatus";
            panelStatus.Size = new Size(584, 34);
            panelStatus.TabIndex = 3;
            // 
            // labelStatus
            // 
            labelStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelStatus.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelStatus.Location = new Point(3, 3);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new Size(575, 28);
            labelStatus.TabIndex = 0;
            labelStatus.Text = "Initializing...";
            labelStatus.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // MainForm
            // 
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = buttonTransferClose;
            ClientSize = new Size(784, 511);
            Controls.Add(panelImage);
            Controls.Add(panelStatus);
            Controls.Add(panelThumbnails);
            Controls.Add(panelButtons);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            MinimumSize = new Size(700, 500);
            Name = "MainForm";
            StartPosition = FormStartPosition.Manual;
            Text = "Dental X-ray Image Capture";
            TopMost = true;
            FormClosing += MainForm_FormClosing;
            Shown += MainForm_Shown;
            panelThumbnails.ResumeLayout(false);
            panelButtons.ResumeLayout(false);
            panelButtons.PerformLayout();
            panelStatus.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
