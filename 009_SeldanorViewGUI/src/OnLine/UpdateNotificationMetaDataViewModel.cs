using System;
using System.Windows.Input;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.OnLine
{
    /// <summary>
    /// One update offered by the web service: what it is for, and the command that fetches and applies it.
    /// </summary>
    public sealed class UpdateNotificationMetaDataViewModel
    {
        public UpdateNotificationMetaDataViewModel(string name, string currentVersion, string newVersion, string serialNumber, Action update)
        {
            Name = name;
            CurrentVersion = currentVersion;
            NewVersion = newVersion;
            SerialNumber = serialNumber;
            Update = new RelayCommand(o => update());
        }

        public string Name { get; }

        public string CurrentVersion { get; }

        public string NewVersion { get; }

        /// <summary>
        /// The instrument's serial number; null for an update of the program.
        /// </summary>
        public string SerialNumber { get; }

        public bool IsInstrumentUpdate => SerialNumber != null;

        public string Description => $"{Name}: {CurrentVersion} → {NewVersion}";

        public ICommand Update { get; }
    }
}
