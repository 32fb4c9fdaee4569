using System;
using System.Diagnostics;
using System.Security;

namespace ReputationLib
{
    /// <summary>
    /// Writes a program's messages to the system event log (the Application log) under the source
    /// name given to Initialize. Nothing is written before Start. Under Mono the environment
    /// variable MONO_EVENTLOG_TYPE=local:&lt;folder&gt; keeps the log as files in that folder.
    /// </summary>
    public static class AppEventLog
    {
        private const string LOG_NAME = "Application";

        private static readonly object m_lock = new object();

        private static string Source { get; set; }

        private static LogLevel Level { get; set; }

        private static bool Started { get; set; }

        /// <summary>
        /// Resets the log to its unset state; a service calls this before anything else runs.
        /// </summary>
        public static void PreInit()
        {
            lock (m_lock)
            {
                Source = null;
                Level = LogLevel.Quiet;
                Started = false;
            }
        }

        /// <summary>
        /// Sets the source name and the highest level that is written, creating the source in
        /// the Application log if it does not exist yet.
        /// </summary>
        public static LogErrors Initialize(string source, LogLevel level)
        {
            if (string.IsNullOrEmpty(source))
                return LogErrors.NoServiceName;

            lock (m_lock)
            {
                try
                {
                    if (!EventLog.SourceExists(source))
                        EventLog.CreateEventSource(source, LOG_NAME);
                }
                catch (SecurityException)
                {
                    return LogErrors.SecurityException;
                }
                catch (Exception)
                {
                    return LogErrors.RegularException;
                }

                Source = source;
                Level = level;
            }

            return LogErrors.Success;
        }

        public static LogErrors Start()
        {
            if (Source == null)
                return LogErrors.LogNameIsNull;

            Started = true;
            return LogErrors.Success;
        }

        public static LogErrors SendToLog(string message)
        {
            return SendToLog(message, LogLevel.Quiet);
        }

        public static LogErrors SendToLog(string message, LogLevel level)
        {
            if (level > Level)
                return LogErrors.Success;

            return Write(message, level == LogLevel.Error ? EventLogEntryType.Error : EventLogEntryType.Information);
        }

        public static LogErrors SendErrorToLog(string message)
        {
            return Write(message, EventLogEntryType.Error);
        }

        private static LogErrors Write(string message, EventLogEntryType type)
        {
            lock (m_lock)
            {
                if (Source == null || !Started)
                    return LogErrors.LogNameIsNull;

                try
                {
                    EventLog.WriteEntry(Source, message, type);
                }
                catch (Exception)
                {
                    return LogErrors.LogWriteException;
                }
            }

            return LogErrors.Success;
        }
    }
}
