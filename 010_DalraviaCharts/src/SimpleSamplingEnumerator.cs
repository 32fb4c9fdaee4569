/*
 * Wraps another enumerator and yields only every sampleRate-th item: the first MoveNext advances
 * the source once, each later call advances it sampleRate times, and Current reads the source's
 * item.
 */
using System.Collections;

namespace Dalravia.Charts
{
    /// <summary>
    /// Enumerates every sampleRate-th item of another enumerator, starting with the first
    /// (items 0, rate, 2 x rate, ...).
    /// </summary>
    internal class SimpleSamplingEnumerator : IEnumerator
    {
        private readonly IEnumerator _source;
        private readonly int _sampleRate;
        private bool _started;

        public SimpleSamplingEnumerator(IEnumerator source, int sampleRate)
        {
            _source = source;
            _sampleRate = sampleRate;
        }

        public object Current
        {
            get { return _source.Current; }
        }

        public bool MoveNext()
        {
            if (!_started)
            {
                _started = true;
                return _source.MoveNext();
            }
            // With a rate of 3 over 5 items, items 0 and 3 are returned; the next call runs out
            // while skipping and returns false, so a partial group is never returned.
            for (int i = 0; i < _sampleRate; i++)
            {
                if (!_source.MoveNext())
                {
                    return false;
                }
            }
            return true;
        }

        public void Reset()
        {
            _source.Reset();
            _started = false;
        }
    }
}
