using System;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Represents a collection which by default raises an invalidate (see Invalidate())
    /// when its collection is changed, reports that it is the InvalidatableOject for any sender with an
    /// InvalidatableCollectionMemberEventArgs argument, and provides handler methods for 
    /// standard events - however, users should not rely on the exact behaviour as it is
    /// subject to change
    /// </summary>
    /// <typeparam name="T">The type of the invalidatable collection.</typeparam>
    public abstract class InvalidatableCollectionBase<T> : UniqueAndNotNullShadowedObservableCollection<T>, IInvalidatable
    {
         /// <summary>
        /// Performs the actual invalidate request. Invalidatable collections should override this
        /// method if they are intended to self-expand when changes are made outside the collection 
        /// (as triggered by the NotifyCollectionChanged event), and should be called by any overriden
        /// functions that take increased responsibility for their own expansion. 
        /// </summary>
        public virtual void DoInvalidate()
        {
            // Raised only when the handler actually runs this, not when Invalidate is called.
            // Overrides must call base so listeners still see the end.
            if (InvalidationEnded != null)
                InvalidationEnded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Performs a standard invalidation operation - this raises a LayoutUpdated event with
        /// the Invalidation Handler. Calling this method will set off a chain of events that
        /// will lead to the DoInvalidate() method being called by the InvalidationHandler.
        /// </summary>
        public virtual void Invalidate()
        {
            // The queue ignores repeat requests by reference, so several calls before the next
            // frame give one DoInvalidate. Under ForceImmediateInvalidate it runs synchronously
            // instead.
            InvalidationHandler.RequestInvalidation(this);
        }

        /// <summary>
        /// Indicates whether this object has been rendered
        /// or not. Although this is a field borrowed from FrameworkElement,
        /// and is usually used for such, in this case it is used to
        /// indicate to the InvalidationHandler whether it should force
        /// an update before invalidating this object.
        /// </summary>
        public bool Rendered { get; set; }

        /// <summary>
        /// Raised when the invalidation ends - i.e. when DoInvalidate() is called
        /// </summary>
        public event EventHandler InvalidationEnded;
    }
}
