namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// A value of the LRUDictionary with the time (ticks) it was last stored or read.
    /// </summary>
    internal class TimeStampedObject<T>
    {
        public T Object { get; set; }

        public long TimeStamp { get; set; }

        /// <summary>
        /// Marks a use: the entry becomes the most recently used.
        /// </summary>
        public void Touch()
        {
            TimeStamp = System.DateTime.Now.Ticks;
        }
    }
}
