using System;

namespace Seldanor.View.GUI.Dialogs
{
    /// <summary>
    /// Lets another thread close an open dialog: setting CloseDialog to true raises CloseRequested.
    /// </summary>
    public sealed class SignalClose
    {
        private volatile bool closeDialog;

        public event Action CloseRequested;

        public bool CloseDialog
        {
            get => closeDialog;
            set
            {
                closeDialog = value;
                if (value)
                    CloseRequested?.Invoke();
            }
        }
    }
}
