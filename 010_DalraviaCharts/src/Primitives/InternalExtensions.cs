using System;
using System.Collections.Generic;

namespace Dalravia.Charts.Primitives
{
    internal static class InternalExtensions
    {
        private static readonly HashSet<Type> IntegerTypes = new HashSet<Type>
        {
            typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(char)
        };

        /// <summary>
        /// True for the integral types (char included).
        /// </summary>
        internal static bool IsInteger(this Type type)
        {
            return IntegerTypes.Contains(type);
        }

        /// <summary>
        /// True for the integral types and float, double and decimal.
        /// </summary>
        internal static bool IsNumeric(this Type type)
        {
            return IsInteger(type) || type == typeof(float) || type == typeof(double) || type == typeof(decimal);
        }

        /// <summary>
        /// Reverses the order of the list's items in place.
        /// </summary>
        internal static void ReverseMembers<T>(this IList<T> list)
        {
            for (int i = 0, j = list.Count - 1; i < j; i++, j--)
            {
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }

    internal static class PrintToOutput
    {
        /// <summary>
        /// Tells a developer (debug output) that a template lacks a named part.
        /// </summary>
        internal static void ShowDebugNotice(string partName, string typeName)
        {
            System.Diagnostics.Debug.WriteLine(string.Format("Dalravia.Charts: template part '{0}' of type {1} was not found.", partName, typeName));
        }
    }
}
