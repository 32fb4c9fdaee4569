using System;
using System.IO;
using System.Reflection;

namespace Seldanor.View.Domain.Utilities
{
    /// <summary>
    /// Facts about the running program: its title, the session file format it writes, its storage folder.
    /// </summary>
    public static class AssemblyInfoRetriever
    {
        /// <summary>The newest session file version (see FileIO/SessionReaders.cs).</summary>
        public const int FileFormatGeneration = 2;

        private static Assembly MainAssembly => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        public static string Title =>
            MainAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? MainAssembly.GetName().Name;

        public static int GetExecutingAssemblyFileFormatGeneration()
        {
            return FileFormatGeneration;
        }

        public static string GetUserStoragePath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Seldanor", "View");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
