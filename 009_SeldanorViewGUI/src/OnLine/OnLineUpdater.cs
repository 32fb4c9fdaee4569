using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using RaySafe.X2.WebAPI.Models;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.GUI.ViewModels;
using Seldanor.View.GUI.Views.ConnectedSystems;
using Seldanor.View.Language;

namespace Seldanor.View.GUI.OnLine
{
    /// <summary>
    /// Asks the maker's web service (at the address of the settings) whether it is reachable and
    /// whether the program or a connected instrument has an update, and keeps the updates found.
    /// Reachability is checked at start and then every minute; the web calls run off the UI thread.
    /// </summary>
    public sealed class OnLineUpdater : INotifyPropertyChanged
    {
        private static readonly TimeSpan aliveInterval = TimeSpan.FromMinutes(1);
        private readonly X2OnlineCommunication communication;
        private readonly MainWindowViewModel owner;
        private readonly Timer aliveTimer;
        private bool alive;

        public OnLineUpdater(string connectionString, MainWindowViewModel owner)
        {
            this.owner = owner;
            communication = new X2OnlineCommunication(connectionString);
            AvailableUpdates = new ObservableCollection<UpdateNotificationMetaDataViewModel>();
            AvailableUpdates.CollectionChanged += (s, e) => OnPropertyChanged(nameof(AnyUpdates));
            aliveTimer = new Timer(o => CheckAlive(), null, TimeSpan.Zero, aliveInterval);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<UpdateNotificationMetaDataViewModel> AvailableUpdates { get; }

        public bool AnyUpdates => AvailableUpdates.Any();

        public bool Alive
        {
            get => alive;
            private set
            {
                if (alive == value)
                    return;
                alive = value;
                OnPropertyChanged(nameof(Alive));
            }
        }

        /// <summary>
        /// Looks for a newer version of the program of the given file format generation.
        /// </summary>
        public void AddSelvoDorViewUpdate(int pcInterfaceGeneration, string version)
        {
            Task.Run(() =>
            {
                // the timer keeps Alive; when it turns true the main window asks again
                if (!Alive)
                    return;

                var response = communication.IsUpdateAvailable(new IsSoftwareUpdateAvailableRequest
                {
                    PcInterfaceGeneration = pcInterfaceGeneration,
                    CurrentVersion = version
                });
                if (response == null || !response.IsUpdateAvailable)
                    return;

                var update = new UpdateNotificationMetaDataViewModel(AssemblyInfoRetriever.Title, version, response.Version, null,
                    () => DownloadSoftware(response.Version));
                OnUiThread(() =>
                {
                    foreach (var old in AvailableUpdates.Where(it => !it.IsInstrumentUpdate).ToList())
                        AvailableUpdates.Remove(old);
                    AvailableUpdates.Add(update);
                });
            });
        }

        /// <summary>
        /// Looks for a newer firmware of a connected instrument.
        /// </summary>
        public void AddInstrumentUpdate(IInstrumentController instrument)
        {
            var serialNumber = instrument.InstrumentIdentity?.SerialNumber;
            var currentVersion = instrument.InstrumentFirmware?.VersionName;
            if (serialNumber == null)
                return;

            Task.Run(() =>
            {
                // the timer keeps Alive; when it turns true the main window asks again
                if (!Alive)
                    return;

                var response = communication.IsUpdateAvailable(new IsInstrumentUpdateAvailableRequest
                {
                    SerialNumber = serialNumber,
                    CurrentVersion = currentVersion
                });
                if (response == null || !response.IsUpdateAvailable)
                    return;

                var update = new UpdateNotificationMetaDataViewModel(instrument.DisplayName, currentVersion, response.Version, serialNumber,
                    () => DownloadInstrumentSoftware(instrument, serialNumber, response.Version));
                OnUiThread(() =>
                {
                    if (AvailableUpdates.All(it => it.SerialNumber != serialNumber))
                        AvailableUpdates.Add(update);
                });
            });
        }

        public void ClearInstrumentUpdates()
        {
            OnUiThread(() =>
            {
                foreach (var update in AvailableUpdates.Where(it => it.IsInstrumentUpdate).ToList())
                    AvailableUpdates.Remove(update);
            });
        }

        /// <summary>
        /// Fetches the program's installer and starts it.
        /// </summary>
        private void DownloadSoftware(string version)
        {
            var response = communication.DownloadSoftware(new DownloadSoftwareUpdateRequest { Version = version });
            var path = Save(response?.FileName, response?.Data);
            if (path == null)
                return;

            Process.Start(path);
        }

        /// <summary>
        /// Fetches the instrument's firmware and updates the instrument with it, as the firmware command does.
        /// </summary>
        private void DownloadInstrumentSoftware(IInstrumentController instrument, string serialNumber, string version)
        {
            var response = communication.DownloadInstrumentSoftware(new DownloadInstrumentUpdateRequest { SerialNumber = serialNumber, Version = version });
            var path = Save(response?.FileName, response?.Data);
            if (path == null)
                return;

            instrument.UpdateFirmwareVersion(new FileStream(path, FileMode.Open, FileAccess.Read));
            ProgressManager.Show(Application.Current.MainWindow, Strings.ProgressManager_UpdatingFirmware, true, true);
        }

        private static string Save(string fileName, byte[] data)
        {
            if (data == null)
            {
                DialogManager.ShowCustomMessageBox(Strings.VmMainWindow_InternetNotConnected, System.Windows.Forms.MessageBoxButtons.OK);
                return null;
            }

            var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(string.IsNullOrEmpty(fileName) ? "update.zip" : fileName));
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// Asks the web service whether it answers, and keeps the answer in Alive.
        /// </summary>
        private bool CheckAlive()
        {
            try
            {
                communication.IsAlive();
                Alive = true;
            }
            catch (Exception)
            {
                Alive = false;
            }
            return Alive;
        }

        private void OnUiThread(Action action)
        {
            var dispatcher = owner.Dispatcher;
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
