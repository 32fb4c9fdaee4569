/*
 * Presents the online updater's list of available updates. The collection is bound directly, and
 * each change to it raises NotificationTitle and ButtonText so their computed text is read again.
 * Dispose detaches that handler.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using Seldanor.View.GUI.OnLine;
using Seldanor.View.Language;

namespace Seldanor.View.GUI.ViewModels
{
    public class UpdateNotificationViewModel : INotifyPropertyChanged, IDisposable
    {
        public UpdateNotificationViewModel(OnLineUpdater onLineUpdater)
        {
            OnLineUpdater = onLineUpdater;
            // The same collection instance the updater holds, so changes made through the updater
            // reach the bound view.
            AvailableUpdates = OnLineUpdater.AvailableUpdates;

            AvailableUpdates.CollectionChanged += AvailableUpdatesCollectionChanged;
        }

        private void AvailableUpdatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(NotificationTitle));
            OnPropertyChanged(nameof(ButtonText));
        }

        private OnLineUpdater OnLineUpdater { get; }

        public ObservableCollection<UpdateNotificationMetaDataViewModel> AvailableUpdates { get; }

        public string NotificationTitle
        {
            get
            {
                // The offline state takes priority over the count. Alive is read on each access,
                // but a change of Alive alone raises nothing here.
                if (!OnLineUpdater.Alive)
                {
                    return Strings.VmMainWindow_InternetNotConnected;
                }

                var numberOfUpdates = AvailableUpdates.Count;
                var noUpdatesMessage = Strings.VmMainWindow_SystemIsUpToDate;
                var updateMessage = String.Format(Strings.UpdateNotificationWindow_UpdateMessage, numberOfUpdates);
                // Example: 0 updates gives the up-to-date message, and 3 gives the update message
                // with 3 inserted.
                return numberOfUpdates == 0 ? noUpdatesMessage : updateMessage;
            }
        }


        public string ButtonText
        {
            get
            {
                // Cancel when at least one update is listed, Close when the list is empty.
                if (AvailableUpdates.Any())
                {
                    return Strings.Button_Cancel;
                }

                return Strings.Button_Close;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            AvailableUpdates.CollectionChanged -= AvailableUpdatesCollectionChanged;
        }
    }
}
