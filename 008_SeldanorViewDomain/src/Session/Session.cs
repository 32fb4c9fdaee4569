/*
 * Holds one session's data for binding: the observable measurement list, measurements read from a
 * file before insertion, panel layouts, and detector icons keyed by detector key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// The content of one session: its measurements, the detectors' panel layouts and icons.
    /// </summary>
    public class Session : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private ObservableCollection<IMeasurement> measurements = new ObservableCollection<IMeasurement>();

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<IMeasurement> Measurements
        {
            get => measurements;
            set
            {
                // PropertyChanging fires before and PropertyChanged after every assignment, even
                // of the same collection. Listeners attached to the old collection's events must
                // move to the new one.
                PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(nameof(Measurements)));
                measurements = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Measurements)));
            }
        }

        /// <summary>The measurements read from a file, before they are inserted into the session.</summary>
        public List<IMeasurement> ReadMeasurements { get; } = new List<IMeasurement>();

        public List<PanelLayout> PanelLayouts { get; } = new List<PanelLayout>();

        public Dictionary<string, Detector> DetectorIcons { get; } = new Dictionary<string, Detector>();

        public void AddDetectorIcon(Detector detector)
        {
            // A detector whose key is already present replaces the earlier one.
            DetectorIcons[detector.Key] = detector;
        }

        public bool HasDetectorIcon(string detectorKey)
        {
            // The null check comes first because Dictionary.ContainsKey throws on a null key.
            return detectorKey != null && DetectorIcons.ContainsKey(detectorKey);
        }

        public bool HasPanelLayout(string detectorKey)
        {
            // Keys are compared with ==, so a null key matches layouts whose DetectorKey is null.
            return PanelLayouts.Any(it => it.DetectorKey == detectorKey);
        }
    }
}
