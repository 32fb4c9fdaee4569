/*
 * Converts SDK measurement and panel layout objects into the domain's IMeasurement and
 * PanelLayout. ParseMeasurementFromBaseUnit walks each item once, splitting it into scaled values,
 * unscaled values and waveforms. It then derives the measurement type and the error pair from the
 * measurement's state and fields. ParseWaveform rebuilds a time axis from the sample rate and
 * copies the samples, and ParseMetadata copies metadata trees recursively.
 */
using System.Collections.Generic;
using System.Linq;
using Seldanor.View.Domain.Session;
using X2Sdk.Models;

namespace Seldanor.View.Domain.InstrumentCommunication.SdkAdapter
{
    /// <summary>
    /// Turns the SDK's measurements and panel layouts into the domain's.
    /// </summary>
    public static class MeasurementParserSdk
    {
        public static IMeasurement ParseMeasurementFromBaseUnit(Measurement measurement)
        {
            var scaled = new List<MeasurementValue>();
            var unscaled = new List<MeasurementValue>();
            var waveforms = new List<Waveform>();
            foreach (var item in measurement.Items)
            {
                // The same error pair and metadata object are given to both the scaled and the
                // unscaled value of an item.
                var error = new KeyValuePair<string, string>(item.ErrorKey, item.ErrorValue);
                var metadata = ParseMetadata(item.Metadata);
                // An item can yield a scaled value, an unscaled value and a waveform, any
                // combination of them or none.
                if (item.ScaledValue != null)
                {
                    scaled.Add(new MeasurementValue(item.Name, item.Key, item.ScaledValue.Unit, item.ScaledValue.Value,
                        item.ScaledValue.Digits, error, metadata, false));
                }
                if (item.UnscaledValue != null)
                {
                    unscaled.Add(new MeasurementValue(item.Name, item.Key, item.UnscaledValue.Unit, item.UnscaledValue.Value,
                        item.UnscaledValue.Digits, error, metadata, false));
                }
                if (item.Waveform?.Samples != null)
                {
                    waveforms.Add(ParseWaveform(item));
                }
            }

            // Completed and Progressed map directly; any other state becomes Template when there
            // are items and Empty when there are none.
            var type = measurement.State == MeasurementState.Completed ? MeasurementType.Completed
                : measurement.State == MeasurementState.Progressed ? MeasurementType.Progressed
                : measurement.Items.Any() ? MeasurementType.Template : MeasurementType.Empty;
            // The session index goes into the context as text and into the measurement as a
            // number.
            var context = new MeasurementContext(measurement.SessionId, measurement.SessionIndex.ToString(),
                measurement.SessionStartDate);
            // The pair is kept when either part is non-empty; otherwise the default pair with two
            // nulls is passed.
            var hasError = !string.IsNullOrEmpty(measurement.ErrorKey) || !string.IsNullOrEmpty(measurement.ErrorValue);
            return new X2Measurement(measurement.Id, measurement.SessionIndex, type, measurement.DateTime,
                measurement.SensorKey, measurement.SensorName, context, scaled, unscaled, waveforms,
                ParseMetadata(measurement.Metadata), measurement.Settings?.ToList(), ParseMetadata(measurement.DebugMetadata),
                hasError ? new KeyValuePair<string, string>(measurement.ErrorKey, measurement.ErrorValue) : default(KeyValuePair<string, string>),
                measurement.Tagged, measurement.Comment);
        }

        public static PanelLayout ParsePanelLayoutFromBaseUnit(SensorPanelLayout layout)
        {
            // A missing layout gives null rather than an empty layout.
            if (layout == null)
            {
                return null;
            }
            var panelLayout = new PanelLayout
            {
                ColumnsPerRow = layout.ColumnsPerRow,
                DetectorKey = layout.SensorKey,
                FontScale = layout.FontScale,
                Name = layout.Name
            };
            panelLayout.Keys.AddRange(layout.Keys);
            return panelLayout;
        }

        /// <summary>
        /// Samples are spread over time at the sample rate (samples per second), as SessionReaders
        /// does for a file: in milliseconds from the start offset, in seconds for an R1 rate.
        /// </summary>
        private static Waveform ParseWaveform(MeasurementItem item)
        {
            var waveform = item.Waveform;
            var count = waveform.Samples.Length;
            var xSamples = new float[count];
            var isR1Rate = R1MeasurementParser.IsR1Rate(item.Key);
            // Outside R1, take a rate of 100 and a start offset of 0.5: the offset becomes 500 ms
            // and the step 10, so x runs -500, -490, -480 and on. At a rate of 1 or less the
            // offset is not converted, though the step still is. For an R1 rate of 2, x runs 1,
            // 1.5, 2.
            var startOffset = isR1Rate ? -1f
                : (waveform.TimeInfo?.StartOffset ?? 0f) * (waveform.SampleRate > 1 ? 1000f : 1f);
            var factor = (isR1Rate ? 1f : 1000f) / waveform.SampleRate;
            for (var i = 0; i < count; i++)
            {
                xSamples[i] = factor * i - startOffset;
            }
            var timeInfo = waveform.TimeInfo == null ? null
                : new WaveformTimeInfo(waveform.TimeInfo.StartOffset, waveform.TimeInfo.StopOffset,
                    waveform.TimeInfo.Resolution, waveform.TimeInfo.Digits);
            // Samples are cloned, so later changes to the SDK's array do not reach the domain
            // waveform. Digits fall back to 0 when there is no scaled value.
            return new Waveform(waveform.Unit, item.Key, item.Name, waveform.SampleRate, xSamples,
                (float[])waveform.Samples.Clone(), item.ScaledValue?.Digits ?? 0, waveform.TimeOrigin, timeInfo);
        }

        private static Metadata ParseMetadata(MetadataNode node)
        {
            var metadata = new Metadata();
            // Null gives an empty node, never null, so callers need no check.
            if (node == null)
            {
                return metadata;
            }
            metadata.Name = node.Name ?? string.Empty;
            metadata.Text = node.Text ?? string.Empty;
            metadata.Key = node.Key ?? string.Empty;
            // Children are converted recursively and keep their order.
            metadata.Data.AddRange(node.Data.Select(ParseMetadata));
            return metadata;
        }
    }
}
