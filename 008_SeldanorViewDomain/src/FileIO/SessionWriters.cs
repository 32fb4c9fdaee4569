/*
 * Serialises a session into an XmlDocument and saves it to the file. The document has a
 * SessionFile root carrying the version, then a Session with its measurements, panel layouts and
 * base64 detector icons. Each measurement lists one Item per key, holding whichever scaled value,
 * unscaled value and waveform exist for that key, followed by settings, optional context and
 * nested metadata. The version only adds fields: metadata keys from version 1 and the waveform
 * timeOrigin from version 2. XmlConvert and the invariant culture keep numbers and dates the same
 * in every locale.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Seldanor.View.Domain.Extensions;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.Domain.FileIO
{
    /// <summary>
    /// Writes a session file of version 0, 1 or 2, in the form SessionReaders reads.
    /// </summary>
    internal static class SessionWriters
    {
        internal static void WriteSession(string filename, Session.Session session, int version)
        {
            var document = new XmlDocument();
            var root = document.AppendElement("SessionFile");
            root.SetAttribute("version", XmlConvert.ToString(version));
            var sessionNode = root.AppendElement("Session");

            var measurementsNode = sessionNode.AppendElement("Measurements");
            foreach (var measurement in session.Measurements)
            {
                WriteMeasurement(measurementsNode.AppendElement("Measurement"), measurement, version);
            }

            var panelLayoutsNode = sessionNode.AppendElement("PanelLayouts");
            foreach (var panelLayout in session.PanelLayouts)
            {
                var panelNode = panelLayoutsNode.AppendElement("PanelLayout");
                panelNode.SetAttribute("columnsPerRow", XmlConvert.ToString(panelLayout.ColumnsPerRow));
                panelNode.SetAttribute("probeKey", panelLayout.DetectorKey);
                panelNode.SetAttribute("fontScale", XmlConvert.ToString(panelLayout.FontScale));
                // Null strings are written as empty ones, so the attribute is always present.
                panelNode.SetAttribute("name", panelLayout.Name ?? string.Empty);
                foreach (var key in panelLayout.Keys)
                {
                    // One Row element per key, in the layout's order.
                    panelNode.AppendElement("Row", key);
                }
            }

            var iconsNode = sessionNode.AppendElement("DetectorIcons");
            foreach (var detector in session.DetectorIcons.Values)
            {
                // A null icon makes Convert.ToBase64String throw, and then nothing is saved.
                iconsNode.AppendElement("DetectorIcon", Convert.ToBase64String(detector.Icon)).SetAttribute("probeKey", detector.Key);
            }

            document.Save(filename);
        }

        private static void WriteMeasurement(XmlElement node, IMeasurement measurement, int version)
        {
            node.SetAttribute("id", measurement.Id);
            // The date and time are written with the local time offset.
            node.SetAttribute("dateTime", XmlConvert.ToString(measurement.DateTime, XmlDateTimeSerializationMode.Local));
            // Any type other than Completed or Progressed is written as "Template".
            node.SetAttribute("type", measurement.Type == MeasurementType.Completed ? "Completed"
                : measurement.Type == MeasurementType.Progressed ? "Progressed" : "Template");
            node.SetAttribute("probeKey", measurement.DetectorKey);
            node.SetAttribute("probeName", measurement.DetectorName ?? string.Empty);
            node.SetAttribute("tagged", XmlConvert.ToString(measurement.Tagged));
            node.AppendElement("Comment", measurement.Comment ?? string.Empty);
            WriteError(node, measurement.ErrorName, measurement.DisplayError);

            var itemsNode = node.AppendElement("Items");
            // The keys come in order: scaled first, then unscaled, then waveform keys, each once.
            var keys = measurement.ScaledValues.Select(it => it.Key)
                .Concat(measurement.UnscaledValues.Select(it => it.Key))
                .Concat(measurement.Waveforms.Select(it => it.Key)).Distinct();
            foreach (var key in keys)
            {
                var scaled = measurement.ScaledValues.FirstOrDefault(it => it.Key == key);
                var unscaled = measurement.UnscaledValues.FirstOrDefault(it => it.Key == key);
                var waveform = measurement.Waveforms.FirstOrDefault(it => it.Key == key);
                // The scaled value wins over the unscaled one for the name, the error and the
                // metadata.
                var value = scaled ?? unscaled;
                var itemNode = itemsNode.AppendElement("Item");
                itemNode.SetAttribute("key", key);
                itemNode.SetAttribute("name", value?.Label ?? waveform?.Label ?? string.Empty);
                WriteValue(itemNode, "ScaledValue", scaled);
                WriteValue(itemNode, "UnscaledValue", unscaled);
                if (waveform != null)
                {
                    WriteWaveform(itemNode.AppendElement("Waveform"), waveform, version);
                }
                if (value != null)
                {
                    WriteError(itemNode, value.Error.Key, value.Error.Value);
                    // An item's metadata element is written only if it has a name or children. The
                    // measurement's Metadata and DebugMetadata elements are always written.
                    if (!string.IsNullOrEmpty(value.Metadata.Name) || value.Metadata.Data.Any())
                    {
                        WriteMetadata(itemNode.AppendElement("Metadata"), value.Metadata, version);
                    }
                }
            }

            var settingsNode = node.AppendElement("Settings");
            foreach (var setting in measurement.Settings)
            {
                settingsNode.AppendElement("Setting", setting.Value).SetAttribute("name", setting.Key);
            }

            // A measurement without context gets no BaseUnitContext element.
            if (measurement.MeasurementContext != null)
            {
                var contextNode = node.AppendElement("BaseUnitContext");
                contextNode.AppendElement("SessionIndex", measurement.MeasurementContext.SessionIndex ?? string.Empty);
                contextNode.AppendElement("SessionId", measurement.MeasurementContext.SessionId ?? string.Empty);
                contextNode.AppendElement("SessionStartDate", XmlConvert.ToString(measurement.MeasurementContext.SessionStartDate,
                    XmlDateTimeSerializationMode.Local));
            }

            WriteMetadata(node.AppendElement("Metadata"), measurement.Metadata, version);
            WriteMetadata(node.AppendElement("DebugMetadata"), measurement.DebugMetadata, version);
        }

        private static void WriteValue(XmlElement itemNode, string name, MeasurementValue value)
        {
            // A missing value writes no element. A value without a number keeps only its unit.
            if (value == null)
            {
                return;
            }
            var valueNode = itemNode.AppendElement(name);
            valueNode.SetAttribute("unit", value.Unit ?? string.Empty);
            if (value.Value != null)
            {
                // Missing digits are written as 0.
                valueNode.AppendElement("Value", value.Value.Value.ToString(CultureInfo.InvariantCulture))
                    .SetAttribute("digits", XmlConvert.ToString(value.Digits ?? 0));
            }
        }

        private static void WriteWaveform(XmlElement node, Waveform waveform, int version)
        {
            node.SetAttribute("sampleRate", XmlConvert.ToString(waveform.SampleRate));
            // timeOrigin exists only from version 2 on.
            if (version >= 2)
            {
                node.SetAttribute("timeOrigin", XmlConvert.ToString(waveform.TimeOrigin));
            }
            node.SetAttribute("unit", waveform.Unit ?? string.Empty);
            if (waveform.TimeInfo != null)
            {
                var timeInfoNode = node.AppendElement("TimeInfo");
                timeInfoNode.SetAttribute("startOffset", XmlConvert.ToString(waveform.TimeInfo.StartOffset));
                timeInfoNode.SetAttribute("stopOffset", XmlConvert.ToString(waveform.TimeInfo.StopOffset));
                timeInfoNode.SetAttribute("resolution", XmlConvert.ToString(waveform.TimeInfo.Resolution));
                timeInfoNode.SetAttribute("digits", XmlConvert.ToString(waveform.TimeInfo.Digits));
            }
            // Only the Y samples are stored. Each sample contributes BitConverter's bytes for its
            // type, in the machine's byte order.
            var samples = waveform.YSamples.SelectMany(BitConverter.GetBytes).ToArray();
            node.AppendElement("Samples", Convert.ToBase64String(samples));
        }

        private static void WriteError(XmlElement node, string key, string text)
        {
            // The Error element is written when either the key or the text is present.
            if (!string.IsNullOrEmpty(key) || !string.IsNullOrEmpty(text))
            {
                node.AppendElement("Error", text ?? string.Empty).SetAttribute("name", key ?? string.Empty);
            }
        }

        private static void WriteMetadata(XmlElement node, Metadata metadata, int version)
        {
            node.SetAttribute("name", metadata.Name ?? string.Empty);
            node.SetAttribute("text", metadata.Text ?? string.Empty);
            if (version > 0)
            {
                // The key attribute is written only for version 1 and later, and the children are
                // written recursively with the same rule.
                node.SetAttribute("key", metadata.Key ?? string.Empty);
            }
            foreach (var child in metadata.Data)
            {
                WriteMetadata(node.AppendElement("Metadata"), child, version);
            }
        }
    }
}
