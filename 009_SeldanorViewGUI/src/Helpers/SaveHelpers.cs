using System.IO;
using System.Windows.Forms;
using Seldanor.View.Domain.Session;
using Seldanor.View.GUI.Dialogs;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.Helpers
{
    public static class SaveHelpers
    {
        /// <summary>
        /// Asks whether the unsaved changes of a session are to be saved: Yes, No or Cancel.
        /// </summary>
        public static CustomDialogResult OpenSaveCheckDialog(ISessionController sessionController)
        {
            var name = string.IsNullOrEmpty(sessionController.FileName)
                ? TabHeaderTextHelpers.GetHeader(sessionController)
                : Path.GetFileName(sessionController.FileName);

            return DialogManager.ShowCustomMessageBox($"Save the changes to {name}?", "Unsaved changes", MessageBoxButtons.YesNoCancel);
        }
    }
}
