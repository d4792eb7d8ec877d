/*
 * Starts a Windows Forms capture application: it wires global exit and exception handlers, sets up
 * trace and rolling-file logging, and deletes old log files. A named mutex lets only the first
 * running instance continue. That instance picks a transfer folder from the command line or a
 * default under Documents, ensures a Capture subfolder exists, prunes old .bmp captures and runs
 * MainForm with the folder. The static Logger is shared by startup and the handlers, which log the
 * failure, show an error dialog and exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BitFactory.Logging;

namespace NorviTo
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.ApplicationExit += ApplicationApplicationExit;
            Application.ThreadException += ApplicationThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The rolling file name carries the date as yyyy_MM_dd and begins with the same prefix
            // that the log cleanup below searches for.
            Logger.AddLogger("TraceLogger", new TraceLogger());
            Logger.AddLogger("RollingFileLogger", new RollingFileLogger(new RollingFileLogger.RollOverDateStrategy(Path.Combine(CaptureSettings.UserAppDataPath, "DentalXrayCapture_{timestamp:yyyy_MM_dd}.txt"))));
            Logger.Application = "DentalXrayCapture";
            // When diagnostic logging is enabled the threshold is Info; otherwise it is Status.
            Logger.SeverityThreshold = CaptureSettings.EnableDiagnosticLogging ? LogSeverity.Info : LogSeverity.Status;
            Logger.LogInfo("Application start. Version: " + Application.ProductVersion);
            Logger.LogInfo("Logging to: " + CaptureSettings.UserAppDataPath);

            // Remove logs older than a month
            try
            {
                // Age is measured from file creation time, so a log created 30 or more days ago is
                // removed. The query is lazy, so a failing delete lands in the catch and skips any
                // remaining files.
                var logs = Directory
                    .GetFiles(CaptureSettings.UserAppDataPath, "DentalXrayCapture_*.txt")
                    .Where(logfilePath => DateTime.Now.Subtract(File.GetCreationTime(logfilePath)).TotalDays >= 30);

                foreach (var log in logs)
                {
                    File.Delete(log);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }

            // Using a mutex to check if only one instance of the application is running.
            // When an instance is already running, another instance should not be started.
            var applicationMutexId = "GEM Capture Mutex";
            var defaultLocalFilePath = "GEM Xray Capture";
            // canCreateNewMutex is true only when this process created the named mutex. A second
            // instance skips the block and leaves Main without showing any UI.
            using (var applicationMutex = new Mutex(true, applicationMutexId, out bool canCreateNewMutex))
            {
                if (canCreateNewMutex)
                {
                    // C:\Users\{username}\Documents\GEM Xray Capture
                    var localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), defaultLocalFilePath);
                    string transferFolder;
                    try
                    {
                        // The first argument, if any, specifies the transfer folder.
                        if (args.Length == 0)
                        {
                            Logger.LogInfo("No transfer folder passed. Using default");
                            transferFolder = localFilePath;
                        } else if (args.Length == 1 && !string.IsNullOrEmpty(args[0]))
                            transferFolder = args[0];
                        else
                            throw new Exception("Invalid arguments passed!");

                        // CreateDirectory succeeds on an existing folder, and FullName turns a
                        // relative argument into an absolute path.
                        transferFolder = Directory.CreateDirectory(transferFolder).FullName;
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("Could not create the transfer folder!");
                        Logger.LogError(e);
                        transferFolder = localFilePath;
                        // This fallback creation is not guarded, so a failure here leaves Main as
                        // an unhandled exception.
                        Directory.CreateDirectory(transferFolder);
                    }
                    var captureFolder = Path.Combine(transferFolder, "Capture");
                    if (!Directory.Exists(captureFolder))
                        Directory.CreateDirectory(captureFolder);

                    // Remove captures older than a specified duration.
                    try
                    {
                        // CaptureFolderRetention is compared in days. For example, with a
                        // retention of 7, a capture created 7.5 days ago is deleted.
                        var captures = Directory
                            .GetFiles(captureFolder, "*.bmp")
                            .Where(captureFilePath => DateTime.Now.Subtract(File.GetCreationTime(captureFilePath)).TotalDays >= CaptureSettings.CaptureFolderRetention);

                        foreach (var capture in captures)
                        {
                            File.Delete(capture);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e);
                    }

                    Logger.LogInfo("Starting application with transfer folder location: " + transferFolder);
                    // Run blocks until the main form closes, so the mutex stays owned for the
                    // whole session.
                    Application.Run(new MainForm{TransferFolder = transferFolder });
                }
            }
            // These handlers are detached only after the message loop ends. ApplicationExit stays
            // attached so that exit is still logged.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainUnhandledException;
            Application.ThreadException -= ApplicationThreadException;
        }

        /// <summary>
        /// Main adds its loggers to this shared logger before anything is logged. The exception
        /// handlers use it too.
        /// </summary>
        public static readonly CompositeLogger Logger = new CompositeLogger();

        private static void ApplicationApplicationExit(object sender, EventArgs e)
        {
            Logger.LogInfo("Application exit.");
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A non-Exception object is not logged, but the dialog and exit still happen.
            if (e.ExceptionObject is Exception exception)
            {
                Logger.LogFatal(exception);
            }
            using (var dialog = new FatalApplicationErrorDialog())
            {
                dialog.ShowDialog();
            }
            // Exit runs only after the user closes the dialog.
            Application.Exit();
        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Exceptions thrown on the UI thread while the message loop runs arrive here.
            Logger.LogFatal(e.Exception);
            using (var dialog = new FatalApplicationErrorDialog())
            {
                dialog.ShowDialog();
            }
            Application.Exit();
        }
    }
}
