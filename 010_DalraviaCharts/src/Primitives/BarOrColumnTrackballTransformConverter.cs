using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Converts a data point to a rotation angle: 180 when the chosen value is a negative double, otherwise 0
    /// </summary>
    public sealed class BarOrColumnTrackballTransformConverter : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of <see cref="BarOrColumnTrackballTransformConverter"/>
        /// </summary>
        public BarOrColumnTrackballTransformConverter()
        {
        }

        /// <summary>
        /// Converts a data point to a rotation angle
        /// </summary>
        /// <param name="value">Data point to convert</param>
        /// <param name="targetType">Type of target to convert value to</param>
        /// <param name="parameter">Name of the data point value to inspect</param>
        /// <param name="culture">Culture used in converting</param>
        /// <returns>180 if the inspected value is negative, otherwise 0</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an IDataPoint, including null, leaves the marker unrotated
            // rather than failing the binding.
            IDataPoint dataPoint = value as IDataPoint;

            if (dataPoint == null || parameter == null)
            {
                return 0;
            }

            IComparable dataValue;

            // The cast throws InvalidCastException if the parameter is not a string, and the match
            // is case-sensitive: "x" or "y" falls through to 0.
            if ("X" == (string)parameter)
            {
                dataValue = dataPoint.X;
            }
            else if ("Y" == (string)parameter)
            {
                dataValue = dataPoint.Y;
            }
            else
            {
                return 0;
            }

            // Only a boxed double counts; a negative int, decimal or DateTime value still yields
            // 0, so the marker flips only for double-valued points.
            if (dataValue is double && (double)dataValue < 0)
            {
                // The angle is returned as a boxed int, for example 180 for a Y of -2.5 and 0 for
                // a Y of 0.0.
                return 180;
            }

            return 0;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
