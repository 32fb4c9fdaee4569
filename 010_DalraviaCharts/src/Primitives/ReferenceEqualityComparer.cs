/*
 * Compares objects by identity alone, so items that override Equals or GetHashCode still count as
 * distinct unless they are the same instance.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Dalravia.Charts.Primitives
{
    class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        #region IEqualityComparer<T> Members

        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T x)
        {
            return RuntimeHelpers.GetHashCode(x);
        }
        #endregion
    }
}
