using System;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Defines a BarSeries (horizontal bar chart) in a XYDataChart.
    /// </summary>
    public class BarSeries : BarOrColumnSeriesBase
    {
        #region Public Methods and Operators
        /// <summary>
        /// Initializes a new instance of the <see cref="BarSeries"/> class.
        /// </summary>
        public BarSeries()
            : base(BarSeriesType.BarSeries)
        {
            // Makes WPF look up the default template keyed on BarSeries rather than on the base
            // class.
            DefaultStyleKey = typeof(BarSeries);
        }
        #endregion
    
        /// <summary>
        /// Overrides the point ordering the base class applies; this series sorts its points with
        /// CompareByYThenX.
        /// </summary>
        internal override Comparison<IDataPoint> DesiredComparisonMethod()
        {
            return Dalravia.Charts.Primitives.DataPointComparison.CompareByYThenX();
        }
    }
}
