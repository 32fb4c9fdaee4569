using System;

namespace Dalravia.Charts.Primitives
{
    internal static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object unless it is null.
        /// </summary>
        internal static void IfNotNull<T>(this T target, Action<T> action) where T : class
        {
            if (target != null)
            {
                action(target);
            }
        }
    }
}
