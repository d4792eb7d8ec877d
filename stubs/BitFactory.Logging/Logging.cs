// Stand-in for the BitFactory.Logging library, which no package registry here serves. It holds
// only the members that this program calls: a composite logger that hands each entry at or above
// its threshold to a trace logger and a daily rolling file logger.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace BitFactory.Logging
{
    public enum LogSeverity
    {
        Debug,
        Info,
        Status,
        Warning,
        Error,
        Fatal
    }

    public abstract class Logger
    {
        public abstract void WriteEntry(string entry);
    }

    public class CompositeLogger
    {
        private readonly Dictionary<string, Logger> _loggers = new Dictionary<string, Logger>();

        public string Application { get; set; }
        public LogSeverity SeverityThreshold { get; set; }

        public void AddLogger(string name, Logger logger)
        {
            lock (_loggers)
            {
                _loggers[name] = logger;
            }
        }

        public void LogDebug(object message) => Log(LogSeverity.Debug, message);
        public void LogInfo(object message) => Log(LogSeverity.Info, message);
        public void LogWarning(object message) => Log(LogSeverity.Warning, message);
        public void LogError(object message) => Log(LogSeverity.Error, message);
        public void LogFatal(object message) => Log(LogSeverity.Fatal, message);

        private void Log(LogSeverity severity, object message)
        {
            if (severity < SeverityThreshold)
            {
                return;
            }

            // An exception's ToString gives its type, message and stack trace.
            var entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{severity}] {Application}: {message}";
            lock (_loggers)
            {
                foreach (var logger in _loggers.Values)
                {
                    logger.WriteEntry(entry);
                }
            }
        }
    }

    public class TraceLogger : Logger
    {
        public override void WriteEntry(string entry)
        {
            Trace.WriteLine(entry);
        }
    }

    public class RollingFileLogger : Logger
    {
        private readonly RollOverDateStrategy _strategy;

        public RollingFileLogger(RollOverDateStrategy strategy)
        {
            _strategy = strategy;
        }

        public override void WriteEntry(string entry)
        {
            File.AppendAllText(_strategy.CurrentPath, entry + Environment.NewLine);
        }

        public class RollOverDateStrategy
        {
            private readonly string _pathPattern;

            public RollOverDateStrategy(string pathPattern)
            {
                _pathPattern = pathPattern;
            }

            /// <summary>
            /// The pattern with its {timestamp:FORMAT} part replaced by today's date in that format.
            /// </summary>
            public string CurrentPath => Regex.Replace(_pathPattern, @"\{timestamp:([^}]*)\}", m => DateTime.Now.ToString(m.Groups[1].Value));
        }
    }
}
