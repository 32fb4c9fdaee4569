/*
 * Turns a data point into a WPF Point for bindings that target Point. It uses the point's X and
 * either its Y or the value selected by the binding parameter.
 */
namespace Dalravia.Charts.Primitives
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public sealed class UIPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var point = value as IDataPoint;
            if (point != null && targetType != null && targetType.Equals(typeof(Point)))
            {
                if (parameter == null)
                {
                    return new Point((double)point.X, (double)point.Y);
                }

                return new Point((double)point.X, (double)point[parameter]);
            }

            // Any other input, or a target type other than Point, is returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
