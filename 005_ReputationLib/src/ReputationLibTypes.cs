using System;
using System.Collections.Generic;
using System.Reflection;

namespace ReputationLib
{
    /// <summary>
    /// Carries the message of a scraper's ScrapeComplete, ScrapeFail or ScrapeProgress event.
    /// </summary>
    public class ScrapeEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public ScrapeEventArgs(string message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// Results of Globals.Regress: the trend line y = a + b*x and its statistics. The ranges start
    /// inverted so the first sample sets both ends.
    /// </summary>
    public class RegressionProcessInfo
    {
        public double a;
        public double b;
        public double XRangeL = double.MaxValue;
        public double XRangeH = double.MinValue;
        public double YRangeL = double.MaxValue;
        public double YRangeH = double.MinValue;
        public double XMean;
        public double YMean;
        public double XStdDev;
        public double YStdDev;
        public double SigmaError;
        public double StandardError;
        public double PearsonsR;
        public double t;
        public int SampleSize;
    }

    /// <summary>
    /// The categories chosen for display.
    /// </summary>
    public class DisplayCategories : List<RepCategory>
    {
    }

    /// <summary>
    /// Compares two objects by the value of one of their public properties, which must be
    /// IComparable. A null value sorts first in ascending order.
    /// </summary>
    public class GenericComparer<T> : IComparer<T>
    {
        private readonly PropertyInfo m_property;
        private readonly GenericSortOrder m_sortOrder;

        public GenericComparer(string propertyName, GenericSortOrder sortOrder)
        {
            m_property = typeof(T).GetProperty(propertyName);
            m_sortOrder = sortOrder;
        }

        public int Compare(T x, T y)
        {
            IComparable xValue = (IComparable)m_property.GetValue(x, null);
            object yValue = m_property.GetValue(y, null);
            int result = (xValue == null) ? (yValue == null ? 0 : -1) : xValue.CompareTo(yValue);

            return (m_sortOrder == GenericSortOrder.Descending) ? -result : result;
        }
    }
}
