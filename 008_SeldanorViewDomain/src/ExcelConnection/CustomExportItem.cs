using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldanor.View.Domain.ExcelConnection
{
    /// <summary>
    /// A column the Custom format can export: a fixed one (number, sensor, date, ...) or a value.
    /// </summary>
    public class CustomExportItem : ICloneable
    {
        public CustomExportItem(string key, string label, bool isStatic)
        {
            Key = key;
            Label = label;
            IsStatic = isStatic;
        }

        public string Key { get; }
        public string Label { get; }
        public bool IsStatic { get; }

        /// <summary>Fixed columns come first, in their own order; values follow by label.</summary>
        public int SortCompareTo(CustomExportItem other)
        {
            if (IsStatic != other.IsStatic)
            {
                return IsStatic ? -1 : 1;
            }
            if (IsStatic)
            {
                return Array.IndexOf(CustomExportItemHelpers.StaticKeys, Key)
                    .CompareTo(Array.IndexOf(CustomExportItemHelpers.StaticKeys, other.Key));
            }
            return string.Compare(Label, other.Label, StringComparison.CurrentCulture);
        }

        public object Clone()
        {
            return new CustomExportItem(Key, Label, IsStatic);
        }
    }

    public static class CustomExportItemHelpers
    {
        /// <summary>The keys of the fixed columns, which are also their labels.</summary>
        public static readonly string[] StaticKeys = { "No", "Sensor", "Date", "Time", "S/N", "Comment" };

        public static bool IsStatic(CustomExportItem item)
        {
            return item.IsStatic;
        }

        /// <summary>
        /// The columns the Custom format offers: the fixed ones, then the values: the instrument's
        /// parameters and any other value of the session's measurements.
        /// </summary>
        public static IEnumerable<CustomExportItem> CreateCustomExportDynamicItems(Dictionary<string, string> parameterKeyNames,
            Session.Session session)
        {
            var items = new Dictionary<string, string>();
            foreach (var pair in parameterKeyNames ?? new Dictionary<string, string>())
            {
                items[pair.Key] = pair.Value;
            }
            foreach (var value in session?.Measurements.SelectMany(it => it.UnscaledValues) ?? Enumerable.Empty<Session.MeasurementValue>())
            {
                if (!items.ContainsKey(value.Key))
                {
                    items[value.Key] = value.Label;
                }
            }
            return StaticKeys.Select(key => new CustomExportItem(key, key, true))
                .Concat(items.Select(it => new CustomExportItem(it.Key, it.Value, false)));
        }
    }
}
