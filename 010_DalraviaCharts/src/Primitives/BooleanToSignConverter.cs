using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Converts a boolean value to either negative (true) or positive (false) sign
    /// </summary>
    public sealed class BooleanToSignConverter : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of <see cref="BooleanToSignConverter"/>
        /// </summary>
        public BooleanToSignConverter()
        {
        }

        /// <summary>
        /// Converts a boolean to a signed number
        /// </summary>
        /// <param name="value">boolean to convert</param>
        /// <param name="targetType">Type of target to convert value to</param>
        /// <param name="parameter">Number to apply the sign to</param>
        /// <param name="culture">Culture used in converting</param>
        /// <returns>The parameter, negated if the boolean is true</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both checks run before any cast, so a null input fails here rather than as a
            // NullReferenceException further down.
            ArgumentValidation.AssertNotNull(value, "value");
            ArgumentValidation.AssertNotNull(parameter, "parameter");

            // A non-boolean value throws InvalidCastException.
            bool bValue = (bool)value;

            // The parameter goes through its string form with the current thread culture, not the
            // culture argument, so "1.5" can fail to parse where the decimal separator is a comma.
            decimal param = decimal.Parse( parameter.ToString() );

            // The result is a boxed decimal whatever targetType asks for, for example true with
            // "2.5" gives -2.5 and false gives 2.5.
            return bValue ? param * new decimal( -1 ) : param;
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
