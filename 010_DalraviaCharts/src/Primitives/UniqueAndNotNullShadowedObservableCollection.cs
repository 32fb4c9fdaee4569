/*
 * Observable collection that silently ignores null items and items it already holds, and copies
 * each accepted change into a parallel list in the same order.
 */
namespace Dalravia.Charts.Primitives
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class UniqueAndNotNullShadowedObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Each override updates this list after the base call so that its indexes match the public
        /// collection.
        /// </summary>
        protected internal List<T> ShadowedCollection = new List<T>();

        protected override void InsertItem(int index, T item)
        {
            // Rejected items never reach the base method, so they raise no exception and no change
            // notification.
            if (item == null || Contains(item))
            {
                return;
            }

            base.InsertItem(index, item);
            if (!ShadowedCollection.Contains(item))
            {
                ShadowedCollection.Insert(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            ShadowedCollection.RemoveAt(index);
        }

        protected override void SetItem(int index, T item)
        {
            // A replacement is held to the same rules as an insert.
            if (item == null || Contains(item))
            {
                return;
            }

            base.SetItem(index, item);
            ShadowedCollection[index] = item;
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            // The item is read at oldIndex because the shadow list has not moved yet.
            T item = ShadowedCollection[oldIndex];
            ShadowedCollection.RemoveAt(oldIndex);
            ShadowedCollection.Insert(newIndex, item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            ShadowedCollection.Clear();
        }
    }
}
