/*
 * Declares two invalidation methods, a settable Rendered flag and an InvalidationEnded event.
 */
using System;

namespace Dalravia.Charts.Primitives
{
    public interface IInvalidatable
    {
        void DoInvalidate();
        void Invalidate();
        bool Rendered { get; set; }
        event EventHandler InvalidationEnded;
    }
}
