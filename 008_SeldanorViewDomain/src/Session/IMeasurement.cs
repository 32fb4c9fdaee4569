using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// A measurement of a session: its values, waveforms, settings and metadata.
    /// </summary>
    public interface IMeasurement : INotifyPropertyChanged
    {
        string Id { get; }
        int Number { get; }
        MeasurementType Type { get; }
        DateTime DateTime { get; }
        string DetectorKey { get; }
        string DetectorName { get; }
        MeasurementContext MeasurementContext { get; }
        List<MeasurementValue> ScaledValues { get; }
        List<MeasurementValue> UnscaledValues { get; }
        List<Waveform> Waveforms { get; }
        Metadata Metadata { get; }
        Metadata DebugMetadata { get; }
        List<KeyValuePair<string, string>> Settings { get; }
        KeyValuePair<string, string> Error { get; }
        /// <summary>The error's key, or null when the measurement has none.</summary>
        string ErrorName { get; }
        /// <summary>The error's text, or null when the measurement has none.</summary>
        string DisplayError { get; }
        bool Tagged { get; set; }
        string Comment { get; set; }
        bool IsFetchingWaveform { get; set; }
    }
}
