/*
 * Declares the shared vocabulary of the charting library: numbered option enums for axes, legends,
 * labels, annotations, selection, zooming and streaming, plus the interfaces that series, axes,
 * ranges, behaviours and hit testers implement. Nothing here runs. Each type fixes either a
 * contract or a set of values that other code switches on. Data points carry their values as
 * System.IComparable. IRange grows and validates against such values, and IRangeProvider separates
 * a requested range from an actual one. Behaviours receive pointer, key and gesture callbacks, and
 * AcceptEvent together with AcceptedSources decide which events and sources they take.
 */
namespace Dalravia.Charts {
    /// <summary>
    /// Every enum here pins its members to explicit numbers. Reordering members therefore leaves
    /// integer casts unchanged, while renumbering a member changes what an existing integer maps
    /// to.
    /// </summary>
    public enum BarColumnLabelPosition : int {
        Inside = 0,
        Outside = 1,
    }
    /// <summary>
    /// IOffsetProvider.GetSideBySideSeries takes this enum to select the group of side-by-side bar
    /// or column series.
    /// </summary>
    public enum BarSeriesType : int {
        BarSeries = 0,
        ColumnSeries = 1,
    }
    /// <summary>
    /// Values run consecutively from 0 to 10. Casting an int outside that span yields an unnamed
    /// value rather than an exception, so Enum.IsDefined is needed to reject it.
    /// </summary>
    public enum BuiltinAnnotationMode : int {
        Line = 0,
        VerticalLine = 1,
        VerticalLineWithValue = 2,
        HorizontalLine = 3,
        HorizontalLineWithValue = 4,
        Rectangle = 5,
        Square = 6,
        Ellipse = 7,
        Circle = 8,
        Text = 9,
        Callout = 10,
    }
    public enum BusinessHoursMode : int {
        Daily = 0,
        Weekly = 1,
    }
    public enum DataLabelPosition : int {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3,
    }
    /// <summary>
    /// Each value is the span expressed in multiples of Seconds. For example, Hours is 60 × Minutes
    /// = 3600, Days is 24 × 3600 = 86400, and Weeks is 7 × 86400 = 604800. Spans can therefore be
    /// compared or added as plain numbers.
    /// </summary>
    public enum DateTimeAxisIntervalSpan : long {
        /// <summary>
        /// Undefined is 0, so a default-initialised field of this type holds Undefined.
        /// </summary>
        Undefined = 0L,
        Seconds = 1L,
        FiveSeconds = 5L,
        TenSeconds = 10L,
        Minutes = 60L,
        FiveMinutes = 300L,
        FifteenMinutes = 900L,
        Hours = 3600L,
        FourHours = 14400L,
        EightHours = 28800L,
        Days = 86400L,
        Weeks = 604800L,
        TwoWeeks = 1209600L,
        /// <summary>
        /// Years is 365 × 86400 = 31536000, with no leap day. Months is Years / 12 = 2628000 and
        /// Quarters is 3 × Months = 7884000, so these are fixed averages rather than calendar
        /// lengths.
        /// </summary>
        Months = 2628000L,
        Quarters = 7884000L,
        Years = 31536000L,
        FiveYears = 157680000L,
        TenYears = 315360000L,
        FiftyYears = 1576800000L,
        /// <summary>
        /// HundredYears (3153600000) is the first value above int.MaxValue (2147483647), which is
        /// why the enum is backed by long. Casting these larger members to int overflows.
        /// </summary>
        HundredYears = 3153600000L,
        FiveHundredYears = 15768000000L,
        ThousandYears = 31536000000L,
        FiveThousandYears = 157680000000L,
    }
    public enum DynamicFilterMode : int {
        FilterOnXAxisZoom = 0,
        FilterOnYAxisZoom = 1,
    }
    /// <summary>
    /// The eight members cover inside and outside placement on each of the four sides, with no
    /// centred position.
    /// </summary>
    public enum ExtendedLegendPosition : int {
        LeftOutside = 0,
        LeftInside = 1,
        RightInside = 2,
        RightOutside = 3,
        TopOutside = 4,
        TopInside = 5,
        BottomInside = 6,
        BottomOutside = 7,
    }
    /// <summary>
    /// Undefined is 0, the value a fresh GestureType field holds before any gesture is classified.
    /// </summary>
    public enum GestureType : int {
        Undefined = 0,
        Drag = 1,
        Pinch = 2,
    }
    public enum HitTesterType : int {
        FullArrayImplementation = 0,
        SparseListImplementation = 1,
    }
    public interface IAnnotationFactory {
        IAnnotation CreateAnnotation(IDataPoint initialPoint);
    }
    /// <summary>
    /// AdditionalLabel is handled through four calls: PreRender, Render, Remove and
    /// HideCollidingLabels, each taking the label. UnhideCollidingLabels takes no argument, so it
    /// cannot target only the labels hidden for one particular additional label.
    /// </summary>
    public interface IAxisElementContainer {
        TickProperties TickProperties {
            get;
        }
        LabelProperties LabelProperties {
            get;
        }
        AxisProperties AxisProperties {
            get;
        }
        void MeasureSize(bool widenLabels);
        void UpdateElements(bool forceCollapsed);
        void ResetContainer();
        void ResetMaxSizes();
        void RenderAdditionalLabel(AdditionalLabel label);
        void PreRenderAdditionalLabel(AdditionalLabel label);
        void RemoveAdditionalLabel(AdditionalLabel label);
        void HideCollidingLabels(AdditionalLabel label);
        void UnhideCollidingLabels();
    }
    /// <summary>
    /// The typed variant passes tick values and their render positions as two separate lists. The
    /// two lists are matched only by index, so callers must keep them aligned.
    /// </summary>
    public interface IAxisElementContainer<TComparable> : IAxisElementContainer where TComparable : System.IComparable {
        void ConfigureRendering(System.Collections.Generic.IList<TComparable> tickValues, System.Collections.Generic.IList<double> renderPositions);
        /// <summary>
        /// Minor and major ticks arrive as separate lists, letting an implementation draw them
        /// differently.
        /// </summary>
        void RenderTicks(System.Collections.Generic.IList<TComparable> minorTickValues, System.Collections.Generic.IList<TComparable> majorTickValues);
        void RenderLabels(System.Collections.Generic.IList<TComparable> tickValues);
    }
    /// <summary>
    /// The same data value can be converted to an axis coordinate in either double or float
    /// precision.
    /// </summary>
    public interface IAxisWithAxisValues {
        double GetDataValueAsAxisDouble(System.IComparable dataValue);
        float GetDataValueAsAxisFloat(System.IComparable dataValue);
    }
    /// <summary>
    /// A behaviour is attached with Init and detached with DeInit. In between it receives raw input
    /// callbacks and can be switched off through IsEnabled.
    /// </summary>
    public interface IBehaviour : System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Init hands over the chart, its layout Grid and the Canvas the behaviour draws on. These
        /// are the only references a behaviour is given.
        /// </summary>
        void Init(Chart chart, System.Windows.Controls.Grid layoutRoot, System.Windows.Controls.Canvas behaviourCanvas);
        void DeInit();
        bool IsEnabled {
            get;
            set;
        }
        string Name {
            get;
        }
        /// <summary>
        /// AcceptedSources is an IEventSourceCondition whose Accept method inspects the
        /// IBehaviourEventSource that raised an event.
        /// </summary>
        IEventSourceCondition AcceptedSources {
            get;
            set;
        }
        void PointerDoubleTapped(IBehaviourEventSource sender, PointerEventContext context);
        void PointerEntered(IBehaviourEventSource sender, PointerEventContext context);
        void PointerExited(IBehaviourEventSource sender, PointerEventContext context);
        void PointerMoved(IBehaviourEventSource sender, PointerEventContext context);
        void PointerPressed(IBehaviourEventSource sender, PointerEventContext context);
        void PointerReleased(IBehaviourEventSource sender, PointerEventContext context);
        void PointerWheelChanged(IBehaviourEventSource sender, PointerEventContext context);
        /// <summary>
        /// Capture loss carries only the sender and no PointerEventContext.
        /// </summary>
        void PointerCaptureLost(IBehaviourEventSource sender);
        /// <summary>
        /// Key callbacks receive no IBehaviourEventSource, unlike pointer and gesture callbacks.
        /// The arguments therefore do not say which source a key event came from.
        /// </summary>
        void KeyDown(KeyEventContext context);
        void KeyUp(KeyEventContext context);
        void GestureStarted(IBehaviourEventSource sender, GestureEventContext context);
        void GestureStarting(IBehaviourEventSource sender, GestureEventContext context);
        void GestureInertiaStarting(IBehaviourEventSource sender, GestureEventContext context);
        void GestureInProgress(IBehaviourEventSource sender, GestureEventContext context);
        void GestureEnded(IBehaviourEventSource sender, GestureEventContext context);
        void BehaviourCanvasSizeChanged(IBehaviourEventSource sender, System.Windows.SizeChangedEventArgs e);
        /// <summary>
        /// This has the same signature as IBehaviourActivator.AcceptEvent, but IBehaviour does not
        /// inherit that interface. A behaviour is not usable as an activator unless it also
        /// declares it.
        /// </summary>
        bool AcceptEvent(IEventContext context);
        void CancelOperation();
    }
    public interface IBehaviourActivator {
        bool AcceptEvent(IEventContext context);
    }
    /// <summary>
    /// BehaviourEventSourceCategory reports which SourceType raised an event: the plot area or one
    /// of the four primary or secondary axes. Conditions can filter on that category.
    /// </summary>
    public interface IBehaviourEventSource {
        System.Windows.Controls.Canvas BehaviourCanvas {
            get;
        }
        System.Windows.FrameworkElement EventSourceContainer {
            get;
        }
        SourceType BehaviourEventSourceCategory {
            get;
        }

    }
    /// <summary>
    /// Series and Palette are both settable, so an implementation may need to re-run
    /// AssociateSeries after either is replaced.
    /// </summary>
    public interface IChartMultipleSeries {
        SeriesCollection<IChartSeries> Series {
            get;
            set;
        }
        void AssociateSeries();
        IPalette Palette {
            get;
            set;
        }

    }
    /// <summary>
    /// ChartSeries is a settable back-reference from a data series to the chart series displaying
    /// it. IEnumerable and INotifyCollectionChanged already come through IDataSeries, so listing
    /// them again adds no members.
    /// </summary>
    public interface IChartSeriesAwareDataSeries : IDataSeries, System.Collections.IEnumerable, System.Collections.Specialized.INotifyCollectionChanged {
        IChartSeries ChartSeries {
            get;
            set;
        }

    }
    /// <summary>
    /// XRange and YRange are read-only here. SelectBaseAxis and SelectPerpendicularAxis return the
    /// axes, typed IAxisCommon, against which a series is laid out.
    /// </summary>
    public interface IChartSeriesCommon : System.ComponentModel.INotifyPropertyChanged, Dalravia.Charts.Primitives.IInvalidatable, Dalravia.Charts.Primitives.IRenderElementOwner {
        IRange XRange {
            get;
        }
        IRange YRange {
            get;
        }
        /// <summary>
        /// The event uses the plain EventArgs type, so handlers learn only that the collection
        /// changed, not what changed.
        /// </summary>
        event System.EventHandler<System.EventArgs> DataSeriesCollectionChanged;
        System.Windows.Style NormalStyle {
            get;
            set;
        }
        bool IsDisplayedOnLegend {
            get;
            set;
        }
        bool IsDataSeriesValid();
        void Init();
        void DeInit();
        IAxisCommon SelectBaseAxis();
        IAxisCommon SelectPerpendicularAxis();
    }
    /// <summary>
    /// Range bounds are exposed as IComparable, so callers must compare them through CompareTo
    /// rather than arithmetic.
    /// </summary>
    internal interface IChartSeriesMinMaxRanges {
        System.IComparable XRangeMinimum {
            get;
        }
        System.IComparable XRangeMaximum {
            get;
        }
        System.IComparable YRangeMinimum {
            get;
        }
        System.IComparable YRangeMaximum {
            get;
        }

    }
    /// <summary>
    /// The TypeConverter attribute lets a string value assigned to a property of this type be
    /// converted by StringToChartSeriesProviderConverter.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(Dalravia.Charts.Primitives.StringToChartSeriesProviderConverter))]
    public interface IChartSeriesProvider {
        IChartSeries CreateSeries(object targetParent, object boundObject);
    }
    /// <summary>
    /// Both conversion directions take the same lower and upper visible bounds, so a colour depends
    /// on where the value sits within the current visible span, not on the value alone.
    /// </summary>
    public interface IColorMap : System.ComponentModel.INotifyPropertyChanged {
        void Init();
        void DeInit();
        System.Windows.Media.Color GetDataValueAsColor(double dataValue, double lowerVisibleBound, double upperVisibleBound);
        double GetColorAsDataValue(System.Windows.Media.Color color, double lowerVisibleBound, double upperVisibleBound);
    }
    public interface IContourRenderer {
        /// <summary>
        /// Contours are not returned. They are delivered segment by segment through the
        /// LineRenderingDelegate, each call carrying two endpoints and the z value of the contour
        /// they belong to.
        /// </summary>
        void RenderContours(double[,] d, double[] x, double[] y, double[] z, LineRenderingDelegate renderer);
    }
    /// <summary>
    /// ZoomPending is settable alongside ShowDataLabels and LabelFormatString, letting label layout
    /// be deferred while a zoom is in progress.
    /// </summary>
    public interface IDataLabelAware {
        bool ShowDataLabels {
            get;
            set;
        }
        bool ZoomPending {
            get;
            set;
        }
        string LabelFormatString {
            get;
            set;
        }
        System.Collections.Generic.IList<DataLabel> GetOrAddDataLabels(IDataPoint dataPoint);
        System.Collections.Generic.IList<DataLabel> InitializeDataLabels(IDataPoint dataPoint);
        System.Collections.Generic.IEnumerable<DataLabel> GetDataLabels();
        /// <summary>
        /// The formatting call receives both axes and a format string, so the label text can depend
        /// on axis value formats as well as the point.
        /// </summary>
        string GetDataLabelString(IAxisCommon xAxis, IAxisCommon yAxis, IDataPoint dataPoint, string formatString);
        void SpecializeLabel(IDataPoint dataPoint);
        void StyleDataLabel(IDataPoint dataPoint, int index);
        void AddDataLabelToRootZoomCanvas(IDataPoint dataPoint);
        void LayoutDataLabel(IDataPoint dataPoint);
    }
    /// <summary>
    /// Every value is an IComparable, and arbitrary fields can be reached through the object
    /// indexer. Model exposes the underlying object behind the point.
    /// </summary>
    public interface IDataPoint {
        System.IComparable this[object indexer] {
            get;
        }
        System.IComparable X {
            get;
        }
        System.IComparable Y {
            get;
        }
        /// <summary>
        /// YValueMaximum and YValueMinimum sit beside Y, allowing one point to carry a vertical
        /// span as well as a single value.
        /// </summary>
        System.IComparable YValueMaximum {
            get;
        }
        System.IComparable YValueMinimum {
            get;
        }
        object Model {
            get;
        }

    }
    /// <summary>
    /// Z is added for three-dimensional data while keeping X and Y from IDataPoint.
    /// </summary>
    public interface IDataPoint3D : IDataPoint {
        System.IComparable Z {
            get;
        }

    }
    /// <summary>
    /// As with IChartSeriesProvider, string values are converted through the attached
    /// StringToDataSeriesConverter.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(Dalravia.Charts.Primitives.StringToDataSeriesConverter))]
    public interface IDataSeries : System.Collections.IEnumerable, System.Collections.Specialized.INotifyCollectionChanged {
        string Title {
            get;
            set;
        }
        /// <summary>
        /// The overload with a Comparison lets the caller choose how points are ordered for
        /// searching.
        /// </summary>
        Dalravia.Charts.Primitives.ISearchableSeries GetSearchableSeries();
        Dalravia.Charts.Primitives.ISearchableSeries GetSearchableSeries(System.Comparison<IDataPoint> comparisonMethod);
    }
    public interface IDependentChartSeries {
        SeriesCollection<IChartSeries> ChartSeriesCollection {
            get;
            set;
        }

    }
    /// <summary>
    /// Time is split into included and excluded stretches. The four methods test a single instant,
    /// measure included time between two instants, step forward by an amount of included time, and
    /// snap to the nearest included instant.
    /// </summary>
    public interface IDiscontinuityProvider {
        bool IsIncluded(System.DateTime dateTime);
        System.TimeSpan GetIncludedTimeBetween(System.DateTime startDateTime, System.DateTime endDateTime);
        System.DateTime AddIncludedTime(System.DateTime startDateTime, System.TimeSpan includedTime);
        /// <summary>
        /// The forward flag chooses whether snapping searches later or earlier instants.
        /// </summary>
        System.DateTime FindNearestIncludedDate(System.DateTime dateTime, bool forward);
        /// <summary>
        /// ValueConversionChanged tells listeners that earlier conversions between dates and
        /// included time may no longer hold.
        /// </summary>
        event ValueConversionChangedHandler ValueConversionChanged;
    }
    /// <summary>
    /// CacheSize is settable, so the cache bound can be tuned per provider.
    /// </summary>
    public interface IDiscontinuityProviderWithCache : IDiscontinuityProvider {
        int CacheSize {
            get;
            set;
        }

    }
    /// <summary>
    /// One context object can be viewed as a pointer, key or gesture context, letting AcceptEvent
    /// take a single parameter type for all three kinds.
    /// </summary>
    public interface IEventContext {
        PointerEventContext AsPointerEventContext();
        KeyEventContext AsKeyEventContext();
        GestureEventContext AsGestureEventContext();
    }
    public interface IEventSourceCondition {
        bool Accept(IBehaviourEventSource source);
    }
    /// <summary>
    /// Coordinates are integers bounded by Width and Height. General hit testing and per-data-point
    /// hit testing can be toggled independently.
    /// </summary>
    public interface IHitTester {
        int Width {
            get;
        }
        int Height {
            get;
        }
        bool IsGeneralHitTestingEnabled {
            get;
            set;
        }
        bool IsPerDataPointHitTestingEnabled {
            get;
            set;
        }
        IDataPoint GetDataPoint(int x, int y);
        bool IsHit(int x, int y);
        /// <summary>
        /// Omitting the optional arguments marks the pixel as hit with no data point. Passing hit
        /// as false clears it.
        /// </summary>
        void SetHitPoint(int x, int y, IDataPoint dp = null, bool hit = true);
        /// <summary>
        /// The list overload takes x and y coordinates as two parallel lists, so both must have
        /// matching lengths.
        /// </summary>
        void SetHitPoint(System.Collections.Generic.IList<int> xs, System.Collections.Generic.IList<int> ys, IDataPoint dp = null, bool hit = true);
        void Compress();
    }
    public interface ILegendItemProvider {
        System.Collections.Generic.IEnumerable<LegendItem> GetLegendItems();
        /// <summary>
        /// LegendItemsChanged carries plain EventArgs, so listeners must call GetLegendItems again
        /// to see the new items.
        /// </summary>
        event System.EventHandler<System.EventArgs> LegendItemsChanged;
    }
    public interface ILicensed {
        string ValidationKey {
            get;
            set;
        }

    }
    public interface INotifyPropertyChangedRelayer {
        event PropertyChangedRelayerEventHandler PropertyChangedRelay;
    }
    /// <summary>
    /// X and Y are redeclared with setters, hiding the getter-only IDataPoint versions. A single
    /// public IComparable X { get; set; } on a class satisfies both interfaces.
    /// </summary>
    public interface IObservableDataPoint : IDataPoint, System.ComponentModel.INotifyPropertyChanged {
        System.IComparable X {
            get;
            set;
        }
        System.IComparable Y {
            get;
            set;
        }

    }
    public interface IOffsetProvider {
        double GetBaseAxisOffsetForDataPoint(IChartSeries series);
        /// <summary>
        /// includePoint and withZoom default to false, so callers get that behaviour unless they
        /// opt in.
        /// </summary>
        double GetPerpendicularAxisOffsetForDataPoint(IChartSeries series, IDataPoint dataPoint, bool includePoint = false, bool withZoom = false);
        System.Windows.Media.PathGeometry GetBaseAxisOffsetGeometry(IChartSeries series);
        System.Windows.Media.PathGeometry GetPerpendicularAxisOffsetGeometry(IChartSeries series);
        SeriesCollection<IChartSeries> GetSeries();
        /// <summary>
        /// Side-by-side series can be looked up either by bar type or from one member series.
        /// </summary>
        System.Collections.Generic.IList<IBarOrColumnSeries> GetSideBySideSeries(BarSeriesType barSeriesType);
        System.Collections.Generic.IList<IBarOrColumnSeries> GetSideBySideSeries(IBarOrColumnSeries series);
        double GetSideBySideWidth(IBarOrColumnSeries series);
        double GetSingleBarWidth(IBarOrColumnSeries series);
        void ResetBarAndColumnCaches();
    }
    /// <summary>
    /// T is limited to FrameworkElement, so PointRendered hands out the WPF element created for
    /// each point.
    /// </summary>
    public interface IPointRenderingSeries<T> where T : System.Windows.FrameworkElement {
        event System.EventHandler<PointRenderedEventArgs<T>> PointRendered;
    }
    /// <summary>
    /// XAxis and YAxis here are IRadialAxis, while IAxisAware uses IAxis under the same names. A
    /// class implementing both must implement one pair explicitly.
    /// </summary>
    public interface IRadialAxisAware {
        IRadialAxis XAxis {
            get;
            set;
        }
        IRadialAxis YAxis {
            get;
            set;
        }

    }
    /// <summary>
    /// Bounds are IComparable and settable. Grow widens the range by a value, another range or a
    /// factor, and growByFactor can widen only the minimum, only the maximum, or both.
    /// </summary>
    public interface IRange : System.ComponentModel.INotifyPropertyChanged {
        System.IComparable Maximum {
            get;
            set;
        }
        System.IComparable Minimum {
            get;
            set;
        }
        void Grow(System.IComparable value);
        void GrowByFactor(double factor, bool growMinimum, bool growMaximum);
        void GrowByRange(IRange range);
        bool IsValueValid(System.IComparable value);
        /// <summary>
        /// IsValid checks the range itself, while IsValueValid checks a single value against it.
        /// </summary>
        bool IsValid {
            get;
        }

    }
    /// <summary>
    /// Range is the settable requested range. ActualRange is read-only and is changed only through
    /// SetActualRange or GrowActualRange, and CreateRange produces a fresh range object.
    /// </summary>
    public interface IRangeProvider {
        IRange Range {
            get;
            set;
        }
        IRange ActualRange {
            get;
        }
        void SetActualRange(IRange range);
        IRange CreateRange();
        void GrowActualRange();
    }
    /// <summary>
    /// The typed Minimum and Maximum hide the IComparable ones from IRange. Unless T is IComparable
    /// itself, an implementing class must implement one pair explicitly, since properties cannot
    /// differ only by type.
    /// </summary>
    public interface IRange<T> : IRange, System.ComponentModel.INotifyPropertyChanged where T : System.IComparable {
        T Maximum {
            get;
            set;
        }
        T Minimum {
            get;
            set;
        }
        void Grow(T value);
        bool IsValueValid(T value);
    }
    /// <summary>
    /// Lengths are measured along and across the axis, and the methods turn positions into points
    /// and test whether an element of a given size fits.
    /// </summary>
    public interface IRenderManager {
        double ParallelLength {
            get;
            set;
        }
        double PerpendicularLength {
            get;
            set;
        }
        System.Windows.Point GetTickPoint(double size, double position);
        System.Windows.Point GetLabelPoint(AxisLabel label);
        System.Windows.Size MeasurePanelSize();
        bool CanDisplayElementWithoutZoom(double renderPosition, double elementSize);
        /// <summary>
        /// The zoom-aware test takes the current Zoom in addition to the position and size.
        /// </summary>
        bool CanDisplayElementWithZoom(double renderPosition, double elementSize, Zoom zoom);
        bool DisplayLastPositionedLabel();
    }
    /// <summary>
    /// SelectionMode here resolves to the enum in this namespace. Code that also imports
    /// System.Windows.Controls has to qualify the name, because that namespace has a SelectionMode
    /// of its own.
    /// </summary>
    public interface ISelectable {
        bool IsSelected {
            get;
            set;
        }
        bool IsHighlighted {
            get;
            set;
        }
        bool HighlightingEnabled {
            get;
            set;
        }
        SelectionMode SelectionMode {
            get;
            set;
        }
        object SelectedItem {
            get;
            set;
        }
        System.Collections.ObjectModel.ObservableCollection<object> SelectedItems {
            get;
        }
        event System.Windows.Controls.SelectionChangedEventHandler SelectionChanged;
    }
    public interface IStackedOffsetProvider : IOffsetProvider {
        StackingMode StackingMode {
            get;
            set;
        }
        /// <summary>
        /// The proportion is looked up per data point, and StackingMode selects between normal and
        /// 100% stacking.
        /// </summary>
        double GetOneHundredPercentProportion(IDataPoint dataPoint);
    }
    /// <summary>
    /// Points are added one at a time with AddToSample and discarded with ClearSample.
    /// CurrentSampleSize counts them, and SampledPoints exposes the result once IsValid holds.
    /// </summary>
    public interface IStatisticalAlgorithm {
        bool IsValid {
            get;
        }
        int NumberOfSampledPointsPerSample {
            get;
        }
        System.Collections.Generic.IEnumerable<IDataPoint> SampledPoints {
            get;
        }
        int CurrentSampleSize {
            get;
        }
        void AddToSample(IDataPoint sample);
        void ClearSample();
    }
    public interface IStyleProvider {
        System.Windows.Style GetStylesForColour(System.Windows.Media.Color color, System.Windows.Style style);
    }
    public enum LegendOrdering : int {
        Normal = 0,
        Reversed = 1,
        Alphabetical = 2,
    }
    /// <summary>
    /// There are sixteen positions, eight outside and eight inside the plot. Middle rows have only
    /// left and right entries. The Description strings are readable through DescriptionAttribute
    /// for display.
    /// </summary>
    public enum LegendPosition : int {
        [System.ComponentModel.Description("Outside Top Left")]
        OutsideTopLeft = 0,
        [System.ComponentModel.Description("Outside Top Center")]
        OutsideTopCenter = 1,
        [System.ComponentModel.Description("Outside Top Right")]
        OutsideTopRight = 2,
        [System.ComponentModel.Description("Outside Middle Left")]
        OutsideMiddleLeft = 3,
        [System.ComponentModel.Description("Outside Middle Right")]
        OutsideMiddleRight = 4,
        [System.ComponentModel.Description("Outside Bottom Left")]
        OutsideBottomLeft = 5,
        [System.ComponentModel.Description("Outside Bottom Center")]
        OutsideBottomCenter = 6,
        [System.ComponentModel.Description("Outside Bottom Right")]
        OutsideBottomRight = 7,
        [System.ComponentModel.Description("Inside Top Left")]
        InsideTopLeft = 8,
        [System.ComponentModel.Description("Inside Top Center")]
        InsideTopCenter = 9,
        [System.ComponentModel.Description("Inside Top Right")]
        InsideTopRight = 10,
        [System.ComponentModel.Description("Inside Middle Left")]
        InsideMiddleLeft = 11,
        [System.ComponentModel.Description("Inside Middle Right")]
        InsideMiddleRight = 12,
        [System.ComponentModel.Description("Inside Bottom Left")]
        InsideBottomLeft = 13,
        [System.ComponentModel.Description("Inside Bottom Center")]
        InsideBottomCenter = 14,
        [System.ComponentModel.Description("Inside Bottom Right")]
        InsideBottomRight = 15,
    }
    public enum LicenseExceptionType : int {
        Expired = 0,
        Invalid = 1,
        Missing = 2,
    }
    /// <summary>
    /// Each call describes one line segment from (x1, y1) to (x2, y2) at level z.
    /// </summary>
    public delegate void LineRenderingDelegate(double x1, double y1, double x2, double y2, double z);
    /// <summary>
    /// Skip is 0 and therefore the default for an unset field.
    /// </summary>
    public enum NullHandlingMode : int {
        Skip = 0,
        Gap = 1,
        Styled = 2,
    }
    public enum PieChartSelectionMode : int {
        None = 0,
        Single = 1,
        Multiple = 2,
    }
    /// <summary>
    /// None is 0, so an unset field means no predefined map.
    /// </summary>
    public enum PredefinedColorMap : int {
        None = 0,
        Autumn = 1,
        Bone = 2,
        Cool = 3,
        Copper = 4,
        Grey = 5,
        Hot = 6,
        Hsv = 7,
        Jet = 8,
        Ocean = 9,
        Pink = 10,
        Rainbow = 11,
        Spring = 12,
        Summer = 13,
        Winter = 14,
    }
    public delegate void PropertyChangedRelayerEventHandler(object sender, PropertyChangedRelayerEventArgs e);
    public enum RadialAxisEventEnumeration : int {
        ActualRangeLimitsChanged = 0,
    }
    public enum RadialChartDrawingMode : int {
        Straight = 0,
        Circular = 1,
    }
    public enum RulerSide : int {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
    }
    /// <summary>
    /// Series is a separate mode from point selection rather than a larger point count.
    /// </summary>
    public enum SelectionMode : int {
        None = 0,
        SinglePoint = 1,
        MultiplePoints = 2,
        Series = 3,
    }
    /// <summary>
    /// Negative is 2, not -1, so casting a Sign to int does not give the mathematical sign.
    /// </summary>
    internal enum Sign : int {
        Zero = 0,
        Positive = 1,
        Negative = 2,
    }
    /// <summary>
    /// Unspecified is 0 and therefore the default.
    /// </summary>
    public enum SortOrder : int {
        Unspecified = 0,
        Ascending = 1,
        Descending = 2,
    }
    /// <summary>
    /// These values are the categories reported by
    /// IBehaviourEventSource.BehaviourEventSourceCategory.
    /// </summary>
    public enum SourceType : int {
        [System.ComponentModel.Description("Plot Area")]
        PlotArea = 0,
        [System.ComponentModel.Description("Primary Vertical Axis")]
        PrimaryVerticalAxis = 1,
        [System.ComponentModel.Description("Primary Horizontal Axis")]
        PrimaryHorizontalAxis = 2,
        [System.ComponentModel.Description("Secondary Vertical Axis")]
        SecondaryVerticalAxis = 3,
        [System.ComponentModel.Description("Secondary Horizontal Axis")]
        SecondaryHorizontalAxis = 4,
    }
    /// <summary>
    /// Normal is 0 and is what an unset field holds.
    /// </summary>
    public enum StackingMode : int {
        [System.ComponentModel.Description("Normal Mode")]
        Normal = 0,
        [System.ComponentModel.Description("100% Mode")]
        HundredPercent = 1,
    }
    /// <summary>
    /// StreamingOnXAndY is 3, equal to StreamingOnX | StreamingOnY, although the enum has no Flags
    /// attribute. A bitwise test for StreamingOnX matches both members, while an equality test
    /// matches only one.
    /// </summary>
    public enum StreamingMode : int {
        None = 0,
        StreamingOnX = 1,
        StreamingOnY = 2,
        StreamingOnXAndY = 3,
    }
    public enum StylingMode : int {
        [System.ComponentModel.Description("Per Series Styling")]
        PerSeries = 0,
        [System.ComponentModel.Description("Per Point Styling")]
        PerPoint = 1,
    }
    /// <summary>
    /// The delegate is internal, so only code inside this assembly can raise or handle dragging
    /// toggles.
    /// </summary>
    internal delegate void ToggleDragging(object sender, ToggleDraggingArgs e);
    public enum TrackingPointPattern : int {
        LineOnX = 0,
        LineOnY = 1,
    }
    public enum TrackingSnapPattern : int {
        SnapByValue = 0,
        SnapByPosition = 1,
    }
    /// <summary>
    /// Providers raise this delegate through IDiscontinuityProvider.ValueConversionChanged.
    /// </summary>
    public delegate void ValueConversionChangedHandler(object sender, System.EventArgs e);
    public enum ZoomMode : int {
        [System.ComponentModel.Description("Mouse Drag")]
        MouseDrag = 0,
        [System.ComponentModel.Description("Mouse Wheel")]
        MouseWheel = 1,
        [System.ComponentModel.Description("Mouse Drag and Wheel")]
        MouseDragAndWheel = 2,
    }
}
namespace Dalravia.Charts.Primitives {
    /// <summary>
    /// Z is present alongside X and Y for three-dimensional axes.
    /// </summary>
    public enum AxisDirection : int {
        X = 0,
        Y = 1,
        Z = 2,
    }
    /// <summary>
    /// SelectedHighlighted is 3, equal to Selected | Highlighted, so bitwise tests on this enum
    /// also match the combined state.
    /// </summary>
    public enum ElementState : int {
        Normal = 0,
        Highlighted = 1,
        Selected = 2,
        SelectedHighlighted = 3,
    }
    public interface IAxisAware {
        IAxis XAxis {
            get;
            set;
        }
        IAxis YAxis {
            get;
            set;
        }

    }
    /// <summary>
    /// IsSelected and IsHighlighted share names and types with ISelectable, so a class implementing
    /// both interfaces can use one property for each.
    /// </summary>
    public interface IInteractable {
        bool IsSelected {
            get;
            set;
        }
        bool IsHighlighted {
            get;
            set;
        }
        bool IsInteractionEnabled {
            get;
            set;
        }

    }
}
