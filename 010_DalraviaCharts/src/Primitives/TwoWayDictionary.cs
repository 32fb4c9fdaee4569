using System.Collections;
using System.Collections.Generic;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// This collection behaves like a dictionary, except that it is possible to look up
    /// entries using the value 2 as well as value 1
    /// </summary>
    /// <typeparam name="T1">Type of collection values 1</typeparam>
    /// <typeparam name="T2">Type of collction values 2</typeparam>
    public class TwoWayDictionary<T1, T2>
        :
        IEnumerable<KeyValuePair<T1, T2>>
    {
        /// <summary>
        /// Both maps hold the same pairs, one per direction, and _listT1toT2 holds them a third
        /// time; every add, remove and clear touches all three so they stay in step.
        /// </summary>
        Dictionary<T1, T2> _dictionaryT1toT2;
        Dictionary<T2, T1> _dictionaryT2toT1;

        /// <summary>
        /// Constructor
        /// </summary>
        public TwoWayDictionary()
            : this(EqualityComparer<T1>.Default, EqualityComparer<T2>.Default)
        {
        }

        IList<KeyValuePair<T1, T2>> _listT1toT2 = new List<KeyValuePair<T1, T2>>();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comparer1">Used to distinguish between values of T1</param>
        /// <param name="comparer2">Used to distinguish between values of T2</param>
        public TwoWayDictionary(IEqualityComparer<T1> comparer1, IEqualityComparer<T2> comparer2)
        {
            _dictionaryT1toT2 = new Dictionary<T1, T2>(comparer1);
            _dictionaryT2toT1 = new Dictionary<T2, T1>(comparer2);
            _listT1toT2 = new List<KeyValuePair<T1, T2>>();
        }

        /// <summary>
        /// Adds the item to the dictionary
        /// </summary>
        /// <param name="value1">Value to map to value 2</param>
        /// <param name="value2">Value to map to value 1</param>
        public void AddItem(T1 value1, T2 value2)
        {
            // A pair whose value 1 or value 2 is already present is dropped silently, with no
            // exception, and the existing pair is kept.
            if (_dictionaryT1toT2.ContainsKey(value1) || _dictionaryT2toT1.ContainsKey(value2))
            {
                return;
            }
            _dictionaryT1toT2.Add(value1, value2);
            _dictionaryT2toT1.Add(value2, value1);
            _listT1toT2.Add(new KeyValuePair<T1, T2>(value1, value2));
        }

        /// <summary>
        /// Retrieves the value 2 given value 1
        /// </summary>
        /// <param name="key">Key to value to retrieve</param>
        /// <returns>Item found</returns>
        public T2 RetrieveItem(T1 key)
        {
            // A missing key gives default(T2), null for reference types and zero for numbers, so a
            // stored default value cannot be told apart from a missing one.
            if (_dictionaryT1toT2.ContainsKey(key))
            {
                return _dictionaryT1toT2[key];
            }

            return default(T2); //Return null since no value is the same as null
        }

        /// <summary>
        /// Repopulates the dictionaries utilizing the values stored in the list.
        /// Only required if a key value is changed (and can't then be found in the dictionary).
        /// </summary>
        public void RebuildDictionary()
        {
            _dictionaryT1toT2.Clear();
            _dictionaryT2toT1.Clear();
            // The list is the source for the rebuild; if two stored values now compare equal on
            // either side, Dictionary.Add throws ArgumentException partway and leaves the maps
            // partly filled.
            foreach (KeyValuePair<T1, T2> pair in _listT1toT2)
            {
                _dictionaryT1toT2.Add(pair.Key, pair.Value);
                _dictionaryT2toT1.Add(pair.Value, pair.Key);
            }
        }
        /// <summary>
        /// Retrieves the value 1 given value 2
        /// </summary>
        /// <param name="key">Key to value to retrieve</param>
        /// <returns>Item found</returns>
        public T1 RetrieveItem(T2 key)
        {
            if (_dictionaryT2toT1.ContainsKey(key))
            {
                return _dictionaryT2toT1[key];
            }

            return default(T1);  //Return null since no value is the same as null
        }

        /// <summary>
        /// Retrieves a value by its key index for both values (ie. they are always equal)
        /// </summary>
        /// <param name="index">Key to item to retrieve</param>
        /// <returns>Item found</returns>
        public T1 this[T2 index]
        {
            get
            {
                return RetrieveItem(index);
            }
            set
            {
                UpdateItems(value, index);
            }
        }

        /// <summary>
        /// Retrieves a value by its key index for both values (ie. they are always equal)
        /// </summary>
        /// <param name="index">Key to item to retrieve</param>
        /// <returns>Item found</returns>
        public T2 this[T1 index]
        {
            // If T1 and T2 are the same type, this indexer and the one above, like the
            // RetrieveItem and RemoveItem overloads, become ambiguous to call.
            get
            {
                return RetrieveItem(index);
            }
            set
            {
                // Setting replaces any pair that holds either value; see UpdateItems.
                UpdateItems(index, value);
            }
        }

        /// <summary>
        /// Gets the T1 values enumerated
        /// </summary>
        public IEnumerable<T1> Values1
        {
            get
            {
                // Wrapped so callers get a plain IEnumerable rather than the dictionary's key
                // collection. The view is live, so changing the collection during enumeration
                // throws.
                return new EnumerableWrapper<T1>(_dictionaryT1toT2.Keys);
            }
        }

        /// <summary>
        /// Gets the T2 values enumerated
        /// </summary>
        public IEnumerable<T2> Values2
        {
            get
            {
                // Taken from the same dictionary as Values1, so both enumerate in matching order.
                return new EnumerableWrapper<T2>(_dictionaryT1toT2.Values);
            }
        }

        /// <summary>
        /// Gets the enumerator to use
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator<KeyValuePair<T1, T2>> GetEnumerator()
        {
            // Enumerates the T1-to-T2 map rather than the list, so insertion order is not
            // promised.
            return _dictionaryT1toT2.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictionaryT1toT2.GetEnumerator();
        }

        private class EnumerableWrapper<T> : IEnumerable<T>
        {
            IEnumerable<T> enumerable;

            public EnumerableWrapper(IEnumerable<T> e)
            {
                enumerable = e;
            }
            public IEnumerator<T> GetEnumerator()
            {
                return enumerable.GetEnumerator();
                
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return enumerable.GetEnumerator();
            }
        }

        /// <summary>
        /// Shortcut for removing value from both sides of dictionary
        /// </summary>
        /// <param name="obj1">value 1 to update</param>
        /// <param name="obj2">value 2 to update</param>
        public void UpdateItems(T1 obj1, T2 obj2)
        {
            // Both removals are needed so AddItem is not rejected by an older pair. Example: with
            // (a,1) and (b,2), UpdateItems(a,2) removes both and leaves only (a,2).
            RemoveItem(obj1);
            RemoveItem(obj2);
            AddItem(obj1, obj2);
        }

        /// <summary>
        /// Remove an item from the dictionary
        /// </summary>
        /// <param name="obj1">value 1 to remove</param>
        public void RemoveItem(T1 obj1)
        {
            if (_dictionaryT1toT2.ContainsKey(obj1))
            {
                // Value 2 is read before removal because it is the key into the reverse map.
                T2 obj2 = _dictionaryT1toT2[obj1];

                _dictionaryT1toT2.Remove(obj1);
                _dictionaryT2toT1.Remove(obj2);
                // The list match uses KeyValuePair's default equality, not the comparers given to
                // the constructor.
                _listT1toT2.Remove(new KeyValuePair<T1, T2>(obj1, obj2));
            }
        }

        /// <summary>
        /// Remove an item from the dictionary
        /// </summary>
        /// <param name="obj2">value 2 to remove</param>
        public void RemoveItem(T2 obj2)
        {
            if (_dictionaryT2toT1.ContainsKey(obj2))
            {
                T1 obj1 = _dictionaryT2toT1[obj2];

                _dictionaryT1toT2.Remove(obj1);
                _dictionaryT2toT1.Remove(obj2);
                _listT1toT2.Remove(new KeyValuePair<T1, T2>(obj1, obj2));
            }
        }

        /// <summary>
        /// Clears the dictionary
        /// </summary>
        public void Clear()
        {
            _dictionaryT1toT2.Clear();
            _dictionaryT2toT1.Clear();
            _listT1toT2.Clear();
        }
    }
}
