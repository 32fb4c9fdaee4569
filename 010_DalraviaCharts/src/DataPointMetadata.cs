/*
 * Wraps a chart data point with a nullable render flag and gives such wrappers a sort order and
 * equality. Ordering puts wrappers that hold no point last, then compares X, breaking ties with Y,
 * then the Y minimum, then the Y maximum. Equality and hashing both defer to the wrapped point.
 */
using System;

namespace Dalravia.Charts
{
    internal class DataPointMetadata : IComparable<DataPointMetadata>, IEquatable<DataPointMetadata>
    {
        #region Public members

        private IDataPoint _dataPoint;
        public IDataPoint DataPoint
        {
            get { return _dataPoint; }
            set { _dataPoint = value; }
        }

        /// <summary>
        /// Determines whether a data point should be rendered.
        /// </summary>
        public bool? Renderable { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each stage converts the other point's value to this point's runtime type with
        /// Convert.ChangeType, which throws when no conversion exists. A null value on either side
        /// at any stage stops the cascade and returns the result so far. For example, equal X
        /// values of 3 with one Y missing yield 0.
        /// </summary>
        public int CompareTo(DataPointMetadata other)
        {
            if (_dataPoint == null)
            {
                // A wrapper with no point sorts after one that has a point, so empty entries
                // gather at the end of a sorted list.
                if (other != null && other._dataPoint != null)
                {
                    return 1;
                }
                else
                {
                    // if both null, equal
                    return 0;
                }
            }

            // Likewise this wrapper sorts before one with no point.
            if (other != null && other._dataPoint == null)
            {
                return -1;
            }

            // A null X on this side, or a null other wrapper, counts as equal rather than ordered.
            if (_dataPoint.X == null || other == null || other._dataPoint == null)
            {
                // just say it's equal
                return 0;
            }

            // Coerce the value to the type of the X (independant) property.
            int result = _dataPoint.X.CompareTo(
                Convert.ChangeType(other._dataPoint.X, _dataPoint.X.GetType())
                );

            if (result != 0 || _dataPoint.Y == null || other._dataPoint.Y == null)
            {
                return result;
            }

            result = _dataPoint.Y.CompareTo(
                Convert.ChangeType(other._dataPoint.Y, _dataPoint.Y.GetType())
                );

            if (result != 0 ||
                _dataPoint.YValueMinimum == null ||
                other._dataPoint.YValueMinimum == null)
            {
                return result;
            }

            result = _dataPoint.YValueMinimum.CompareTo(
                Convert.ChangeType(other._dataPoint.YValueMinimum, _dataPoint.YValueMinimum.GetType())
                );

            if (result != 0 ||
                _dataPoint.YValueMaximum == null ||
                other._dataPoint.YValueMaximum == null)
            {
                return result;
            }

            return _dataPoint.YValueMaximum.CompareTo(
                Convert.ChangeType(other._dataPoint.YValueMaximum,
                _dataPoint.YValueMaximum.GetType())
            );
        }


        public bool Equals(DataPointMetadata other)
        {
            // A missing wrapper or point on either side makes the pair unequal, so two empty
            // wrappers never match here.
            if (other == null || _dataPoint == null || other._dataPoint == null)
            {
                return false;
            }

            return _dataPoint.Equals(other._dataPoint);
        }


        /// <summary>
        /// Uses the wrapped point's hash, matching Equals, which also defers to that point.
        /// </summary>
        public override int GetHashCode()
        {
            return _dataPoint.GetHashCode();
        }

        #endregion
    }
}
