using System.Collections;

namespace Dalravia.Charts.Primitives
{
    ///<summary>
    /// Provides an empty enumerator for use by - for example - uninitialised collections
    /// that are non-null but have no entries. 
    /// </summary>
    public class EmptyEnumerator : IEnumerator
    {
        /// <summary>
        /// Standard IEnumerator.Current implementation, which always
        /// throws an exception
        /// </summary>
        public object Current
        {
            // Current throws even before any MoveNext call, since there is never an element to
            // return.
            get { throw new System.InvalidOperationException("This enumerator has no elements"); }
        }

        /// <summary>
        /// Standard IEnumerator.MoveNext implementation, which always
        /// returns false
        /// </summary>
        public bool MoveNext()
        {
            // Always false, so a foreach over this enumerator runs zero times and Reset has no
            // position to restore.
            return false;
        }

        /// <summary>
        /// Standard IEnumerator.Reset implementation, which always does nothing
        /// </summary>
        public void Reset()
        {
        }
    }
}
