/*
 * Maps a HorizontalAlignment to the matching TextAlignment for a binding, and maps it back again.
 * Convert only translates when the binding asks for TextAlignment. Any value with no counterpart
 * is passed through unchanged.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Converts between HorizontalAlignment and TextAlignment values 
    /// </summary>
    public sealed class AlignmentConverter : IValueConverter
    {
        /// <summary>
        /// Convert from one type of value to another type
        /// </summary>
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            ArgumentValidation.AssertNotNull(value, "value");
            ArgumentValidation.AssertNotNull(targetType, "targetType");

            // The cast needs a boxed HorizontalAlignment. Any other value type throws
            // InvalidCastException before the target type is checked.
            HorizontalAlignment horizontalAlignment = (HorizontalAlignment)value;
            if (targetType.Equals(typeof(TextAlignment)))
            {
                if (horizontalAlignment == HorizontalAlignment.Left) { return TextAlignment.Left; }
                if (horizontalAlignment == HorizontalAlignment.Right) { return TextAlignment.Right; }
                // Stretch has no TextAlignment counterpart, so it becomes Center. A round trip
                // therefore turns Stretch into Center.
                if (horizontalAlignment == HorizontalAlignment.Center || horizontalAlignment == HorizontalAlignment.Stretch) { return TextAlignment.Center; }
            }

            // For any target type other than TextAlignment the input is returned as it came in.
            return value;
        }

        /// <summary>
        /// Convert back from the target type to the original type
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            TextAlignment textAlignment = (TextAlignment)value;
            if (textAlignment == TextAlignment.Left) { return HorizontalAlignment.Left; }
            if (textAlignment == TextAlignment.Right) { return HorizontalAlignment.Right; }
            if (textAlignment == TextAlignment.Center) { return HorizontalAlignment.Center; }

            // Justify has no HorizontalAlignment counterpart, so the TextAlignment value itself is
            // returned.
            return value;
        }
    }
}
