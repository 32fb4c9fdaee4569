using System;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.Domain.FileIO
{
    /// <summary>
    /// Opens and saves session files, and exports sessions to CSV.
    /// </summary>
    public interface IFileIO
    {
        event Action<int> ProgressChanged;
        event Action TaskCompleted;
        event Action<Exception, string> ErrorOccurred;

        /// <summary>The error of the last export that returned false.</summary>
        Exception LastException { get; }

        /// <summary>Reads the file into the session in the background; TaskCompleted or ErrorOccurred tells the end.</summary>
        void ImportSession(string fileName, ISessionController sessionController);

        bool ExportSession(string fileName, ISessionController sessionController, int version);

        bool ExportCsvSession(string fileName, ISessionController sessionController);
    }
}
