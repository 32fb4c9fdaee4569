using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalravia.Charts
{
    /// <summary>
    /// Sums up a sample of points as three: the point of the lowest Y, the mean (mean X, mean Y)
    /// and the point of the highest Y, in X order, so that a line through them keeps the sample's
    /// peaks. Points without a numeric Y count toward the sample size only.
    /// </summary>
    public class StatisticalMeanMaxMinAlgorithm : IStatisticalAlgorithm
    {
        private int _count;
        private int _valueCount;
        private double _sumX;
        private double _sumY;
        private bool _datesOnX;
        private IDataPoint _minimum;
        private IDataPoint _maximum;
        private double _minimumY;
        private double _maximumY;

        public bool IsValid
        {
            get { return _valueCount > 0; }
        }

        public int NumberOfSampledPointsPerSample
        {
            get { return 3; }
        }

        public int CurrentSampleSize
        {
            get { return _count; }
        }

        public IEnumerable<IDataPoint> SampledPoints
        {
            get
            {
                if (!IsValid)
                {
                    return Enumerable.Empty<IDataPoint>();
                }
                double meanX = _sumX / _valueCount;
                IComparable x = _datesOnX ? (IComparable)new DateTime((long)meanX) : meanX;
                IDataPoint mean = new DataPoint<IComparable, IComparable>(x, _sumY / _valueCount);
                return new[] { _minimum, mean, _maximum }.OrderBy(p => p.X.ToAxisNumber()).ToList();
            }
        }

        public void AddToSample(IDataPoint sample)
        {
            _count++;
            double x = sample.X.ToAxisNumber();
            double y = sample.Y.ToAxisNumber();
            if (double.IsNaN(x) || double.IsNaN(y))
            {
                return;
            }
            _datesOnX = sample.X is DateTime;
            _valueCount++;
            _sumX += x;
            _sumY += y;
            if (_minimum == null || y < _minimumY)
            {
                _minimum = sample;
                _minimumY = y;
            }
            if (_maximum == null || y > _maximumY)
            {
                _maximum = sample;
                _maximumY = y;
            }
        }

        public void ClearSample()
        {
            _count = 0;
            _valueCount = 0;
            _sumX = 0;
            _sumY = 0;
            _minimum = null;
            _maximum = null;
        }
    }
}
