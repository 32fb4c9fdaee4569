/*
 * Sorts the collection in place through its backing list and raises one Reset notification, only
 * when the sort changed the order. Each sort first snapshots the current references, then compares
 * them position by position with the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Dalravia.Charts.Primitives
{
    public class SortableObservableCollection<T> : ObservableCollection<T> where T : class
    {
        public void SortAscending()
        {
            var previousItems = Clone(Items);
            List<T> updatedItems = Items as List<T>;
            // List.Sort uses T's default comparer, so elements must implement IComparable or it
            // throws InvalidOperationException; the sort is unstable, so equal elements may swap.
            updatedItems.Sort();
            if(!ListsAreEqual(previousItems, Items))
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void SortDescending()
        {
            var previousItems = Clone(Items);
            List<T> updatedItems = Items as List<T>;
            updatedItems.Sort();
            Items.ReverseMembers<T>();
            if (!ListsAreEqual(previousItems, Items))
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

        }

        private static IList<T> Clone(IList<T> listToClone)
        {
            // A shallow copy of the references is enough, since ListsAreEqual compares by
            // identity.
            return listToClone.Select(item => (item)).ToList();
        }

        private bool ListsAreEqual(IList<T> list1, IList<T> list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }
            for (int i = 0; i < list1.Count; i++)
            {
                if (!ReferenceEquals(list1[i], list2[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
