/*
 * Combines several child chart series into one stacked or grouped series, giving stacking offsets,
 * 100% proportions and merged axis ranges to the children. Data points are looked up by their
 * base-axis value, and two caches keyed by that value are filled lazily on demand: running stack
 * offsets and 100% totals. Changes to the series collection, to a child's data or to the stacking
 * mode clear or trim these caches and set a dirty flag. The next invalidation then re-validates
 * all children before invalidating each of them. Subclasses supply the axis value accessors,
 * series association and bar/column layout through abstract and virtual members.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Dalravia.Charts.Internal;
using Dalravia.CodeGen;

namespace Dalravia.Charts
{
    /// <summary>
    /// Child elements declared in XAML go into the Series collection. The DependencyPropertyDecl
    /// attributes mirror the four dependency properties registered at the end of the class.
    /// </summary>
    [ContentProperty("Series")]
    [DependencyPropertyDecl("Palette", "IPalette", null, "Gets or sets the chart Palette. <see cref='Series' /> styles are determined based on this palette if no explicit styling is applied to them")]
    [DependencyPropertyDecl("Series", "SeriesCollection<IChartSeries>", null, "Gets or sets the collection of chart series whose drawing depends on the other series in the collection.")]
    [DependencyPropertyDecl("StackingMode", "StackingMode", StackingMode.Normal, "Gets or sets the property relating to the stacking method used to draw contained series.")]
    [DependencyPropertyDecl("DataValidationEnabled", "bool", true, "Gets or sets whether data is validated before rendering or not.")]
    [InheritsPropertyChangedMember()]
    public abstract class ChartMultipleSeriesBase : ChartSeriesBase, IChartMultipleSeries, IStackedOffsetProvider
    {
        #region Public properties

        /// <summary>
        /// Gets whether the data of the contained series has changed
        /// since the series were last validated.
        /// </summary>
        public bool DataChangedSinceLastValidation { get; protected set; }
        
        /// <summary>
        /// Gets the container <see cref="Grid"/> used to display multiple series.
        /// </summary>
        protected internal Grid SeriesContainer { get; private set; }

        /// <summary>
        /// Gets the dictionary of OneHundredPercentTotals for all base axis values 
        /// in our Series.
        /// </summary>
        protected Dictionary<IComparable, double> OneHundredPercentTotals { get; private set; }

        /// <summary>
        /// For each base-axis value, holds the stacked starting offset of each series in collection
        /// order. An entry is built in one pass by
        /// GetPerpendicularAxisOffsetForDataPointAsDataValue and cleared whenever series, data or
        /// stacking mode change.
        /// </summary>
        protected Dictionary<IComparable, List<double>> PerpendicularOffsets { get; private set; }

        #endregion
        #region Public Methods

        protected ChartMultipleSeriesBase()
        {
            // Styles come from the ChartMultipleSeriesBase default style, not from the concrete
            // subclass type.
            DefaultStyleKey = typeof(ChartMultipleSeriesBase);
            // Assigning Series runs its property-changed callback right away. That callback
            // subscribes to the collection and calls AssociateSeries and Invalidate, so those run
            // before the dictionaries below exist and before any subclass constructor body.
            Series = new SeriesCollection<IChartSeries>();

            OneHundredPercentTotals = new Dictionary<IComparable, double>();
            PerpendicularOffsets = new Dictionary<IComparable, List<double>>();

            // A container must never carry its own DataSeries, so a change to it is trapped here.
            // Axis changes lead to re-association of the children.
            DataSeriesChanged += OnDataSeriesChanged;
            AxisPropertyChanged += OnAxisPropertyChanged;
        }

        /// <summary>
        /// Called when the visual tree is constructed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Let our base class do its thing.
            base.OnApplyTemplate();

            // Children can only be attached once the template supplies a Grid named
            // SeriesContainer. With no such part, or no Series, Init is not called.
            SeriesContainer = this.FindTemplateChild<Grid>("SeriesContainer");
            if (SeriesContainer != null && Series != null)
            {
                Series.Init(SeriesContainer);
            }
        }

        /// <summary>
        /// The default gives no offset geometry. Subclasses that draw stacked areas or bars
        /// override these three members.
        /// </summary>
        public virtual PathGeometry GetPerpendicularAxisOffsetGeometry(IChartSeries series)
        {
            return null;
        }

        public virtual PathGeometry GetBaseAxisOffsetGeometry(IChartSeries series)
        {
            return null;
        }

        public virtual double GetBaseAxisOffsetForDataPoint(IChartSeries series)
        {
            return 0.0;
        }

        /// <summary>
        /// Gets the X range occupied by the children of this series combined.
        /// </summary>
        public override IRange XRange
        {
            // Merges the X ranges of the children. The first child that has both a range and an
            // XAxis seeds the result, and every later child with a range is grown into it. A child
            // with a range but no XAxis is skipped only until the seed is set. If no child
            // qualifies, the result is null.
            get
            {
                // If we have no Series we don't have an XRange
                if (Series == null || !Series.Any())
                    return null;

                IRange combinedXRange = null;
                var seriesWithRanges = Series.Where(s => s.XRange != null);

                foreach (IChartSeries series in seriesWithRanges)
                {
                    IRange seriesXRange = series.XRange;

                    if (combinedXRange == null)
                    {
                        if (series.XAxis != null)
                        {
                            combinedXRange = seriesXRange;
                        }
                    }
                    else
                    {
                        combinedXRange.GrowByRange(seriesXRange);
                    }
                }

                return combinedXRange;
            }
        }

        /// <summary>
        /// Gets the Y range occupied by the children of this series combined.
        /// </summary>
        public override IRange YRange
        {
            // Same merging as XRange, applied to Y ranges and gated on YAxis for the seed.
            get
            {
                // If we have no Series we don't have a YRange
                if (Series == null || !Series.Any())
                    return null;

                IRange combinedYRange = null;
                var seriesWithRanges = Series.Where(s => s.YRange != null);

                foreach (IChartSeries series in seriesWithRanges)
                {
                    IRange seriesYRange = series.YRange;

                    if (combinedYRange == null)
                    {
                        if (series.YAxis != null)
                        {
                            combinedYRange = seriesYRange;
                        }
                    }
                    else
                    {
                        combinedYRange.GrowByRange(seriesYRange);
                    }
                }

                return combinedYRange;
            }
        }

        /// <summary>
        /// Gets a legend for the contained Series.
        /// </summary>
        /// <returns>An enumerable collection of legend items.</returns>
        public override IEnumerable<LegendItem> GetLegendItems()
        {
            // Legend items are the children's items joined in collection order. A null Series
            // yields an empty list, never null.
            var legendItems = new List<LegendItem>();

            if (Series != null)
            {
                foreach (IChartSeries series in Series)
                {
                    legendItems.AddRange(series.GetLegendItems());
                }
            }

            return legendItems;
        }

        /// <summary>
        /// Turns the stacked data-value offset into a render position on the perpendicular axis,
        /// either with or without the zoom transform. When no axis is selected, the result is 0.
        /// </summary>
        public virtual double GetPerpendicularAxisOffsetForDataPoint(IChartSeries series, IDataPoint dataPoint, bool includePoint, bool withZoom)
        {
            var axis = SelectPerpendicularAxis() as IAxis;
            if (axis != null)
            {
                var dataValue = GetPerpendicularAxisOffsetForDataPointAsDataValue(series, dataPoint, includePoint);
                if (!withZoom)
                    return axis.GetDataValueAsRenderPositionWithoutZoom(dataValue);
                else
                    return axis.GetDataValueAsRenderPositionWithZoom(dataValue);
            }

            return 0.0;
        }

        /// <summary>
        /// Gives the data value where a series' bar or area starts at the point's base-axis value,
        /// or ends there when includePoint is true. The offsets list for that base value is built
        /// in one pass over all series the first time it is needed. It is rebuilt when the series
        /// index falls outside it. Example in Normal mode with base value 0 and values 5, 3 and 2
        /// at x=10: the list is [0, 5, 8]. For the second series the result is 5, or 8 with
        /// includePoint.
        /// </summary>
        protected double GetPerpendicularAxisOffsetForDataPointAsDataValue(IChartSeries series, IDataPoint dataPoint, bool includePoint)
        {
            var perpendicularDataValue = 0.0;
            StackingMode stackingMode = StackingMode;
            int seriesIndex = Series.IndexOf(series);
            var baseAxisDataValue = GetBaseAxisDataValue(dataPoint);

            if (!PerpendicularOffsets.ContainsKey(baseAxisDataValue)
                || seriesIndex >= PerpendicularOffsets[baseAxisDataValue].Count)
            {
                // The list is replaced rather than extended, so every series' entry is recomputed
                // together and the entries stay in series order.
                this.PerpendicularOffsets[baseAxisDataValue] = new List<double>(Series.Count);

                // The stack starts from the requesting series' BaseValue, so that series must
                // implement IStackableChartSeries.
                perpendicularDataValue = (double)((IStackableChartSeries)series).BaseValue;

                var minPerpendicularDataValue = perpendicularDataValue;
                var maxPerpendicularDataValue = perpendicularDataValue;

                // Each series is cast without a check, so every child is expected to be stackable
                // here.
                for (int i = 0; i < Series.Count; i++)
                {
                    var stackableSeries = Series[i] as IStackableChartSeries;
                    if (stackableSeries.DataSeries != null)
                    {
                        var dataPointForI = stackableSeries.GetDataPointSharingBaseAxisDataValue(dataPoint);
                        
                        if (dataPointForI != null)
                        {
                            // In HundredPercent mode, percentages are stacked instead of raw
                            // values. For values 5, 3 and 2 (total 10) the list becomes [0, 50,
                            // 80].
                            var toOffset = stackingMode == StackingMode.Normal
                                                    ? DataPointAsDouble(dataPointForI)
                                                    : GetOneHundredPercentProportion(dataPointForI);

                            AddPerpendicularOffset(baseAxisDataValue, perpendicularDataValue, toOffset, 
                                ref maxPerpendicularDataValue, ref minPerpendicularDataValue);
                        }
                        else
                            this.PerpendicularOffsets[baseAxisDataValue].Add(perpendicularDataValue);
                    }
                }
            }

            if (includePoint)
            {
                var dataPointValue = stackingMode == StackingMode.Normal
                                         ? DataPointAsDouble(dataPoint)
                                         : GetOneHundredPercentProportion(dataPoint);

                // The requested point's own value is added on top of its starting offset. The
                // point's own value is used here, not the one found during the loop.
                return PerpendicularOffsets[baseAxisDataValue][seriesIndex] + dataPointValue;
            }

            return PerpendicularOffsets[baseAxisDataValue][seriesIndex];
        }

        /// <summary>
        /// Records the running total reached so far as this series' start, then adds the series'
        /// value to it. Subclasses may override this to stack differently. The values passed in by
        /// the caller start out equal.
        /// </summary>
        protected virtual void AddPerpendicularOffset(IComparable baseAxisValue, double baseValue,
            double currentValue, ref double minValue, ref double maxValue)
        {
            PerpendicularOffsets[baseAxisValue].Add(maxValue);
            maxValue += currentValue;
        }

        /// <summary>
        /// Gives a point's share of the total of all series at its base-axis value, as a
        /// percentage. Example: a value of 3 with a total of 12 gives 25. The total is computed
        /// once per base value and cached until trimmed or cleared. A total of 0 gives NaN or
        /// infinity from double division, not an exception.
        /// </summary>
        public double GetOneHundredPercentProportion(IDataPoint dataPoint)
        {
            // This calculation is only performed if we have more than one
            // series.  If we have only one series we return 100%.
            if (Series == null || Series.Count < 2)
                return 100;

            if (dataPoint == null)
                return 0;

            // Find the total for this base axis value
            var baseAxisValue = GetBaseAxisDataValue(dataPoint);
            if (!OneHundredPercentTotals.ContainsKey(baseAxisValue))
                CalculateTotal(dataPoint);

            return DataPointAsDouble(dataPoint) / OneHundredPercentTotals[baseAxisValue] * 100;
        }

        /// <summary>
        /// Sums the values of every stackable series at the point's base-axis value, skipping
        /// series with no matching point. It is only called when the key is absent, so Add does not
        /// meet a duplicate.
        /// </summary>
        private void CalculateTotal(IDataPoint dataPoint)
        {
            var total = 0.0;
            foreach (IChartSeries series in Series)
            {
                var stackableSeries = series as IStackableChartSeries;
                if (stackableSeries != null)
                {
                    var correspondingPoint = stackableSeries.GetDataPointSharingBaseAxisDataValue(dataPoint);
                    
                    if (correspondingPoint != null)
                    {
                        var correspondingValue = DataPointAsDouble(correspondingPoint);
                        total += correspondingValue;
                    }
                }
            }
            OneHundredPercentTotals.Add(GetBaseAxisDataValue(dataPoint), total);
        }

        /// <summary>
        /// Drops the cached 100% totals for every base value that this series uses. Those totals
        /// are then recomputed lazily with the current data on the next proportion request.
        /// </summary>
        private void RefreshDictionaryForSeries(IChartSeries series)
        {
            if (series.DataSeries == null)
            {
                return;
            }

            foreach (IDataPoint dataPoint in series.DataSeries)
            {
                if (dataPoint != null)
                {
                    var baseAxisDataValue = GetBaseAxisDataValue(dataPoint);
                    OneHundredPercentTotals.Remove(baseAxisDataValue);
                }
            }
            return;
        }

        /// <summary>
        /// Gets the <see cref="Series"/> contained by this instance. If the <see cref="Series"/> property is null,
        /// and empty series collection is returned. This avoids null checking in the event handlers.
        /// </summary>
        /// <returns>The <see cref="SeriesCollection{IChartSeries}"/> contained by this instance.</returns>
        public SeriesCollection<IChartSeries> GetSeries()
        {
            // A null Series gives a new empty collection on each call, so callers can iterate
            // without a null check.
            return (Series ?? new SeriesCollection<IChartSeries>());
        }
        #endregion
        #region Protected methods
        
        /// <summary>
        /// Reads the perpendicular value through its string form with Double.TryParse, which uses
        /// the current culture. A value that does not parse throws InvalidCastException, and a null
        /// point counts as 0.
        /// </summary>
        protected double DataPointAsDouble(IDataPoint dataPoint)
        {
            if (dataPoint == null)
                return 0.0;
            
            var doubleValue = 0.0;
            // GetPerpendicularAxisDataValue must return a non-null value here because ToString is
            // called on it, so subclasses have to override the default below.
            var result = Double.TryParse(GetPerpendicularAxisDataValue(dataPoint).ToString(), out doubleValue);
            
            if (!result)
            {
                throw new InvalidCastException("Cannot convert the perpendicular axis value of data point to a double.");
            }
            
            return doubleValue;
        }

        protected virtual IComparable GetPerpendicularAxisDataValue(IDataPoint dataPoint)
        {
            return null;
        }

        /// <summary>
        /// The result is used as a dictionary key in both caches, so overrides must return a
        /// non-null value with stable equality for the same base position.
        /// </summary>
        protected virtual IComparable GetBaseAxisDataValue(IDataPoint dataPoint)
        {
            return null;
        }

        /// <summary>
        /// Determines whether one or more of the key properties
        /// of this series is null indicating that the series is
        /// not ready to be rendered.
        /// </summary>
        protected sealed override bool AreKeyPropertiesNull()
        {
            // The container is not ready to render if it has no children, if any child lacks data,
            // or if axes, zoom canvas or axis ranges are missing.
            if (Series == null || !Series.Any())
            {
                return true;
            }

            foreach (var chartSeries in Series)
            {
                if (chartSeries.DataSeries == null)
                {
                    return true;
                }
            }
            // A NullReferenceException thrown while reading the cached axes or their ranges is
            // taken to mean not ready.
            try
            {
                return CachedXAxis == null || CachedYAxis == null ||
                       RootZoomCanvas == null || CachedXAxis.ActualRange == null ||
                       CachedYAxis.ActualRange == null;
            }
            catch (NullReferenceException)
            {
                return true;
            }
        }
        
        #endregion
        #region Event Handling

        private void OnDataSeriesChanged(object sender, EventArgs e)
        {
            // The container takes its data only through its children, so setting its own
            // DataSeries is rejected right away.
            if (DataSeries != null)
            {
                throw new ArgumentException("A ChartMultipleSeries cannot have a non-null DataSeries. Instead, set the DataSeries of each DependentSeries.");
            }
        }
        
        void OnAxisPropertyChanged(object sender, EventArgs e)
        {
            AssociateSeries();
        }

        /// <summary>
        /// Moves the three collection-level handlers from the old collection to the new one, so a
        /// replaced collection no longer drives this instance.
        /// </summary>
        private void ResubscribeToSeriesEvents(SeriesCollection<IChartSeries> oldSeries,
            SeriesCollection<IChartSeries> newSeries)
        {
            // if we had an old collection, unsubscribe from its events.
            if (oldSeries != null)
            {
                oldSeries.CollectionChanged -= Series_CollectionChanged;
                oldSeries.DataSeriesCollectionChanged -= Series_DataSeriesCollectionChanged;
                oldSeries.SeriesPropertyChangedAggregate -= Series_SeriesPropertyChangedAggregate;
            }

            // subscribe to the events for the new collection.
            if (newSeries != null)
            {
                newSeries.CollectionChanged += Series_CollectionChanged;
                newSeries.DataSeriesCollectionChanged += Series_DataSeriesCollectionChanged;
                newSeries.SeriesPropertyChangedAggregate += Series_SeriesPropertyChangedAggregate;
            }
        }

        void Series_SeriesPropertyChangedAggregate(object sender, PropertyChangedEventArgs e)
        {
            // Property changes from any child are raised again as changes of this instance under
            // the same property name.
            this.OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Called when one of this instance's child series has changed its DataSeries.
        /// </summary>
        /// <param name="sender">The series that has sent the event.</param>
        void Series_DataSeriesCollectionChanged(object sender, EventArgs e)
        {
            // A sender that is not an IChartSingleSeries reaches OnSeriesDataSeriesChanged as
            // null, which only sets the dirty flag.
            OnSeriesDataSeriesChanged(sender as IChartSingleSeries);
            OnDataSeriesCollectionChanged(e);
        }

        /// <summary>
        /// Called when items are added to or removed from the child <see cref="Series"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // If series have been removed, unsubscribe from their events.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                RemoveSeries(e.OldItems.Cast<IChartSeries>());
            }

            // If series have been added, subscribe to their events.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                AddSeries(e.NewItems.Cast<IChartSeries>());
            }

            // If the collection has been cleared, assume that all series have been removed.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // On Reset the old items are not in the event args, so the collection's
                // ShadowedCollection is treated as the removed set.
                RemoveSeries(Series.ShadowedCollection);
            }

            // Every collection change invalidates the container, whatever the action.
            Invalidate();
        }

        /// <summary>
        /// Performs the work burried inside <see cref="Series_CollectionChanged"/> for Added series.
        /// </summary>
        /// <param name="seriesCollection">The series that have been added.</param>
        private void AddSeries(IEnumerable<IChartSeries> seriesCollection)
        {
            // Before we do anything, make sure the series are ok to be added.
            ValidateNewSeries();

            // self-adjust if another series has disappeared.
            AssociateSeries();

            foreach (IChartSeries series in seriesCollection)
            {
                if (series != null)
                {
                    // Null entries are skipped, but they are still passed on to OnSeriesAdded.
                    series.LegendItemsChanged += Series_LegendItemsChanged;
                }
            }

            OnSeriesAdded(seriesCollection);
        }

        private void Series_LegendItemsChanged(object sender, EventArgs e)
        {
            // A legend change in any child is raised as a legend change of the container.
            OnLegendItemsChanged(e);
        }

        /// <summary>
        /// Performs the work burried inside <see cref="Series_CollectionChanged"/> for Removed series.
        /// </summary>
        /// <param name="seriesCollection">The series that have been removed.</param>
        private void RemoveSeries(IEnumerable<IChartSeries> seriesCollection)
        {
            foreach (IChartSeries series in seriesCollection)
            {
                if (series != null)
                {
                    series.LegendItemsChanged -= Series_LegendItemsChanged;

                    // we can't rely on the setters happening when the properties
                    // are shadowed, because the shadowed property is never set.
                    series.YAxis = null;
                    series.XAxis = null;
                }
            }

            // Called after the loop, so the series passed on have already lost their axes and
            // legend handlers.
            OnSeriesRemoved(seriesCollection);
        }

        /// <summary>
        /// Sets the dirty flag, drops all stack offsets and, outside Normal mode, drops the 100%
        /// totals for the base values of the series' new data, then invalidates. A null series or
        /// null data only sets the flag.
        /// </summary>
        protected virtual void OnSeriesDataSeriesChanged(IChartSeries changedSeries)
        {
            DataChangedSinceLastValidation = true;

            if (changedSeries == null || changedSeries.DataSeries == null)
            {
                return;
            }

            // Clear the collection cache when the DataSeries of a
            // series changes.
            PerpendicularOffsets.Clear();

            // 100% totals are only read outside Normal mode, so in Normal mode they are left
            // alone.
            if (StackingMode != StackingMode.Normal)
            {
                RefreshDictionaryForSeries(changedSeries);
            }

            Invalidate();
        }

        /// <summary>
        /// Adding series changes both the stack order and the totals, so offsets are always
        /// cleared. Totals are trimmed only for the base values the added series use.
        /// </summary>
        protected virtual void OnSeriesAdded(IEnumerable<IChartSeries> seriesCollection)
        {
            DataChangedSinceLastValidation = true;

            // Clear the collection cache when a new series is added.
            PerpendicularOffsets.Clear();

            if (StackingMode == StackingMode.Normal)
            {
                return;
            }

            if (seriesCollection != null)
            {
                // Each item is cast to IChartSingleSeries, so added items are expected to
                // implement it.
                foreach (IChartSingleSeries series in seriesCollection)
                {
                    RefreshDictionaryForSeries(series);
                }
            }
        }

        /// <summary>
        /// Mirrors OnSeriesAdded: the totals at the base values of the removed series are dropped
        /// so they no longer include those series.
        /// </summary>
        protected virtual void OnSeriesRemoved(IEnumerable<IChartSeries> seriesCollection)
        {
            DataChangedSinceLastValidation = true;

            // Clear the collection cache when a series is removed.
            PerpendicularOffsets.Clear();

            if (StackingMode == StackingMode.Normal)
            {
                return;
            }

            if (seriesCollection != null)
            {
                foreach (IChartSingleSeries series in seriesCollection)
                {
                    RefreshDictionaryForSeries(series);
                }
            }
        }
        #endregion
        #region Invalidation

        /// <summary>
        /// Invalidate this series including every one of its children.
        /// </summary>
        protected sealed override void InvalidateBase()
        {
            // Validation runs only when data changed since the last pass and DataValidationEnabled
            // is true. Children are invalidated either way.
            if (DataChangedSinceLastValidation && DataValidationEnabled)
            {
                ValidateAllSeries();
            }

            if (Series != null)
            {
                foreach (var series in Series)
                {
                    series.Invalidate();
                }
            }
        }

        /// <summary>
        /// Checks that children can be stacked. In HundredPercent mode no point may be negative.
        /// Each later series that shares at least one base value with the first is compared by the
        /// values found in only one of the two. Such a value may extend the range but may not fall
        /// strictly inside it. Example: first {1,2,3}, range [1,3]. A series {2,3,4} grows the
        /// range to [1,4], while {1,3} throws because 2 lies inside (1,3). Series sharing no base
        /// value are skipped.
        /// </summary>
        public virtual void ValidateAllSeries()
        {
            if (Series != null)
            {
                NoNegativePointsIfOHPStacking();
                if (Series.Count() > 1)
                {
                    var stackableSeries = Series[0] as IStackableChartSeries;
                    var seriesBaseValues = stackableSeries.GetBaseAxisValuesUsed();
                    IRange baseRange = stackableSeries.GetBaseRange();

                    foreach (var currentSeries in Series.Skip(1))
                    {
                        var currentSeriesBaseValues = ((IStackableChartSeries)currentSeries).GetBaseAxisValuesUsed();
                        if (seriesBaseValues.Intersect(currentSeriesBaseValues).Any())
                        {
                            var union =
                                currentSeriesBaseValues.Except(seriesBaseValues).Union
                                    (seriesBaseValues.Except(currentSeriesBaseValues)).ToList();
                            foreach (IComparable value in union)
                            {
                                // The range bounds are converted to the value's own type with the
                                // current culture before comparing, so that CompareTo sees
                                // matching types.
                                if (
                                    (value.CompareTo(Convert.ChangeType(baseRange.Minimum, value.GetType(),
                                                                        Thread.CurrentThread.CurrentCulture)) > 0) &&
                                    (value.CompareTo(Convert.ChangeType(baseRange.Maximum, value.GetType(),
                                                                        Thread.CurrentThread.CurrentCulture)) < 0))
                                {
                                    throw new ArgumentOutOfRangeException("All series don't share the same data point base-axis values, and so we cannot perform stacking in this context.");
                                }
                                // The accepted value widens the reference range and set, so later
                                // series are checked against the combined base values.
                                baseRange.Grow(value);
                                seriesBaseValues.Add(value);
                            }
                        }
                    }
                }
            }
            // The flag is cleared only when no exception is thrown. After a throw it stays true,
            // so the next invalidation validates again.
            DataChangedSinceLastValidation = false;
        }

        protected void NoNegativePointsIfOHPStacking()
        {
            if (StackingMode == StackingMode.HundredPercent)
            {
                foreach (IChartSeries series in Series)
                {
                    // Every child's DataSeries is enumerated directly, so every child must have
                    // data when this mode is active.
                    foreach (IDataPoint dataPoint in series.DataSeries)
                    {
                        if (DataPointAsDouble(dataPoint) < 0)
                        {
                            throw new ArgumentOutOfRangeException("In 100% stacking mode, a data point cannot be negative.");
                        }
                    }
                }
            }
        }
        #endregion
        #region Validation

        public sealed override bool IsDataSeriesValid()
        {
            if (Series == null)
                return false;

            // Valid when there is at least one child and at least one child has a non-null
            // DataSeries. The loop stops at the first child with data.
            var hasData = false;
            foreach (IChartSeries chartSeries in Series)
            {
                hasData = (chartSeries.DataSeries != null);
                if (hasData)
                    break;
            }

            return Series.Any() && hasData;
        }

        public sealed override IDataPoint GetFirstOrDefault()
        {
            // Only the first child is consulted, so an empty first series gives null even when
            // other children have points.
            if (Series != null && Series.Any() && Series[0].DataSeries != null)
            {
                return Series[0].DataSeries.Cast<IDataPoint>().FirstOrDefault();
            }
            return null;
        }

        #endregion
        #region Unused methods

        /// <summary>
        /// The container renders no labels of its own.
        /// </summary>
        protected override void RenderDataLabels()
        {
        }
        #endregion

        /// <summary>
        /// Bar and column layout, series association and new-series validation are left to concrete
        /// subclasses. AssociateSeries is called on axis changes, Series replacement and additions,
        /// and ValidateNewSeries before each addition.
        /// </summary>
        public abstract IList<IBarOrColumnSeries> GetSideBySideSeries(BarSeriesType barSeriesType);
        public abstract IList<IBarOrColumnSeries> GetSideBySideSeries(IBarOrColumnSeries series);
        public abstract double GetSideBySideWidth(IBarOrColumnSeries series);
        public abstract void ResetBarAndColumnCaches();
        public abstract double GetSingleBarWidth(IBarOrColumnSeries series);
        public abstract void AssociateSeries();
        public abstract void ValidateNewSeries();

        #region DependencyProperties
        #region Palette
        /// <summary>
        /// Gets or sets the palette to be used for <see cref="Series"/>
        /// </summary>
        public IPalette Palette
        {
            get { return (IPalette)GetValue(PaletteProperty); }
            set
            {
                SetValue(PaletteProperty, value);
            }
        }

        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(IPalette), typeof(ChartMultipleSeriesBase),
                                        new PropertyMetadata(null, (d, e) => OnPalettePropertyChanged(d, e)));

        /// <summary>
        /// The instance handler runs before PropertyChanged is raised, so listeners see a
        /// collection that already holds the new palette.
        /// </summary>
        private static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartMultipleSeriesBase) d).OnPalettePropertyChanged(e);
            ((ChartMultipleSeriesBase)d).OnPropertyChanged("Palette");
        }

        /// <summary>
        /// Handle changing of palette
        /// </summary>
        /// <param name="e"></param>
        private void OnPalettePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The palette is pushed down to the collection, from which child styles are derived.
            if (Series != null)
                Series.Palette = Palette;
        }
        #endregion

        #region IChartMultipleSeries Members
        /// <summary>
        /// Collection of ChartSeries
        /// </summary>
        public SeriesCollection<IChartSeries> Series
        {
            get { return (SeriesCollection<IChartSeries>)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(SeriesCollection<IChartSeries>), typeof(ChartMultipleSeriesBase),
            new PropertyMetadata(null, (d, e) =>
            {
                ((ChartMultipleSeriesBase)d).OnSeriesPropertyChanged(e);
                ((ChartMultipleSeriesBase)d).OnPropertyChanged("Series");
            }));

        /// <summary>
        /// A new collection gets handlers, the current palette, re-association and an invalidation.
        /// The old collection only loses its handlers.
        /// </summary>
        private void OnSeriesPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ResubscribeToSeriesEvents(e.OldValue as SeriesCollection<IChartSeries>, e.NewValue as SeriesCollection<IChartSeries>);

            if (Series != null)
                Series.Palette = Palette;

            AssociateSeries();
            Invalidate();
        }
        #endregion

        #region StackingMode
        /// <summary>
        /// Gets or sets the <see cref="Dalravia.Charts.StackingMode"/> used to stack any 
        /// <see cref="IStackableChartSeries"/> that are child series of this stacked series.
        /// </summary>
        public StackingMode StackingMode
        {
            get { return (StackingMode)GetValue(StackingModeProperty); }
            set { SetValue(StackingModeProperty, value); }
        }

        public static readonly DependencyProperty StackingModeProperty =
            DependencyProperty.Register("StackingMode", typeof(StackingMode), typeof(ChartMultipleSeriesBase),
                                        new PropertyMetadata(StackingMode.Normal, (d, e) =>
                                            {
                                                ((ChartMultipleSeriesBase)d).OnStackingModePropertyChanged(e);
                                                ((ChartMultipleSeriesBase)d).OnPropertyChanged("StackingMode");
                                            }));

        /// <summary>
        /// A new mode makes both caches invalid, since offsets stack raw values in Normal mode and
        /// percentages otherwise. Validation is also forced because HundredPercent mode adds the
        /// negative-value rule.
        /// </summary>
        private void OnStackingModePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            OneHundredPercentTotals.Clear();
            PerpendicularOffsets.Clear();
            OnDataSeriesCollectionChanged(EventArgs.Empty);

            DataChangedSinceLastValidation = true;
            Invalidate();
        }
        #endregion
        #region DataValidationEnabled
        /// <summary>
        /// Gets or sets the property which indicates if data validation is enabled.
        /// </summary>
        public bool DataValidationEnabled
        {
            // The boxed value is converted with Convert.ToBoolean rather than cast.
            get { return Convert.ToBoolean(GetValue(DataValidationEnabledProperty)); }
            set { SetValue(DataValidationEnabledProperty, value); }
        }

        public static readonly DependencyProperty DataValidationEnabledProperty =
            DependencyProperty.Register("DataValidationEnabled", typeof(bool), typeof(ChartMultipleSeriesBase),
                                        new PropertyMetadata(true, (d, e) => ((ChartMultipleSeriesBase)d).OnPropertyChanged("DataValidationEnabled")));
        #endregion
        #endregion
    }
}
