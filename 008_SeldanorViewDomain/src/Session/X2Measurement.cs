/*
 * Holds a measurement as read-only data built once in the constructor. Tagged, Comment and
 * IsFetchingWaveform can be set afterwards, and each change raises PropertyChanged. The
 * constructor turns null collections and metadata into empty ones, so readers never test for null.
 * R1Measurement adds a sample count it is handed and passes every other argument to the base
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// A measurement of an X2 base unit.
    /// </summary>
    public class X2Measurement : IMeasurement
    {
        private bool tagged;
        private string comment;
        private bool isFetchingWaveform;

        public X2Measurement(string id, int number, MeasurementType type, DateTime dateTime, string detectorKey,
            string detectorName, MeasurementContext measurementContext, List<MeasurementValue> scaledValues,
            List<MeasurementValue> unscaledValues, List<Waveform> waveforms, Metadata metadata,
            List<KeyValuePair<string, string>> settings, Metadata debugMetadata, KeyValuePair<string, string> error,
            bool tagged, string comment)
        {
            Id = id;
            Number = number;
            Type = type;
            DateTime = dateTime;
            DetectorKey = detectorKey;
            DetectorName = detectorName;
            MeasurementContext = measurementContext;
            // The given lists are kept as they are, so the caller's later changes show here; null
            // becomes a new empty list.
            ScaledValues = scaledValues ?? new List<MeasurementValue>();
            UnscaledValues = unscaledValues ?? new List<MeasurementValue>();
            Waveforms = waveforms ?? new List<Waveform>();
            Metadata = metadata ?? new Metadata();
            Settings = settings ?? new List<KeyValuePair<string, string>>();
            DebugMetadata = debugMetadata ?? new Metadata();
            // A default pair has a null key and a null value, so ErrorName and DisplayError both
            // read null when the measurement has no error.
            Error = error;
            this.tagged = tagged;
            // Only the constructor turns null into an empty comment; the setter stores whatever it
            // is given.
            this.comment = comment ?? string.Empty;
        }

        /// <summary>
        /// Raised only by the three settable properties below; every other property is fixed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; }
        public int Number { get; }
        public MeasurementType Type { get; }
        public DateTime DateTime { get; }
        public string DetectorKey { get; }
        public string DetectorName { get; }
        public MeasurementContext MeasurementContext { get; }
        public List<MeasurementValue> ScaledValues { get; }
        public List<MeasurementValue> UnscaledValues { get; }
        public List<Waveform> Waveforms { get; }
        public Metadata Metadata { get; }
        public Metadata DebugMetadata { get; }
        public List<KeyValuePair<string, string>> Settings { get; }
        public KeyValuePair<string, string> Error { get; }
        public string ErrorName => Error.Key;
        public string DisplayError => Error.Value;

        /// <summary>
        /// Notifies on every set, even when the value does not change.
        /// </summary>
        public bool Tagged
        {
            get => tagged;
            set { tagged = value; OnPropertyChanged(nameof(Tagged)); }
        }

        public string Comment
        {
            get => comment;
            set { comment = value; OnPropertyChanged(nameof(Comment)); }
        }

        public bool IsFetchingWaveform
        {
            get => isFetchingWaveform;
            set { isFetchingWaveform = value; OnPropertyChanged(nameof(IsFetchingWaveform)); }
        }

        /// <summary>
        /// Protected, so a derived measurement can raise notifications of its own.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A measurement of an R1 instrument; it also records the sample count of its first waveform.
    /// </summary>
    public class R1Measurement : X2Measurement
    {
        public R1Measurement(string id, int number, MeasurementType type, DateTime dateTime, string detectorKey,
            string detectorName, MeasurementContext measurementContext, List<MeasurementValue> scaledValues,
            List<MeasurementValue> unscaledValues, List<Waveform> waveforms, Metadata metadata,
            List<KeyValuePair<string, string>> settings, Metadata debugMetadata, KeyValuePair<string, string> error,
            bool tagged, string comment, uint sampleCount)
            : base(id, number, type, dateTime, detectorKey, detectorName, measurementContext, scaledValues,
                unscaledValues, waveforms, metadata, settings, debugMetadata, error, tagged, comment)
        {
            SampleCount = sampleCount;
        }

        /// <summary>
        /// Stored as given and not computed from the waveforms, so it can differ from a Waveform's
        /// SampleCount.
        /// </summary>
        public uint SampleCount { get; }
    }
}
