/*
 * Passes every read and write through to the wrapped IList. After each write made through Add,
 * Insert, RemoveAt, Clear or the indexer, it raises one CollectionChanged describing that write.
 * Remove looks up the index first and goes through RemoveAt, so its event carries the item's
 * position.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Wraps a plain list (such as a Canvas' children) and raises CollectionChanged for each change
    /// made through the adapter.
    /// </summary>
    public class ObservableListAdapter : IList, INotifyCollectionChanged
    {
        /// <summary>
        /// The wrapped list holds the items; the adapter keeps no copy of its own.
        /// </summary>
        private readonly IList _list;

        public ObservableListAdapter(IList list)
        {
            _list = list;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        public int Add(object value)
        {
            // The index reported in the event is the one the wrapped list returns from Add.
            int index = _list.Add(value);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index));
            return index;
        }

        public void Insert(int index, object value)
        {
            _list.Insert(index, value);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index));
        }

        public void Remove(object value)
        {
            // An item that is not in the list is ignored, and no event is raised.
            int index = _list.IndexOf(value);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal so the Remove event can name it along with its
            // index.
            object item = _list[index];
            _list.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            _list.Clear();
            // Reset carries no items, so listeners must reread the list after Clear.
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public object this[int index]
        {
            get { return _list[index]; }
            set
            {
                // The Replace event carries both the new and the old item at the same index.
                object old = _list[index];
                _list[index] = value;
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public bool Contains(object value) { return _list.Contains(value); }
        public int IndexOf(object value) { return _list.IndexOf(value); }
        public bool IsFixedSize { get { return _list.IsFixedSize; } }
        public bool IsReadOnly { get { return _list.IsReadOnly; } }
        public int Count { get { return _list.Count; } }
        public bool IsSynchronized { get { return _list.IsSynchronized; } }
        public object SyncRoot { get { return _list.SyncRoot; } }
        public void CopyTo(System.Array array, int index) { _list.CopyTo(array, index); }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }
}
