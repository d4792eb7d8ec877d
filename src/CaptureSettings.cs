/*
 * Settings are stored as key=value lines in the [Settings] section of an INI file. Each getter
 * reads the file again through GetPrivateProfileString and parses the text with fixed rules,
 * falling back to a default when the key is missing or cannot be parsed. Each setter turns its
 * value into invariant text and rewrites the whole file through WritePrivateProfileString. Nothing
 * is cached, so every get and every set reaches the disk. Section and key names match without
 * regard to case or surrounding whitespace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NorviTo
{
    /// <summary>
    /// The program's persisted settings. Each one is read from and written to the [Settings]
    /// section of Settings.ini in UserAppDataPath, through the same INI code that writes
    /// Transfers.ini, so a value set is still there at the next start.
    /// </summary>
    public static class CaptureSettings
    {
        private const string SettingsSection = "Settings";

        /// <summary>
        /// The per-user folder for the logs and the settings file, created when missing.
        /// </summary>
        public static string UserAppDataPath
        {
            get
            {
                // SpecialFolderOption.Create makes the base folder if it is missing, and
                // CreateDirectory does nothing when the subfolder already exists. This runs on
                // every settings read and write, because SettingsFile is built from this property.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GEM Xray Capture");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool EnableDiagnosticLogging
        {
            // bool.TryParse ignores case, so the "True" and "False" that Write stores both read
            // back, as would "true" typed by hand.
            get => ReadBool(nameof(EnableDiagnosticLogging), false);
            set => Write(nameof(EnableDiagnosticLogging), value);
        }

        /// <summary>
        /// Days a backup in the Capture folder is kept.
        /// </summary>
        public static int CaptureFolderRetention
        {
            get => ReadInt(nameof(CaptureFolderRetention), 30);
            set => Write(nameof(CaptureFolderRetention), value);
        }

        public static bool ApplyEnhancement
        {
            get => ReadBool(nameof(ApplyEnhancement), false);
            set => Write(nameof(ApplyEnhancement), value);
        }

        /// <summary>
        /// Rectangle.Empty until the main window has been closed once in its normal state.
        /// </summary>
        public static Rectangle Bounds
        {
            get
            {
                // A missing key gives an empty string, which splits into one part and so yields
                // Rectangle.Empty. Text such as "10,20,800,600" yields X 10, Y 20, width 800 and
                // height 600.
                var parts = Read(nameof(Bounds), string.Empty).Split(',');
                return parts.Length == 4 && parts.All(p => int.TryParse(p, out _))
                    ? new Rectangle(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]))
                    : Rectangle.Empty;
            }
            set => Write(nameof(Bounds), $"{value.X},{value.Y},{value.Width},{value.Height}");
        }

        public static FormWindowState WindowState
        {
            // Write stores the enum name, such as "Maximized", which TryParse reads back; empty or
            // unknown text gives Normal.
            get => Enum.TryParse(Read(nameof(WindowState), string.Empty), out FormWindowState state) ? state : FormWindowState.Normal;
            set => Write(nameof(WindowState), value);
        }

        public static bool AutoAcceptXray
        {
            get => ReadBool(nameof(AutoAcceptXray), false);
            set => Write(nameof(AutoAcceptXray), value);
        }

        /// <summary>
        /// Seconds before an auto-accepted image is sent.
        /// </summary>
        public static int AutoAcceptDelay
        {
            // When no value is stored, the delay is 5 seconds.
            get => ReadInt(nameof(AutoAcceptDelay), 5);
            set => Write(nameof(AutoAcceptDelay), value);
        }

        /// <summary>
        /// 0 Cable Down, 1 Cable Right, 2 Cable Up, 3 Cable Left.
        /// </summary>
        public static int SensorOrientation
        {
            get => ReadInt(nameof(SensorOrientation), 0);
            set => Write(nameof(SensorOrientation), value);
        }

        public static bool BinnedCapture
        {
            get => ReadBool(nameof(BinnedCapture), false);
            set => Write(nameof(BinnedCapture), value);
        }

        public static bool ApplyGamma
        {
            get => ReadBool(nameof(ApplyGamma), false);
            set => Write(nameof(ApplyGamma), value);
        }

        /// <summary>
        /// The gamma in hundredths.
        /// </summary>
        public static int GammaAmount
        {
            // The default of 80 stands for a gamma of 0.80.
            get => ReadInt(nameof(GammaAmount), 80);
            set => Write(nameof(GammaAmount), value);
        }

        public static bool ApplyPreSmoothing
        {
            get => ReadBool(nameof(ApplyPreSmoothing), false);
            set => Write(nameof(ApplyPreSmoothing), value);
        }

        public static int PreSmoothingStrength
        {
            get => ReadInt(nameof(PreSmoothingStrength), 3);
            set => Write(nameof(PreSmoothingStrength), value);
        }

        public static bool ApplySharpening
        {
            get => ReadBool(nameof(ApplySharpening), false);
            set => Write(nameof(ApplySharpening), value);
        }

        public static int SharpeningEffect
        {
            get => ReadInt(nameof(SharpeningEffect), 15);
            set => Write(nameof(SharpeningEffect), value);
        }

        public static int SharpeningStrength
        {
            get => ReadInt(nameof(SharpeningStrength), 20);
            set => Write(nameof(SharpeningStrength), value);
        }

        public static bool ApplyPostSmoothing
        {
            get => ReadBool(nameof(ApplyPostSmoothing), false);
            set => Write(nameof(ApplyPostSmoothing), value);
        }

        public static int PostSmoothingStrength
        {
            get => ReadInt(nameof(PostSmoothingStrength), 3);
            set => Write(nameof(PostSmoothingStrength), value);
        }

        public static int SensorGain
        {
            get => ReadInt(nameof(SensorGain), 0);
            set => Write(nameof(SensorGain), value);
        }

        /// <summary>
        /// The sensor's integration time in ms.
        /// </summary>
        public static decimal IntegrationTime
        {
            // Parsing uses the invariant culture, matching the invariant text that Write stores,
            // so "12.5" reads back the same under any regional settings. Missing or unparsable
            // text gives 0.
            get => decimal.TryParse(Read(nameof(IntegrationTime), string.Empty), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0;
            set => Write(nameof(IntegrationTime), value);
        }

        public static int TriggeringLevel
        {
            get => ReadInt(nameof(TriggeringLevel), 0);
            set => Write(nameof(TriggeringLevel), value);
        }

        public static bool UseCorrectionFiles
        {
            get => ReadBool(nameof(UseCorrectionFiles), false);
            set => Write(nameof(UseCorrectionFiles), value);
        }

        /// <summary>
        /// The folder that holds one &lt;serial&gt;.raw correction file per sensor.
        /// </summary>
        public static string CorrectionFilesFolder
        {
            get => Read(nameof(CorrectionFilesFolder), string.Empty);
            set => Write(nameof(CorrectionFilesFolder), value);
        }

        /// <summary>
        /// A managed replacement for kernel32's function of the same name, which Mono lacks. It
        /// creates the file, adds or replaces the key in its section and keeps every other section
        /// and key. Returns false when the file cannot be written.
        /// </summary>
        public static bool WritePrivateProfileString(string section, string key, string value, string filePath)
        {
            // Only I/O and access errors become a false result; any other exception reaches the
            // caller.
            try
            {
                // When the file does not exist, the list starts empty, so the new file holds just
                // this section and key.
                var lines = File.Exists(filePath) ? File.ReadAllLines(filePath).ToList() : new List<string>();
                // Only the first header that matches is used; any later duplicate of the section
                // is left as it is.
                var start = lines.FindIndex(line => IsSectionHeader(line, section));
                if (start < 0)
                {
                    // A missing section is appended after every existing line of the file.
                    lines.Add($"[{section}]");
                    lines.Add($"{key}={value}");
                }
                else
                {
                    // The section runs to the next header or to the end of the file.
                    var end = lines.FindIndex(start + 1, line => line.TrimStart().StartsWith("["));
                    if (end < 0)
                    {
                        end = lines.Count;
                    }

                    // The search covers only the lines between the header and the next header.
                    // With the header at index 2 and the next header at index 5, it checks indexes
                    // 3 and 4, a count of 2.
                    var existing = lines.FindIndex(start + 1, end - start - 1, line => IsKey(line, key));
                    if (existing < 0)
                    {
                        // A new key goes in as the last line of its section, just before the next
                        // header or at the end of the file.
                        lines.Insert(end, $"{key}={value}");
                    }
                    else
                    {
                        // Only the first matching line is replaced, and the whole line is
                        // rewritten, including anything written after the value.
                        lines[existing] = $"{key}={value}";
                    }
                }

                // The whole file is written back, so lines outside the changed key keep their text
                // and order.
                File.WriteAllLines(filePath, lines);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Write ignores this result, so a setter returns normally even when the value was
                // not saved.
                return false;
            }
        }

        private static string GetPrivateProfileString(string section, string key, string defaultValue, string filePath)
        {
            if (!File.Exists(filePath))
            {
                // A missing file reads as every key at its default.
                return defaultValue;
            }

            var inSection = false;
            foreach (var line in File.ReadAllLines(filePath))
            {
                // Any trimmed line that starts with "[" ends the current section and decides
                // whether the next lines belong to the section sought.
                if (line.TrimStart().StartsWith("["))
                {
                    inSection = IsSectionHeader(line, section);
                }
                else if (inSection && IsKey(line, key))
                {
                    // The value is everything after the first '=', trimmed, so "key = a=b" gives
                    // "a=b". The first match wins, the same line that WritePrivateProfileString
                    // replaces.
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }

            return defaultValue;
        }

        private static bool IsSectionHeader(string line, string section)
        {
            // A line such as "  [settings] " counts as the header of "Settings".
            return string.Equals(line.Trim(), $"[{section}]", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsKey(string line, string key)
        {
            // A separator above 0 rules out lines that have no '=' and lines that begin with one.
            var separator = line.IndexOf('=');
            return separator > 0 && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase);
        }

        private static string SettingsFile => Path.Combine(UserAppDataPath, "Settings.ini");

        private static string Read(string key, string defaultValue)
        {
            // The caller's default comes back both when the file is missing and when the key is
            // absent.
            return GetPrivateProfileString(SettingsSection, key, defaultValue, SettingsFile);
        }

        private static bool ReadBool(string key, bool defaultValue)
        {
            // An empty string as the fallback makes a missing key and unparsable text both end at
            // defaultValue.
            return bool.TryParse(Read(key, string.Empty), out var value) ? value : defaultValue;
        }

        private static int ReadInt(string key, int defaultValue)
        {
            // NumberStyles.Integer allows a sign and surrounding whitespace but no group
            // separators, so "1,000" falls back to the default.
            return int.TryParse(Read(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        private static void Write(string key, object value)
        {
            // The invariant culture writes a bool as "True" or "False", a decimal with a '.' point
            // and an enum as its name, which are the forms the readers above parse.
            WritePrivateProfileString(SettingsSection, key, Convert.ToString(value, CultureInfo.InvariantCulture), SettingsFile);
        }
    }
}
