/*
 * One-way binding converter that turns a value's text into a "dd MMM yyyy" date, or "UNK" when it
 * does not parse.
 */
using System;
using System.Windows.Data;

namespace RepWPF
{
    public class TooltipDateConverter : IValueConverter 
    {
        public object Convert(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string formattedDate = "UNK";
            DateTime outDate;
            // Parsing and formatting use the thread's current culture, not the culture argument.
            if (DateTime.TryParse(value.ToString(), out outDate))
            {
                formattedDate = outDate.ToString("dd MMM yyyy");
            }

            return formattedDate;
        }

        public object ConvertBack(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
