using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalravia.Charts
{
    /// <summary>
    /// Provides validation functions to help with the checking of preconditions
    /// </summary>
    internal class ArgumentValidation
    {
        /// <summary>
        /// Marker recognised by code analysis by its name alone, telling it that a parameter tagged
        /// with it has been null-checked by the time the method returns normally.
        /// </summary>
        private sealed class ValidatedNotNullAttribute : Attribute
        {
        }
		
        /// <summary>
        /// Checks that an argument is not null
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        internal static void AssertNotNull([ValidatedNotNull]object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
		
		/// <summary>
		/// Checks that an argument is equal to a specified value
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <param name="expectedValue">The expected value.</param>
		/// <param name="argumentName">The name of the argument being checked.</param>
		/// <param name="expectedValueName">The name of the expected value.</param>
		internal static void AssertAreEqual(object argument, object expectedValue, string argumentName, string expectedValueName = "")
		{
			// Null equals only null. Otherwise the argument's own Equals decides, so a boxed int 1
			// compared with a boxed long 1 counts as not equal.
			if ((argument == null && expectedValue != null) || (argument != null && !argument.Equals(expectedValue)))
			{
				if (!string.IsNullOrEmpty(expectedValueName))
				{
					throw new ArgumentOutOfRangeException(string.Format("{0} is not equal to {1}.", argumentName, expectedValueName));
				}
				
				// With no expected value name, the value itself is formatted into the message, so
				// a null value shows as "<>".
				throw new ArgumentOutOfRangeException(string.Format("{0} is not equal to <{1}>.", argumentName, expectedValue));
			}
		}

		/// <summary>
		/// Checks that an argument is not equal to a specified value
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <param name="expectedValue">The expected value.</param>
		/// <param name="argumentName">The name of the argument being checked.</param>
		/// <param name="expectedValueName">The name of the expected value.</param>
		internal static void AssertAreNotEqual(object argument, object expectedValue, string argumentName, string expectedValueName = "")
		{
			// Mirror of the equality test: two nulls count as equal. A null argument with a
			// non-null value passes, because Equals is never called on null.
			if ((argument == null && expectedValue == null) || (argument != null && argument.Equals(expectedValue)))
			{
				if (!string.IsNullOrEmpty(expectedValueName))
				{
					throw new ArgumentOutOfRangeException(string.Format("{0} is equal to {1}.", argumentName, expectedValueName));
				}

				throw new ArgumentOutOfRangeException(string.Format("{0} is equal to <{1}>.", argumentName, expectedValue));
			}
		}

        /// <summary>
        /// Checks that an argument is less than a specified value
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="bound">The value that the argument is expected to be lower than.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        /// <param name="boundName">The name of the bound, or expected value.</param>
        internal static void AssertIsLessThan(IComparable argument, IComparable bound, string argumentName, string boundName = "")
        {
            // The argument's CompareTo decides. A null argument throws NullReferenceException here
            // instead of an argument exception. Mixed boxed types such as int and double usually
            // make CompareTo throw ArgumentException.
            if (argument.CompareTo(bound) >= 0)
            {
                if (!string.IsNullOrEmpty(boundName))
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} is not less than {1}.", argumentName, boundName));
                }
                throw new ArgumentOutOfRangeException(string.Format("{0} is not less than <{1}>.", argumentName, bound));
            }
        }

        /// <summary>
        /// Checks that an argument is less than or equal to a specified value
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="bound">The value that the argument is expected to be lower than, or equal.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        /// <param name="boundName">The name of the bound, or expected value.</param>
        internal static void AssertIsLessThanOrEqualTo(IComparable argument, IComparable bound, string argumentName, string boundName = "")
        {
            // Only a strictly positive comparison fails, so an argument equal to the bound passes.
            // For example, 5 against 5 gives 0 and passes.
            if (argument.CompareTo(bound) > 0)
            {
                if (!string.IsNullOrEmpty(boundName))
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} is not less than or equal to {1}.", argumentName, boundName));
                }
                throw new ArgumentOutOfRangeException(string.Format("{0} is not less than or equal to <{1}>.", argumentName, bound));
            }
        }

        /// <summary>
        /// Checks that an argument is greater than a specified value
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="bound">The value that the argument is expected to be higher than.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        /// <param name="boundName">The name of the bound, or expected value.</param>
        internal static void AssertIsGreaterThan(IComparable argument, IComparable bound, string argumentName, string boundName = "")
        {
            // Zero counts as failure here, so 5 against 5 is rejected, while 6 against 5 passes.
            if (argument.CompareTo(bound) <= 0)
            {
                if (!string.IsNullOrEmpty(boundName))
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} is not greater than {1}.", argumentName, boundName));
                }
                throw new ArgumentOutOfRangeException(string.Format("{0} is not greater than <{1}>.", argumentName, bound));
            }
        }

        /// <summary>
        /// Checks that an argument is greater than or equal to a specified value
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="bound">The value that the argument is expected to be higher than, or equal.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        /// <param name="boundName">The name of the bound, or expected value.</param>
        internal static void AssertIsGreaterThanOrEqualTo(IComparable argument, IComparable bound, string argumentName, string boundName = "")
        {
            // Only a negative comparison fails, so an argument equal to the bound passes.
            if (argument.CompareTo(bound) < 0)
            {
                if (!string.IsNullOrEmpty(boundName))
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} is not greater than or equal to {1}.", argumentName, boundName));
                }
                throw new ArgumentOutOfRangeException(string.Format("{0} is not greater than or equal to <{1}>.", argumentName, bound));
            }
        }

        /// <summary>
        /// Checks that an argument is of a specified type
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="type">The type the argument is expected to be.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        /// <param name="checkInheritance">True if the argument is allowed to be of the same type 
        /// as, or inherited from, the type specified, otherwise false if only the type is allowed.</param>
        internal static void AssertIsOfType(object argument, Type type, string argumentName, bool checkInheritance = false)
        {
			// A Type object passed as the argument and equal to the expected type is accepted as
			// is. A Type that differs from it falls through to the checks below, where it is
			// tested as a Type instance.
			var providedTypeArgument = argument as Type;
			if (providedTypeArgument != null && providedTypeArgument == type)
			{
				return;
			}

        	if (checkInheritance)
            {
                // IsInstanceOfType returns false for null, so a null argument is reported as the
                // wrong type instead of failing with a null reference.
                if (!type.IsInstanceOfType(argument))
                {
                    throw new ArgumentException(string.Format("{0} is not of type <{1}>.", argumentName, type));
                }
            }
            else
            {
                // Exact match only. A subclass instance fails here, and a null argument throws
                // NullReferenceException from GetType.
                if (argument.GetType() != type)
                {
                    throw new ArgumentException(string.Format("{0} is not of type <{1}>.", argumentName, type));
                }
            }
        }
    }
}
