using System.IO;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.GUI.Helpers
{
    public static class TabHeaderTextHelpers
    {
        /// <summary>
        /// A session tab is named after its file, else after its instrument, else "New session".
        /// </summary>
        public static string GetHeader(ISessionController sessionController)
        {
            if (sessionController == null)
                return string.Empty;

            if (!string.IsNullOrEmpty(sessionController.FileName))
                return Path.GetFileNameWithoutExtension(sessionController.FileName);

            var instrumentName = sessionController.InstrumentController?.DisplayName;
            return string.IsNullOrEmpty(instrumentName) ? "New session" : instrumentName;
        }
    }
}
