/*
 * Turns an original series into a shorter list of points that a statistical algorithm makes from
 * consecutive fixed-size groups, and serves that list to the chart by index and by enumeration.
 * Init and every change of the original series rebuild the whole list in Recompute, which swaps in
 * a new list and raises one Reset; axis events change nothing. Statistic and SampleWindow are read
 * only during a rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Dalravia.Charts
{
    /// <summary>
    /// Cuts the original points, in their order, into samples of SampleWindow points and keeps
    /// what the Statistic makes of each (the last sample may be shorter). A window of 1, or no
    /// statistic, keeps every point.
    /// </summary>
    public class SampleStatisticsFilterStrategy : RandomAccessFilterStrategyBase
    {
        private IDataSeries _original;
        private List<IDataPoint> _points = new List<IDataPoint>();
        private bool _isInitialised;

        public SampleStatisticsFilterStrategy()
        {
            SampleWindow = 1;
        }

        public IStatisticalAlgorithm Statistic { get; set; }

        public int SampleWindow { get; set; }

        public override bool IsInitialised
        {
            get { return _isInitialised; }
        }

        public override void Init(IAxis xAxis, IAxis yAxis, IDataSeries initialData)
        {
            _original = initialData;
            // Only a non-null series counts as initialised, but Recompute still runs and publishes
            // an empty list.
            _isInitialised = initialData != null;
            Recompute();
        }

        public override void OnOriginalCollectionChanged(IDataSeries sender, NotifyCollectionChangedEventArgs e)
        {
            _original = sender;
            Recompute();
        }

        /// <summary>
        /// The samples are counted in points, not pixels, so the axes do not change them.
        /// </summary>
        public override void OnXAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
        }

        public override void OnYAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
        }

        private void Recompute()
        {
            var points = new List<IDataPoint>();
            IEnumerable<IDataPoint> original = _original != null ? _original.OfType<IDataPoint>() : Enumerable.Empty<IDataPoint>();

            // A window of 0 or less acts like a window of 1.
            if (Statistic == null || SampleWindow <= 1)
            {
                points.AddRange(original);
            }
            else
            {
                Statistic.ClearSample();
                foreach (IDataPoint point in original)
                {
                    Statistic.AddToSample(point);
                    // Example: 7 points and a window of 3 give the groups 1-3 and 4-6 here, and
                    // point 7 goes in the flush after the loop.
                    if (Statistic.CurrentSampleSize >= SampleWindow)
                    {
                        TakeSample(points);
                    }
                }
                // If the count divided evenly, this passes a sample that was just cleared, and
                // only Statistic.IsValid decides whether anything is added.
                TakeSample(points);
            }

            _points = points;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void TakeSample(List<IDataPoint> points)
        {
            // An invalid sample is dropped but still cleared, so the next group starts empty.
            if (Statistic.IsValid)
            {
                // A sample may yield any number of points, so the output length need not be Count
                // / SampleWindow.
                points.AddRange(Statistic.SampledPoints);
            }
            Statistic.ClearSample();
        }

        public override IEnumerator GetEnumerator()
        {
            return _points.GetEnumerator();
        }

        public override int Count
        {
            get { return _points.Count; }
        }

        public override object this[int index]
        {
            get { return _points[index]; }
            set { throw new NotSupportedException(); }
        }
    }
}
