/*
 * One-way converter that shows an integer with group separators, e.g. 12345 as "12,345", or "UNK"
 * for text that is not a whole number.
 */
using System;
using System.Windows.Data;

namespace RepWPF
{
    public class TooltipValueConverter : IValueConverter
    {
        public object Convert(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string formattedOut = "UNK";
            int outValue;
            if (int.TryParse(value.ToString(), out outValue))
            {
                // The "#,###" pattern prints zero as an empty string.
                formattedOut = string.Format("{0:#,###}", outValue);
            }

            return formattedOut;
        }

        public object ConvertBack(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
