/*
 * Draws box plot points in an XY chart. Each data point's X, Maximum, Minimum, UpperQuartile,
 * LowerQuartile and optional Median values are mapped to render positions and turned into path
 * figures: a closed box, an optional median line, whisker lines and optional feet. Two drawing
 * routes share GetPathFigures. BuildFastPathGeometry packs all points but the last into one shared
 * Path and puts the last point in its own Path, while GetPathGeometry builds one point at a time.
 * Width fractions trigger Invalidate when changed, and the point brush and style properties are
 * merged by ResolveStyles into the single "PointStyle" entry that StylePoint and
 * StyleFastPathElements apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dalravia.Charts.Primitives;
using Dalravia.CodeGen;
using System.Windows.Shapes;

namespace Dalravia.Charts
{
    /// <summary>
    /// Defines a Box Plot series in a XYDataChart. This must be supplied with an IDataSeries implementing the IMultiValueDataSeries interface.
    /// </summary>
    [InheritsPropertyChangedMember]
    [DependencyPropertyDecl("BoxWidthFraction", "double", 0.6, "Gets or sets the enforced width of the body of each box plot point, as a fraction of the calculated width. If this is not set, the width is calculated automatically.")]
    [DependencyPropertyDecl("WhiskerWidthFraction", "double", 0.3, "Gets or sets the enforced width of the whiskers' 'feet' for each box plot point, as a fraction of the calculated width, if ShowFeet is set to true. If this is not set, the width is calculated automatically.")]
    [DependencyPropertyDecl("PointStyle", "Style", null, "Gets or sets the style to be used on the points of the series. The Style should have a TargetType of Path. Fill, Stroke and StrokeThickness setters should not be defined in this style when using the default palette, as they will be overridden by the PointFill, PointStroke and PointStrokeThickness dependency properties defined in this palette.")]
    [DependencyPropertyDecl("PointStroke", "Brush", null, "Gets or sets the stroke to be used on the points of the series")]
    [DependencyPropertyDecl("PointStrokeThickness", "double", 1.0, "Gets or sets the stroke thickness to be used on the points of the series")]
    [DependencyPropertyDecl("PointFill", "Brush", null, "Gets or sets the fill to be used on the points of the series")]
    public class BoxPlotSeries : MultiValueWithFastPathSeriesBase, IPointRenderingSeries<Path>, INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the Maximum property.
        /// </summary>
        public static readonly string Maximum = "Maximum";

        /// <summary>
        /// Name of the LowerQuartile property.
        /// </summary>
        public static readonly string LowerQuartile = "LowerQuartile";

        /// <summary>
        /// Name of the UpperQuartile property.
        /// </summary>
        public static readonly string UpperQuartile = "UpperQuartile";

        /// <summary>
        /// Name of the Median property.
        /// </summary>
        public static readonly string Median = "Median";

        /// <summary>
        /// Name of the Minimum property.
        /// </summary>
        public static readonly string Minimum = "Minimum";

        /// <summary>
        /// Name of the Points property.
        /// </summary>
        public static readonly string Points = "Points";

        /// <summary>
        /// Identifies the BoxWidthFraction dependency property.
        /// </summary>
        public static readonly DependencyProperty BoxWidthFractionProperty = DependencyProperty.Register("BoxWidthFraction", typeof(double), typeof(BoxPlotSeries), new PropertyMetadata(0.6, OnBoxWidthFractionPropertyChanged));

        /// <summary>
        /// Identifies the WhiskerWidthFraction dependency property.
        /// </summary>
        public static readonly DependencyProperty WhiskerWidthFractionProperty = DependencyProperty.Register("WhiskerWidthFraction", typeof(double), typeof(BoxPlotSeries), new PropertyMetadata(0.3, OnWhiskerWidthFractionPropertyChanged));

        /// <summary>
        /// Identifies the PointStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty PointStyleProperty = DependencyProperty.Register("PointStyle", typeof(Style), typeof(BoxPlotSeries), new PropertyMetadata(null, OnPointStylePropertyChanged));

        /// <summary>
        /// Identifies the PointStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty PointStrokeProperty = DependencyProperty.Register("PointStroke", typeof(Brush), typeof(BoxPlotSeries), new PropertyMetadata(null, OnPointStrokePropertyChanged));

        /// <summary>
        /// Identifies the PointStrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty PointStrokeThicknessProperty = DependencyProperty.Register("PointStrokeThickness", typeof(double), typeof(BoxPlotSeries), new PropertyMetadata(1.0, OnPointStrokeThicknessPropertyChanged));

        /// <summary>
        /// Identifies the PointFill dependency property.
        /// </summary>
        public static readonly DependencyProperty PointFillProperty = DependencyProperty.Register("PointFill", typeof(Brush), typeof(BoxPlotSeries), new PropertyMetadata(null, OnPointFillPropertyChanged));

        /// <summary>
        /// Fired when a point on the chart has been rendered. This happens when a point loads into the chart
        /// </summary>
        public event EventHandler<PointRenderedEventArgs<Path>> PointRendered;

        /// <summary>
        /// Creates a new instance of a BoxPlotSeries object.
        /// </summary>
        public BoxPlotSeries()
        {
            // Makes the default style lookup use the BoxPlotSeries type key rather than the base
            // class key.
            DefaultStyleKey = typeof(BoxPlotSeries);
        }

        /// <summary>
        /// Gets or sets the enforced width of the body of each box plot point, as a fraction of the calculated width.
        /// </summary>
        public double BoxWidthFraction
        {
            // The fraction scales SuggestedPointWidth. With 0.6 and a suggested width of 40,
            // GetMainBodyFigure uses a half width of 0.6 * 40 / 2 = 12, so the box spans x - 12 to
            // x + 12, which is 24 pixels.
            get { return (double)GetValue(BoxWidthFractionProperty); }
            set { SetValue(BoxWidthFractionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the enforced width of the whiskers' 'feet' for each box plot point, as a fraction of the calculated width.
        /// </summary>
        public double WhiskerWidthFraction
        {
            // A value of exactly 0 makes GetPathFigures skip the feet entirely. With 0.3 and a
            // suggested width of 40, each foot runs from x - 6 to x + 6 after snapping.
            get { return (double)GetValue(WhiskerWidthFractionProperty); }
            set { SetValue(WhiskerWidthFractionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style to be used on the points of the series.
        /// </summary>
        public Style PointStyle
        {
            // Fill, Stroke and StrokeThickness setters in this style are checked against
            // PointFill, PointStroke and PointStrokeThickness by CheckForStyleConflict whenever
            // any of the four changes.
            get { return (Style)GetValue(PointStyleProperty); }
            set { SetValue(PointStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke to be used on the points of the series
        /// </summary>
        public Brush PointStroke
        {
            get { return (Brush)GetValue(PointStrokeProperty); }
            set { SetValue(PointStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness to be used on the points of the series
        /// </summary>
        public double PointStrokeThickness
        {
            get { return (double)GetValue(PointStrokeThicknessProperty); }
            set { SetValue(PointStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill to be used on the points of the series
        /// </summary>
        public Brush PointFill
        {
            get { return (Brush)GetValue(PointFillProperty); }
            set { SetValue(PointFillProperty, value); }
        }

        /// <summary>
        /// The static callback forwards to the instance handler of the same name and then raises
        /// PropertyChanged under the property name. The later per-property callbacks follow the
        /// same two-step pattern.
        /// </summary>
        private static void OnBoxWidthFractionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxPlotSeries series = d as BoxPlotSeries;
            series.OnBoxWidthFractionPropertyChanged(e);
            series.OnPropertyChanged("BoxWidthFraction");
        }

        /// <summary>
        /// A width change alters geometry rather than style, so the whole series is invalidated to
        /// rebuild its figures.
        /// </summary>
        private void OnBoxWidthFractionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            Invalidate();
        }

        private static void OnWhiskerWidthFractionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxPlotSeries series = d as BoxPlotSeries;
            series.OnWhiskerWidthFractionPropertyChanged(e);
            series.OnPropertyChanged("WhiskerWidthFraction");
        }

        private void OnWhiskerWidthFractionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The feet size is read fresh in GetFeetLines, so invalidating is enough for the new
            // fraction to take effect.
            Invalidate();
        }

        private static void OnPointStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxPlotSeries series = d as BoxPlotSeries;
            series.OnPointStylePropertyChanged(e);
            series.OnPropertyChanged("PointStyle");
        }

        /// <summary>
        /// Every style-related property change runs the conflict check first. It then passes its
        /// own property identifier to the base handler, so the base knows which style input
        /// changed.
        /// </summary>
        private void OnPointStylePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            CheckForStyleConflict();
            OnCustomStyleDependencyPropertyChanged(PointStyleProperty);
        }

        private static void OnPointStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxPlotSeries series = d as BoxPlotSeries;
            series.OnPointStrokePropertyChanged(e);
            series.OnPropertyChanged("PointStroke");
        }

        private void OnPointStrokePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            CheckForStyleConflict();
            OnCustomStyleDependencyPropertyChanged(PointStrokeProperty);
        }

        private static void OnPointStrokeThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxPlotSeries series = d as BoxPlotSeries;
            series.OnPointStrokeThicknessPropertyChanged(e);
            series.OnPropertyChanged("PointStrokeThickness");
        }

        private void OnPointStrokeThicknessPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            CheckForStyleConflict();
            OnCustomStyleDependencyPropertyChanged(PointStrokeThicknessProperty);
        }

        private static void OnPointFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxPlotSeries series = d as BoxPlotSeries;
            series.OnPointFillPropertyChanged(e);
            series.OnPropertyChanged("PointFill");
        }

        private void OnPointFillPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            CheckForStyleConflict();
            OnCustomStyleDependencyPropertyChanged(PointFillProperty);
        }

        /// <summary>
        /// Checks whether the rendered version of the usual data points can be drawn without exceptions.
        /// Currently, only dependent-axis data values are checked. Independent-axis data values are not checked because 
        /// currently the datapointcollection may get collapsed before this check happens, and this lost information.
        /// </summary>
        /// <param name="dataPoint">The point to be tested.</param>
        /// <returns>True if the point can be rendered, otherwise false.</returns>
        protected override bool IsPointRenderableInternal(IDataPoint dataPoint)
        {
            // Yields false while either cached axis is still null. X is tested on the X axis and
            // the four required values on the Y axis. Median is optional: a null median passes,
            // and only a non-null one has to be renderable.
            if (dataPoint == null ||
                CachedXAxis == null ||
                CachedYAxis == null ||
                !CachedXAxis.IsDataValueRenderable(dataPoint.X) ||
                !CachedYAxis.IsDataValueRenderable(dataPoint[Maximum]) ||
                !CachedYAxis.IsDataValueRenderable(dataPoint[LowerQuartile]) ||
                !CachedYAxis.IsDataValueRenderable(dataPoint[UpperQuartile]) ||
                !CachedYAxis.IsDataValueRenderable(dataPoint[Minimum]) ||
                (dataPoint[Median] != null && !CachedYAxis.IsDataValueRenderable(dataPoint[Median])))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Draws the path of the series to a Path, using a method that is faster than adding 
        /// the points as UI components.
        /// </summary>
        protected override void BuildFastPathGeometry()
        {
            // Both dictionary entries are replaced with new Paths on every build, so geometry from
            // an earlier build is dropped. The Points path owns the shared geometry that collects
            // every point except the last.
            PathGeometry lineGeometry = new PathGeometry();
            PointsFastPathDictionary[Points] = new Path() { Data = lineGeometry };
            // The last point gets its own Path so StyleFastPathElements can style it separately
            // from the rest.
            PointsFastPathDictionary[MultiValueWithFastPathSeriesBase.LastPointPath] = new Path();
            // The last point is later identified by reference comparison against each enumerated
            // point.
            IDataPoint lastPoint = DataSeries.Cast<IDataPoint>().LastOrDefault();

            // For an empty series both Paths still exist, but the shared one holds no figures and
            // the last-point Path has no Data.
            if (DataSeries.Cast<IDataPoint>().Any())
            {
                foreach (IDataPoint dataPoint in DataSeries)
                {
                    RemovePointIfUnrenderable(dataPoint);
                    // The figures are built from the cached axes, so GetPathFigures relies on them
                    // being set.
                    IEnumerable<PathFigure> pathFigures = GetPathFigures(dataPoint);

                    if (dataPoint != lastPoint)
                    {
                        // All figures of non-last points go into the one shared geometry, so they
                        // are drawn and styled as a single element.
                        AddFiguresToGeometry(pathFigures, lineGeometry);
                    }
                    else
                    {
                        // A fresh geometry is assigned to the last-point Path, replacing its empty
                        // Data.
                        PathGeometry newGeometry = new PathGeometry();
                        AddFiguresToGeometry(pathFigures, newGeometry);
                        PointsFastPathDictionary[MultiValueWithFastPathSeriesBase.LastPointPath].Data = newGeometry;
                    }
                }

            }
        }

        /// <summary>
        /// Data labels are not rendered for this series.
        /// </summary>
        protected override void RenderDataLabels()
        {
        }

        /// <summary>
        /// Yields one point's figures as a standalone geometry, built the same way as on the fast
        /// path.
        /// </summary>
        protected override PathGeometry GetPathGeometry(IDataPoint dataPoint)
        {
            IEnumerable<PathFigure> pathFigures = GetPathFigures(dataPoint);
            PathGeometry pathGeometry = new PathGeometry();
            AddFiguresToGeometry(pathFigures, pathGeometry);
            return pathGeometry;
        }

        /// <summary>
        /// Each drawn element is reported through the PointRendered event.
        /// </summary>
        protected override void PointDrawn(IDataPoint dp, FrameworkElement element)
        {
            OnPointRendered(dp, element);
        }

        /// <summary>
        /// Triggers the PointRendered event.
        /// </summary>
        protected virtual void OnPointRendered(IDataPoint dp, FrameworkElement element)
        {
            // The element is cast with as, so any element that is not a Path reaches handlers as
            // null.
            if (PointRendered != null)
            {
                PointRendered(this, new PointRenderedEventArgs<Path>(dp, element as Path));
            }
        }

        /// <summary>
        /// Figures are added in enumeration order. This is where the lazily concatenated sequence
        /// from GetPathFigures is actually enumerated.
        /// </summary>
        private static void AddFiguresToGeometry(IEnumerable<PathFigure> pathFigures, PathGeometry lineGeometry)
        {
            foreach (PathFigure figure in pathFigures)
            {
                lineGeometry.Figures.Add(figure);
            }
        }

        private IEnumerable<PathFigure> GetPathFigures(IDataPoint dataPoint)
        {
            // Every value is converted with the unzoomed mapping, so all figures share one
            // coordinate space.
            double dataX = CachedXAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint.X);
            double dataMax = CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint[Maximum]);
            double dataMin = CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint[Minimum]);
            double dataUpperQuartile = CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint[UpperQuartile]);
            double dataLowerQuartile = CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint[LowerQuartile]);
            IComparable median = dataPoint[Median];
            // NaN marks a missing median, and GetMainBodyFigure checks for it to skip the median
            // line.
            double dataMedian = median == null ? double.NaN : CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(median);

            IList<PathFigure> mainBodyFigure = GetMainBodyFigure(dataX, dataUpperQuartile, dataLowerQuartile, dataMedian);
            IList<PathFigure> whiskerLines = GetWhiskerLines(dataX, dataUpperQuartile, dataLowerQuartile, dataMax, dataMin);
            // An exact zero fraction avoids building feet that would have no width.
            IList<PathFigure> feetLines = WhiskerWidthFraction == 0 ? new List<PathFigure>() : GetFeetLines(dataX, dataUpperQuartile, dataLowerQuartile, dataMax, dataMin);

            // Figure order is box body, median line, then whiskers, then feet.
            return mainBodyFigure.Concat(whiskerLines).Concat(feetLines);
        }

        private IList<PathFigure> GetFeetLines(double x, double upper, double lower, double max, double min)
        {
            // feetSize is half the foot length, snapped to the pixel grid, unlike the unsnapped
            // box half width. For example, 0.3 * 40 / 2 = 6.
            double feetSize = PixelSnapper.SnapValue(WhiskerWidthFraction * SuggestedPointWidth / 2);

            List<PathFigure> feetLines = new List<PathFigure>();

            // No foot is drawn where the maximum position equals the upper quartile position,
            // because no whisker is drawn there either. The positions are compared as exact
            // doubles.
            if (max != upper)
            {
                PathFigure maxFoot = new PathFigure();
                maxFoot.IsClosed = false;
                // The foot is a horizontal line centred on x at the maximum position.
                maxFoot.StartPoint = new Point(x - feetSize, max);
                maxFoot.Segments.Add(new LineSegment() { Point = new Point(x + feetSize, max) });
                feetLines.Add(maxFoot);
            }

            // The same rule applies at the bottom: when min equals lower, there is no foot.
            if (min != lower)
            {
                PathFigure minFoot = new PathFigure();
                minFoot.IsClosed = false;
                minFoot.StartPoint = new Point(x - feetSize, min);
                minFoot.Segments.Add(new LineSegment() { Point = new Point(x + feetSize, min) });
                feetLines.Add(minFoot);
            }

            return feetLines;
        }

        private IList<PathFigure> GetWhiskerLines(double x, double upper, double lower, double max, double min)
        {

            List<PathFigure> whiskerLines = new List<PathFigure>();

            // The upper whisker runs vertically from the maximum down to the upper quartile, at
            // the box's centre x. It is skipped when those positions are equal, which would give a
            // zero-length line.
            if (max != upper)
            {
                PathFigure maxWhisker = new PathFigure();
                maxWhisker.IsClosed = false;
                maxWhisker.StartPoint = new Point(x, max);
                maxWhisker.Segments.Add(new LineSegment() { Point = new Point(x, upper) });
                whiskerLines.Add(maxWhisker);
            }
            // The lower whisker runs from the lower quartile to the minimum, with the same skip
            // when they coincide.
            if (min != lower)
            {
                PathFigure minWhisker = new PathFigure();
                minWhisker.IsClosed = false;
                minWhisker.StartPoint = new Point(x, lower);
                minWhisker.Segments.Add(new LineSegment() { Point = new Point(x, min) });
                whiskerLines.Add(minWhisker);
            }

            return whiskerLines;
        }

        private IList<PathFigure> GetMainBodyFigure(double x, double upper, double lower, double median)
        {

            List<PathFigure> mainLines = new List<PathFigure>();

            // This is the box's half width, so the body spans 2 * width around x. For example, 0.6
            // * 40 / 2 = 12.
            double width = BoxWidthFraction * SuggestedPointWidth / 2;

            PathFigure mainBody = new PathFigure();
            // The figure is closed, so the outline is guaranteed to join back to the start even
            // though the polyline already ends there.
            mainBody.IsClosed = true;
            // The box is traced clockwise from the top-left corner, using upper for the top edge
            // and lower for the bottom edge. These are render positions, so their order on screen
            // depends on the axis mapping.
            mainBody.StartPoint = new Point(x - width, upper);
            PointCollection points = new PointCollection() 
            { 
                new Point(x + width, upper), 
                new Point(x + width, lower),
                new Point(x - width, lower),
                new Point(x - width, upper)
            };
            mainBody.Segments.Add(new PolyLineSegment() { Points = points });
            mainLines.Add(mainBody);

            // The median line is drawn only when a median value exists. It spans the full box
            // width at the median position.
            if (!double.IsNaN(median))
            {
                PathFigure medianLine = new PathFigure();
                medianLine.StartPoint = new Point(x - width, median);
                LineSegment lineSegment = new LineSegment();
                lineSegment.Point = new Point(x + width, median);
                medianLine.Segments.Add(lineSegment);
                mainLines.Add(medianLine);
            }

            return mainLines;

        }

        protected override void StylePoint(FrameworkElement point, IDataPoint dataPoint, StateSpecificStyle styles)
        {
            if (styles == null)
            {
                return;
            }

            // Every point element gets the merged "PointStyle" that ResolveStyles built. A null
            // styles argument leaves the element's current style untouched.
            point.Style = styles.GetElementStyle("PointStyle");
        }

        protected override StateSpecificStyle ResolveStyles(Style seriesStyle)
        {
            Style pointStyle = ResolvePropertyValue<Style>(seriesStyle, PointStyleProperty);
            Brush fillBrush = ResolvePropertyValue<Brush>(seriesStyle, PointFillProperty, ChartSeriesCommonBase.ConvertValueToBrush);
            Brush strokeBrush = ResolvePropertyValue<Brush>(seriesStyle, PointStrokeProperty, ChartSeriesCommonBase.ConvertValueToBrush);
            double strokeThickness = ResolvePropertyValue<double>(seriesStyle, PointStrokeThicknessProperty, Convert.ToDouble);

            // The four values are combined into one shape style stored under the "PointStyle" key.
            // StylePoint and StyleFastPathElements look up that same key, so it must match in all
            // three places.
            return new StateSpecificStyle(
                new StyleDictionary()
                {
                    { "PointStyle", CreateShapeStyle(pointStyle, fillBrush, strokeBrush, strokeThickness) }
                }
            );
        }

        /// <summary>
        /// Checks if there is a conflict between the style set in point style
        /// and the individual dependency properties. The DP's override the style.
        /// </summary>
        private void CheckForStyleConflict()
        {
            // Each call pairs a series property with the Shape property whose setter it would
            // override in PointStyle: Fill, Stroke and StrokeThickness.
            CheckIfPropertyOverridesStyleSetter(PointFillProperty, "PointFill", PointStyle, "PointStyle", Shape.FillProperty, "Fill");
            CheckIfPropertyOverridesStyleSetter(PointStrokeProperty, "PointStroke", PointStyle, "PointStyle", Shape.StrokeProperty, "Stroke");
            CheckIfPropertyOverridesStyleSetter(PointStrokeThicknessProperty, "PointStrokeThickness", PointStyle, "PointStyle", Shape.StrokeThicknessProperty, "StrokeThickness");
        }

        protected override void StyleFastPathElements(IDataPoint lastPoint)
        {
            // The style set is chosen by the cached highlighted and selected flags, so a state
            // change only takes effect after this method runs again.
            StateSpecificStyle styles = StateStylesCollection[GetElementState(CachedIsHighlighted, CachedIsSelected)];
            // The shared Path is styled directly with the state's "PointStyle" entry.
            if (PointsFastPathDictionary.Count > 0 && PointsFastPathDictionary[Points] != null)
            {
                PointsFastPathDictionary[Points].Style = styles.GetElementStyle("PointStyle");
            }
            // The last-point Path is styled through the two-argument StylePoint overload with its
            // data point, separately from the shared Path.
            StylePoint(PointsFastPathDictionary[MultiValueWithFastPathSeriesBase.LastPointPath], lastPoint);
        }
    }
}
