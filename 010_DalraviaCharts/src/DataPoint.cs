/*
 * Holds one typed X and Y pair and exposes it both under its own types and as IComparable through
 * explicit IDataPoint and IObservableDataPoint members. Setting X or Y, directly or through the
 * IObservableDataPoint setters, raises PropertyChanged so bound views can follow, while the
 * constructor raises nothing.
 */
using System;
using System.ComponentModel;

namespace Dalravia.Charts
{
    /// <summary>
    /// One point of a series: an X and a Y value. Model is the object it was read from, if any.
    /// The indexer gives "X" and "Y" by name.
    /// </summary>
    public class DataPoint<TX, TY> : IObservableDataPoint
        where TX : IComparable
        where TY : IComparable
    {
        private TX _x;
        private TY _y;

        public DataPoint(TX x, TY y)
        {
            _x = x;
            _y = y;
        }

        public TX X
        {
            get { return _x; }
            set { _x = value; OnPropertyChanged("X"); }
        }

        public TY Y
        {
            get { return _y; }
            set { _y = value; OnPropertyChanged("Y"); }
        }

        public object Model { get; set; }

        IComparable IDataPoint.X
        {
            get { return _x; }
        }

        IComparable IDataPoint.Y
        {
            get { return _y; }
        }

        IComparable IObservableDataPoint.X
        {
            get { return _x; }
            // The value is cast to TX, so a value of another type throws InvalidCastException
            // instead of being stored.
            set { X = (TX)value; }
        }

        IComparable IObservableDataPoint.Y
        {
            get { return _y; }
            set { Y = (TY)value; }
        }

        /// <summary>
        /// A point has a single Y, so its maximum and minimum are both that Y.
        /// </summary>
        public IComparable YValueMaximum
        {
            get { return _y; }
        }

        public IComparable YValueMinimum
        {
            get { return _y; }
        }

        public IComparable this[object indexer]
        {
            get
            {
                // A key that is not a string becomes null and falls to default, so only the exact
                // strings "X" and "Y" are accepted; "x" throws as well.
                switch (indexer as string)
                {
                    case "X": return _x;
                    case "Y": return _y;
                    default: throw new ArgumentException("A data point has the values X and Y.", "indexer");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Raised on every set, even when the new value equals the old one.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", _x, _y);
        }
    }
}
