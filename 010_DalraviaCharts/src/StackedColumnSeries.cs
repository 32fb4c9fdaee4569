using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dalravia.Charts.Primitives;


namespace Dalravia.Charts
{
    /// <summary>
    /// Represents a StackedColumnSeries which is a stacked sequence of ColumnSeries
    /// </summary>
    public class StackedColumnSeries : ChartMultipleSeriesBase, IMarginPreference, IBarOrColumnSeries
    {
        /// <summary>
        /// Constructs a StackedColumnSeries object
        /// </summary>
        public StackedColumnSeries()
        {
            DefaultStyleKey = typeof(StackedColumnSeries);
        }

        /// <summary>
        /// Gets the type of the barseries used so overlappedcolumn does not have to be an actual baseclass of columnseries
        /// </summary>
        public BarSeriesType Type
        {
            get { return BarSeriesType.ColumnSeries; }
        }

        /// <summary>
        /// Gets or sets the relative width of the StackedColumnSeries's columns compared to their counterparts in other ColumnSeries stacks.
        /// </summary>
        public double BarWidthFraction
        {
            get 
            {
                // Max throws on an empty sequence, so a stack with no bar or column children
                // reports a width fraction of 0 instead.
                if (!GetSeries().OfType<IBarOrColumnSeries>().Any())
                {
                    return 0;
                }
                else
                {
                    // The widest child fraction sets the width of the whole stack. For example,
                    // children at 0.3 and 0.6 give 0.6.
                    return GetSeries().OfType<IBarOrColumnSeries>().Max(series => series.BarWidthFraction); 
                }
            }
            set
            {
                //Do nothing - the underlying dependent series determine the width.
            }
        }

        /// <summary>
        /// Gets the minimum bar width in Pixels.
        /// </summary>
        public double MinBarWidth
        {
            get 
            {
                //Return the highest MinBarWidth of the dependent series, or 0 when there are none.
                return GetSeries().OfType<IBarOrColumnSeries>().Select(series => series.MinBarWidth).DefaultIfEmpty().Max(); 
            }
        }

        /// <summary>
        /// Gets the base axis values used.
        /// </summary>
        /// <returns></returns>
        public ICollection<IComparable> GetBaseAxisValuesUsed()
        {
            // A set, so that a category used by several child series is reported once.
            ICollection<IComparable> baseAxisValues = new HashSet<IComparable>();

            foreach (var series in GetSeries())
            { 
                // The direct cast throws InvalidCastException for any child that is not an
                // IStackableChartSeries.
                foreach (var value in ((IStackableChartSeries)series).GetBaseAxisValuesUsed())
                {
                    baseAxisValues.Add(value);                
                }
            }

            return baseAxisValues;
        }

        /// <summary>
        /// Gets the offsets for a bar in the barseries
        /// </summary>
        /// <param name="series">The barseries.</param>
        /// <returns></returns>
        public override double GetBaseAxisOffsetForDataPoint(IChartSeries series)
        {
            //Pop up the chain.
            if(OffsetProvider == null)
            {
                // A top-level stack sits at the category position itself, with no offset.
                return 0;
            }

            // This stack is passed rather than the child, so all child segments share one offset
            // and form a single column.
            return OffsetProvider.GetBaseAxisOffsetForDataPoint(this);
        }

        /// <summary>
        /// Selects Perpendicular Axis
        /// </summary>
        /// <returns>Axis</returns>
        public override IAxisCommon SelectPerpendicularAxis()
        {
            // Columns stack vertically, so Y is the value axis.
            return CachedYAxis;
        }

        /// <summary>
        /// Gets the pathgeometry for the base axis offsets (paint juz fo u) from the stacking.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <returns>The geometry used for the offset from the stacking.</returns>
        public override PathGeometry GetBaseAxisOffsetGeometry(IChartSeries series)
        {
            //No offsets for this one.
            return null;
        }

        /// <summary>
        /// Gets the pathgeometry for the perpendicular axis offsets (paint juz fo u) from the stacking.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <returns>The geometry used for the offset from the stacking.</returns>
        public override PathGeometry GetPerpendicularAxisOffsetGeometry(IChartSeries series)
        {
            //No offsets for this one.
            return null;
        }

        /// <summary>
        /// Updates the minimum and maximums for stacking
        /// </summary>
        /// <param name="baseAxisValue">The base axis value.</param>
        /// <param name="baseValue">The base value.</param>
        /// <param name="currentValue">The current value.</param>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        protected override void AddPerpendicularOffset(IComparable baseAxisValue, double baseValue,double currentValue, ref double minValue, ref double maxValue)
        {
            // Values above baseValue stack upward from the running maximum, and all others (equal
            // ones too) downward from the running minimum. The recorded offset is where the
            // segment starts. Example with baseValue 0 and min = max = 0: values 5, -1, 2 record
            // offsets 0, 0, 5 and leave max at 7 and min at -1.
            if(currentValue > baseValue)
            {
                // Expects PerpendicularOffsets to already hold an entry for baseAxisValue.
                PerpendicularOffsets[baseAxisValue].Add(maxValue);
                maxValue += currentValue;
            }
            else
            {
                PerpendicularOffsets[baseAxisValue].Add(minValue);
                minValue += currentValue;
            }
        }

        /// <summary>
        /// Gets the perpendicular axis data value.
        /// </summary>
        /// <param name="dataPoint">The data point.</param>
        /// <returns></returns>
        protected override IComparable GetPerpendicularAxisDataValue(IDataPoint dataPoint)
        {
            if (dataPoint == null)
            {
                return null;
            }

            // Columns are vertical: the value runs along Y and the category along X.
            return dataPoint.Y;
        }

        /// <summary>
        /// Gets the base axis data value.
        /// </summary>
        /// <param name="dataPoint">The data point.</param>
        /// <returns></returns>
        protected override IComparable GetBaseAxisDataValue(IDataPoint dataPoint)
        {
            if (dataPoint == null)
            {
                return null;
            }

            return dataPoint.X;
        }

        /// <summary>
        /// Associates the series.
        /// </summary>
        public override void AssociateSeries()
        {
            if (Series == null)
            {
                return;
            }

            // Checked before any child is wired, so a rejected axis leaves no child pointing at
            // this stack.
            if (YAxis is DateTimeAxis)//Not supported because bars are natively ordinal 
            {
                throw new InvalidCastException("StackedColumnSeries may not have a DateTimeAxis as a YAxis.");
            }

            foreach (var sideBySideSeries in Series.OfType<IStackableChartSeries>().Where( s => s != null))
            {
                // A child may belong to only one stack. The assert fires in debug builds only.
                Debug.Assert(sideBySideSeries.OffsetProvider == null, "Series is being shared between multiple StackedSideBySideSeries");

                // Children take this stack as their offset provider and share its axes, so all
                // segments are measured on the same scales.
                sideBySideSeries.OffsetProvider = this;
                sideBySideSeries.XAxis = XAxis;
                sideBySideSeries.YAxis = YAxis;
            }
        }

        /// <summary>
        /// Validates the new series.
        /// </summary>
        /// <exception cref="System.InvalidCastException">StackedColumnSeries may only have ColumnSeries within its DependentSeries.</exception>
        public override void ValidateNewSeries()
        {
            // A single child that is not a ColumnSeries rejects the whole set.
            if (Series.Any(s => !(s is ColumnSeries)))
            {
                throw new InvalidCastException("StackedColumnSeries may only have ColumnSeries within its DependentSeries.");
            }
        }

        /// <summary>
        /// Validates all series.
        /// </summary>
        public override void ValidateAllSeries()
        {
            if (Series != null)
            {
                NoNegativePointsIfOHPStacking();//Can't stack negatives with overlappedheightpercent.
            }

            // Cleared even when there are no series, so unchanged data is not validated again.
            DataChangedSinceLastValidation = false;
        }

        /// <summary>
        /// Gets the side by side series.
        /// </summary>
        /// <param name="barSeriesType">Type of the bar series.</param>
        /// <returns></returns>
        public override IList<IBarOrColumnSeries> GetSideBySideSeries(BarSeriesType barSeriesType)
        {
            if (OffsetProvider != null)
            {
                // The argument is ignored. The parent is asked with this stack's own type, so the
                // stack counts as one side-by-side member.
                return OffsetProvider.GetSideBySideSeries(Type);//Pop up the chain
            }

            // Without a parent there is nothing to place beside, and a fresh empty list is
            // returned on each call.
            IList<IBarOrColumnSeries> sideBySideSeries = new List<IBarOrColumnSeries>(); 

            //Must overrride because stacked series are able to support side by side series (optional functionality, but useful with mixing)
            return sideBySideSeries;
        }

        /// <summary>
        /// Gets the side by side series.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <returns></returns>
        public override IList<IBarOrColumnSeries> GetSideBySideSeries(IBarOrColumnSeries series)
        {
            ArgumentValidation.AssertNotNull(series, "series");

            // The parent's list is passed through without filtering by base axis.
            return GetSideBySideSeries(series.Type);
        }

        /// <summary>
        /// Resets the bar and column caches residing in the axis.
        /// </summary>
        public override void ResetBarAndColumnCaches()
        {
            if (OffsetProvider != null)
            {
                OffsetProvider.ResetBarAndColumnCaches();
            }
        }

        /// <summary>
        /// Gets the side by side column width for a given column.
        /// </summary>
        /// <value>The side by side column width.</value>
        public override double GetSideBySideWidth(IBarOrColumnSeries series)
        {
            if (OffsetProvider != null)
            {
                // Width is requested for the stack as a whole, so every child segment gets the
                // same width. Without a parent it is 0.
                return OffsetProvider.GetSideBySideWidth(this);
            }

            return 0;
        }

        /// <summary>
        /// Gets the width of a single bar.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <returns></returns>
        public override double GetSingleBarWidth(IBarOrColumnSeries series)
        {
            if (OffsetProvider != null)
            {
                return OffsetProvider.GetSingleBarWidth(this);
            }

            return 0;
        }

        /// <summary>
        /// Gets Whether Margins should be added to the Y Axis
        /// </summary>
        public bool IsYMinimumMarginEnabled
        {
            // Y is the value axis here, so it gets a bottom margin only when the range reaches
            // below zero.
            get { return RangeHasNegativeValues(YRange); }
        }

        /// <summary>
        /// Gets Whether Margins should be added to the Y Axis
        /// </summary>
        public bool IsYMaximumMarginEnabled
        {
            // A top margin is added unless the numeric range tops out at or below zero. A null
            // range keeps it.
            get { return RangeHasPositiveValues(YRange); }
        }

        /// <summary>
        /// Gets Whether Margins should be added to the X Axis
        /// </summary>
        public bool IsXMinimumMarginEnabled
        {
            // X holds the categories, so both of its margins are always on.
            get { return true; }
        }

        /// <summary>
        /// Gets Whether Margins should be added to the X Axis
        /// </summary>
        public bool IsXMaximumMarginEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Gets X_Axis Margin
        /// </summary>
        public virtual double XMargin
        {
            get { return Chart.DEFAULT_AXIS_MARGIN_FACTOR; }
        }

        /// <summary>
        /// Gets Y_Axis Margin
        /// </summary>
        public virtual double YMargin
        {
            get { return Chart.DEFAULT_AXIS_MARGIN_FACTOR; }
        }

        /// <summary>
        /// Determines if IRange[doubles] has positive values.
        /// </summary>
        /// <param name="range">Range</param>
        /// <returns>Bool</returns>
        private bool RangeHasPositiveValues(IRange range)
        {
            if (range != null)
            {
                var rangeMax = range.Maximum;
                if (range.Minimum is double)
                {
                    if (Convert.ToDouble(rangeMax, CultureInfo.InvariantCulture) <= 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines if IRange[doubles]  has negative values
        /// </summary>
        /// <param name="range">Range</param>
        /// <returns>Bool</returns>
        private bool RangeHasNegativeValues(IRange range)
        {
            if (range != null)
            {
                var rangeMin = range.Minimum;
                if (rangeMin is double)
                {
                    if (Convert.ToDouble(rangeMin, CultureInfo.InvariantCulture) < 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }        
    }
}
