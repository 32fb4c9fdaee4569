/*
 * Builds the export cells as a list of rows, each a list of values. XiView gives a long layout
 * with one row per measured value. X2 gives fixed static columns around one column per value key,
 * each followed by a unit column. Custom gives the chosen keys in their order, where any key that
 * is not a static key is treated as a value. Missing values become null cells, so each row stays
 * aligned with the header.
 */
using System.Collections.Generic;
using System.Linq;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.Domain.ExcelConnection
{
    /// <summary>
    /// The cells of the export formats: a header row and one row for each measurement (XiView: for
    /// each of its values).
    /// </summary>
    public static class X2FormatRowLogic
    {
        /// <summary>The serial numbers in the measurement's metadata, with the name of what they belong to.</summary>
        public static string GetFormattedSerialNo(IMeasurement measurement)
        {
            // Only the groups directly under the metadata are searched. Example: group "Probe"
            // with SerialNumber "123" and group "Meter" with "9" give "Probe: 123, Meter: 9".
            return string.Join(", ", measurement.Metadata.Data
                .SelectMany(group => group.Data.Where(it => it.Key == "SerialNumber").Select(it => group.Name + ": " + it.Text)));
        }

        /// <summary>The value keys of the measurements' panel layouts, else of their values.</summary>
        public static List<string> GetValueKeys(IEnumerable<IMeasurement> measurements, Session.Session session)
        {
            // The keys come in order: first the layout keys of each distinct detector (using the
            // first layout found), then the keys of the values themselves, with duplicates dropped
            // keeping their first position. A null session gives only the value keys.
            var list = measurements.ToList();
            var keys = list.Select(it => it.DetectorKey).Distinct()
                .Select(key => session?.PanelLayouts.FirstOrDefault(it => it.DetectorKey == key))
                .Where(it => it != null).SelectMany(it => it.ExpandedKeys).Where(it => !string.IsNullOrEmpty(it));
            return keys.Concat(list.SelectMany(it => it.UnscaledValues).Select(it => it.Key)).Distinct().ToList();
        }

        public static List<List<object>> GetRows(ExcelExportFormat format, UnitsExcelExport units, IEnumerable<string> customKeys,
            IEnumerable<IMeasurement> measurements, Session.Session session, bool withHeader)
        {
            var list = measurements.ToList();
            var rows = new List<List<object>>();
            // XiView ignores the units setting and the custom keys.
            if (format == ExcelExportFormat.XiView)
            {
                if (withHeader)
                {
                    rows.Add(new List<object> { "Date", "Time", "Sensor", "Quantity", "Value", "Unit" });
                }
                rows.AddRange(list.SelectMany(m => m.UnscaledValues.Select(v => new List<object>
                    { m.DateTime.ToShortDateString(), m.DateTime.ToLongTimeString(), m.DetectorName, v.Label, v.Value, v.Unit })));
                return rows;
            }

            var columns = new List<KeyValuePair<string, bool>>(); // key, whether a unit column follows
            if (format == ExcelExportFormat.X2)
            {
                // The first four static keys come before the value columns and the rest after
                // them. X2 always uses Defaults, so each value column is followed by a unit
                // column.
                columns.AddRange(CustomExportItemHelpers.StaticKeys.Take(4).Select(it => new KeyValuePair<string, bool>(it, false)));
                columns.AddRange(GetValueKeys(list, session).Select(it => new KeyValuePair<string, bool>(it, true)));
                columns.AddRange(CustomExportItemHelpers.StaticKeys.Skip(4).Select(it => new KeyValuePair<string, bool>(it, false)));
                units = UnitsExcelExport.Defaults;
            }
            else
            {
                // A null customKeys gives no columns, and then each measurement yields an empty
                // row.
                columns.AddRange((customKeys ?? Enumerable.Empty<string>()).Select(it =>
                    new KeyValuePair<string, bool>(it, !CustomExportItemHelpers.StaticKeys.Contains(it))));
            }

            if (withHeader)
            {
                var header = new List<object>();
                foreach (var column in columns)
                {
                    // The label and unit come from the first measurement that has the key, or the
                    // key itself if none has it. Example: key "T" with label "Temp" and unit "°C"
                    // gives "Temp [°C]" with InHeader, and "Temp" plus "Unit" with Defaults.
                    var value = column.Value ? list.SelectMany(it => it.UnscaledValues).FirstOrDefault(it => it.Key == column.Key) : null;
                    var label = column.Value ? value?.Label ?? column.Key : column.Key;
                    header.Add(column.Value && units == UnitsExcelExport.InHeader ? $"{label} [{value?.Unit}]" : label);
                    if (column.Value && units == UnitsExcelExport.Defaults)
                    {
                        header.Add("Unit");
                    }
                }
                rows.Add(header);
            }

            foreach (var measurement in list)
            {
                var row = new List<object>();
                foreach (var column in columns)
                {
                    if (!column.Value)
                    {
                        row.Add(GetStaticCell(column.Key, measurement));
                        continue;
                    }
                    // A measurement without this key gets a null value, and a null unit with
                    // Defaults, so the columns stay aligned.
                    var value = measurement.UnscaledValues.FirstOrDefault(it => it.Key == column.Key);
                    row.Add(value?.Value);
                    if (units == UnitsExcelExport.Defaults)
                    {
                        row.Add(value?.Unit);
                    }
                }
                rows.Add(row);
            }
            return rows;
        }

        private static object GetStaticCell(string key, IMeasurement measurement)
        {
            switch (key)
            {
                case "No":
                    return measurement.Number;
                case "Sensor":
                    return measurement.DetectorName;
                case "Date":
                    return measurement.DateTime.ToShortDateString();
                case "Time":
                    return measurement.DateTime.ToLongTimeString();
                case "S/N":
                    return GetFormattedSerialNo(measurement);
                case "Comment":
                    return measurement.Comment;
                default:
                    // An unknown static key yields an empty cell.
                    return null;
            }
        }
    }
}
