/*
 * Holds shared descriptive types for instruments: the connection and instrument state enums, and
 * the observable InstrumentStatus that BuConnectionHandler updates while connecting. It also holds
 * the firmware and identity records and the XML form of the update check answer.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    public enum InstrumentStates
    {
        Disconnected,
        Connecting,
        Connected,
        /// <summary>
        /// This name is an alias with the same underlying value as Connected, so the two compare
        /// equal and either can be assigned.
        /// </summary>
        ConnectedReadyForMeasurement = Connected
    }

    public enum ConnectionType
    {
        None,
        Bluetooth,
        Usb,
        Ethernet
    }

    public enum InstrumentType
    {
        X2,
        R1
    }

    public static class InstrumentTypeHandler
    {
        /// <summary>R1 detectors have keys starting with "R1"; every other detector is an X2 one.</summary>
        public static InstrumentType GetInstrumentTypeFromDetectorKey(string detectorKey)
        {
            // A null key counts as X2. StartsWith with a string argument compares using the
            // current culture.
            return detectorKey != null && detectorKey.StartsWith("R1") ? InstrumentType.R1 : InstrumentType.X2;
        }
    }

    /// <summary>
    /// The state, name and icons of an instrument, observed by the window.
    /// </summary>
    public class InstrumentStatus : INotifyPropertyChanged
    {
        private InstrumentStates instrumentState;
        private string name;
        private Image instrumentIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public Image LightImageInstrumentIcon { get; set; }

        public InstrumentStates InstrumentState
        {
            get => instrumentState;
            // PropertyChanged is raised on every set, even with the same value. Key,
            // ConnectionType and LightImageInstrumentIcon raise nothing, so bound views do not see
            // changes to them.
            set { instrumentState = value; OnPropertyChanged(nameof(InstrumentState)); }
        }

        public string Name
        {
            get => name;
            set { name = value; OnPropertyChanged(nameof(Name)); }
        }

        public Image InstrumentIcon
        {
            get => instrumentIcon;
            set { instrumentIcon = value; OnPropertyChanged(nameof(InstrumentIcon)); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class BuFirmware
    {
        /// <summary>
        /// All values are set once here; the type has no setters.
        /// </summary>
        public BuFirmware(string name, int versionCode, string versionName, int? pcInterfaceGeneration)
        {
            Name = name;
            VersionCode = versionCode;
            VersionName = versionName;
            PcInterfaceGeneration = pcInterfaceGeneration;
        }

        public string Name { get; }
        public int VersionCode { get; }
        public string VersionName { get; }
        public int? PcInterfaceGeneration { get; }
    }

    public class Identity
    {
        public Identity(string name, string articleNumber, string serialNumber, string uniqueId)
        {
            Name = name;
            ArticleNumber = articleNumber;
            SerialNumber = serialNumber;
            UniqueId = uniqueId;
        }

        public string Name { get; }
        public string ArticleNumber { get; }
        public string SerialNumber { get; }
        public string UniqueId { get; }
    }

    /// <summary>
    /// The base unit's answer in /update/check.xml about a firmware update.
    /// </summary>
    [XmlRoot("UpdateCheck")]
    public class UpdateCheck
    {
        public static UpdateCheck Deserialize(string xml)
        {
            // A new XmlSerializer is built on each call. Malformed XML makes Deserialize throw
            // InvalidOperationException.
            return (UpdateCheck)new XmlSerializer(typeof(UpdateCheck)).Deserialize(new StringReader(xml));
        }
    }
}
