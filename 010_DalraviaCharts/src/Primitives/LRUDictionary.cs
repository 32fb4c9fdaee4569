using System;
using System.Collections.Generic;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// An index-based dictionary that uses the 
    /// least-recently-used algorithm to adjust its
    /// content, up to a pre-defined capacity.
    /// </summary>
    /// <typeparam name="TKey">The type of element to use as the key.</typeparam>
    /// <typeparam name="TValue">The type to store.</typeparam>
    public class LRUDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Creates a new LRU Dictionary of default capacity
        /// (see Capacity)
        /// </summary>
        public LRUDictionary()
        {
        }

        /// <summary>
        /// Creates a new LRU Dictionary with the supplied capacity
        /// </summary>
        /// <param name="maxSize">Maximum number of elements at any one time</param>
        public LRUDictionary(int maxSize)
        {
            // Goes through the setter, so a size of zero or less throws. Without it the capacity
            // is 300.
            Capacity = maxSize;
        }

        /// <summary>
        /// Gets or sets the maximum number of elements that can be stored - 
        /// this can also be used to trim the size if the value is decreased. 
        /// </summary>
        public int Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                int oldCapacity = _capacity;
                int newCapacity = value;
                // Capacity must be at least 1 so that eviction always leaves room for the new
                // entry.
                if (newCapacity <= 0)
                {
                    throw new ArgumentOutOfRangeException("Capacity", "Capacity must be greater than 0.");
                }
                _capacity = newCapacity;
                // Shrinking evicts the oldest entries until the count fits. Growing keeps
                // everything.
                if (_capacity < oldCapacity)
                {
                    TrimToSize(false);
                }
            }
        }

        /// <summary>
        /// Trims the size to the given capacity, with an additional
        /// fake element if an element is about to be added
        /// </summary>
        /// <param name="adding">True if an element is about to be added.</param>
        private void TrimToSize(bool adding)
        {
            // This loop handles a reduced capacity. The next step frees one slot for an add.
            // Example: capacity 3, count 3, adding: one is evicted, so the count is 3 after the
            // add.
            while (_dictionary.Count > Capacity)
            {
                RemoveLeastRecentlyUsed();
            }
            if (adding && Capacity == _dictionary.Count)
            {
                RemoveLeastRecentlyUsed();
            }
        }

        /// <summary>
        /// Adds an item to the dictionary - ensures that the capacity is not exceeded
        /// </summary>
        /// <param name="key">Key for the value to store</param>
        /// <param name="value">Value to store</param>
        public void Add(TKey key, TValue value)
        {
            // Checked before any eviction, so a rejected add drops nothing.
            if (key == null)
            {
                throw new ArgumentNullException("key", "Value cannot be null.");
            }
            // Ticks are 100-nanosecond units. Entries with equal stamps are chosen in dictionary
            // enumeration order.
            TimeStampedObject<TValue> entry = new TimeStampedObject<TValue>() { Object = value, TimeStamp = DateTime.Now.Ticks  };
            // Trimmed before inserting so the new entry can never be the one evicted. A key already
            // present is left to the dictionary's duplicate-key exception, with nothing evicted.
            if (!_dictionary.ContainsKey(key))
            {
                TrimToSize(true);
            }
            _dictionary.Add(key, entry);
        }

        /// <summary>
        /// Removes the least recently used element from the dictionary - 
        /// guaranteed to brutally trim the dictionary and destroy valuable elements,
        /// so use with care.
        /// </summary>
        private void RemoveLeastRecentlyUsed()
        {
            // A linear scan over every entry for each eviction.
            TKey keyToRemove = default(TKey);
            TimeStampedObject<TValue> valueToRemove = null;
            foreach (var kvp in _dictionary)
            {
                if (valueToRemove == null)
                {
                    keyToRemove = kvp.Key;
                    valueToRemove = kvp.Value;
                }
                else
                {
                    // Strict less-than, so the first entry seen wins a tie.
                    if (kvp.Value.TimeStamp < valueToRemove.TimeStamp)
                    {
                        keyToRemove = kvp.Key;
                        valueToRemove = kvp.Value;
                    }
                }
            }
            // Null only when the dictionary is empty, in which case nothing is removed.
            if (valueToRemove != null)
            {
                _dictionary.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Returns true if this dictionary contains an element with the supplied key
        /// </summary>
        /// <param name="key">Key to check for.</param>
        /// <returns>True if such an element exists.</returns>
        public bool ContainsKey(TKey key)
        {
            // Does not count as a use, so recency order is unchanged.
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Index-retrieval into the dictionary - updates the accessed key/value pair
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                // A missing key throws KeyNotFoundException. Touch is what marks a read as a use.
                TimeStampedObject<TValue> toReturn = _dictionary[key];
                toReturn.Touch();
                return toReturn.Object;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Clears the dictionary
        /// </summary>
        public void Clear()
        {
            // Capacity is kept.
            _dictionary.Clear();
        }

        /// <summary>
        /// Gets the current number of elements in the dictionary
        /// </summary>
        public int Count
        {
            get { return _dictionary.Keys.Count; }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public System.Collections.Generic.ICollection<TKey> Keys
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public bool Remove(TKey key)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public System.Collections.Generic.ICollection<TValue> Values
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public bool IsReadOnly
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The dictionary containing the time-stamped values.
        /// </summary>
        Dictionary<TKey, TimeStampedObject<TValue>> _dictionary = new Dictionary<TKey, TimeStampedObject<TValue>>();

        /// <summary>
        /// Capacity of the cache.
        /// </summary>
        private int _capacity = 300;
    }    
}
