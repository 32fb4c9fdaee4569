using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Seldanor.View.Domain.Utilities;

namespace Seldanor.View.GUI
{
    /// <summary>
    /// The program: opens the main window, hands it a session file given on the command line, and
    /// keeps the list of recently opened files (oldest first) between runs.
    /// </summary>
    public partial class App : Application
    {
        private const int maxRecentFiles = 10;

        public enum StartupMode
        {
            Normal,
            ExternalFileOpen
        }

        public StartupMode CurrentStartupMode { get; set; } = StartupMode.Normal;

        public List<string> RecentFilePaths { get; } = new List<string>();

        private static string RecentFilesPath => Path.Combine(AssemblyInfoRetriever.GetUserStoragePath(), "RecentFiles.txt");

        /// <summary>
        /// Moves the file to the end of the recent list (the newest), keeping the list short.
        /// </summary>
        public void RecentFileOpened(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            RecentFilePaths.RemoveAll(it => string.Equals(it, path, StringComparison.OrdinalIgnoreCase));
            RecentFilePaths.Add(path);
            if (RecentFilePaths.Count > maxRecentFiles)
                RecentFilePaths.RemoveRange(0, RecentFilePaths.Count - maxRecentFiles);

            try
            {
                File.WriteAllLines(RecentFilesPath, RecentFilePaths);
            }
            catch (IOException e)
            {
                RsVLogger.Log("Cannot save the recent files", e);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (File.Exists(RecentFilesPath))
                RecentFilePaths.AddRange(File.ReadAllLines(RecentFilesPath).Where(it => !string.IsNullOrWhiteSpace(it)));

            var window = new MainWindow();
            MainWindow = window;
            window.Show();

            if (e.Args.Length > 0)
                window.VmMainWindow.OpenExternallyLoadedFile(e.Args[0]);
        }
    }
}
