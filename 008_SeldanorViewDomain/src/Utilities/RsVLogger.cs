/*
 * Appends timestamped lines, with any exception text after them, to log.txt in the user's storage
 * folder. A lock keeps writes from this process from interleaving.
 */
using System;
using System.IO;

namespace Seldanor.View.Domain.Utilities
{
    /// <summary>
    /// The viewer's log file, in the user's storage folder.
    /// </summary>
    public static class RsVLogger
    {
        private static readonly object mutex = new object();

        /// <summary>
        /// Resolved on every call; GetUserStoragePath creates the folder when it is missing.
        /// </summary>
        public static string LogFilePath => Path.Combine(AssemblyInfoRetriever.GetUserStoragePath(), "log.txt");

        public static bool LogfileExists => File.Exists(LogFilePath);

        public static void Log(string message)
        {
            Log(message, null);
        }

        public static void Log(string message, Exception exception)
        {
            // Local time to the second; an exception's full ToString follows on the next lines.
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}";
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }
            lock (mutex)
            {
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
        }
    }
}
