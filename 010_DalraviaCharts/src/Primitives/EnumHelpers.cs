using System;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Provides helper functions for converting between enums and integers / strings - useful for parser code. 
    /// </summary>
    public static class EnumHelpers
    {
        /// <summary>
        /// Converts the value supplied into the required enumerated type - if the supplied value is an integer then
        /// it uses the integer based conversion, otherwise it uses a string based conversion.
        /// </summary>
        /// <typeparam name="TEnumType">The type to convert to.</typeparam>
        /// <param name="value">The value supplied.</param>
        /// <exception cref="InvalidCastException">Thrown if the supplied value is not either an integer or a string.</exception>
        public static TEnumType CoerceEnum<TEnumType>(object value)
        {
            // A null value throws here from GetType. A char is kept off the numeric path and falls
            // through to the final cast.
            if (InternalExtensions.IsInteger(value.GetType()) && !(value is char))
                return (TEnumType)Enum.ToObject(typeof(TEnumType), value);
            if (value is string)
                return (TEnumType)Enum.Parse(typeof(TEnumType), (string)value, false);
            return (TEnumType)value;
        }
    }
}
