using System;
using System.Diagnostics;
using System.Linq;

namespace Seldanor.View.GUI.Helpers
{
    public static class ProcessHelper
    {
        /// <summary>
        /// True while a process of the given name shows the document (its window title names the file).
        /// </summary>
        public static bool IsProcessDocumentOpen(string processName, string fileName, string fileNameNoPath)
        {
            if (string.IsNullOrEmpty(processName) || string.IsNullOrEmpty(fileName))
                return false;

            try
            {
                return Process.GetProcessesByName(processName).Any(p =>
                    !string.IsNullOrEmpty(p.MainWindowTitle) &&
                    !string.IsNullOrEmpty(fileNameNoPath) &&
                    p.MainWindowTitle.IndexOf(fileNameNoPath, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
