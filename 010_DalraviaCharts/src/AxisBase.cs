using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Base of the cartesian axes. It maps values to pixels along the chart's plot area and draws its
    /// line, major and minor ticks, labels and title on the template's "AxisCanvas", and its
    /// gridlines on the chart's gridline canvas. Derived axes give the value conversion and the tick
    /// values.
    /// </summary>
    [TemplatePart(Name = "AxisCanvas", Type = typeof(Canvas))]
    public abstract class AxisBase : Control, IAxis
    {
        private const double MajorTickLength = 6.0;
        private const double MinorTickLength = 3.0;
        private const double LabelGap = 2.0;

        private Canvas _axisCanvas;
        private readonly List<UIElement> _gridlines = new List<UIElement>();
        private IRange _actualRange;

        protected AxisBase()
        {
            DefaultStyleKey = typeof(AxisBase);
            Zoom = new Zoom();
        }

        #region Dependency properties

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(object), typeof(AxisBase), new PropertyMetadata(null, OnAppearanceChanged));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Composite format of the labels, such as "{0:MMM yyyy}" or "{0:#,###}".
        /// </summary>
        public static readonly DependencyProperty LabelFormatStringProperty = DependencyProperty.Register("LabelFormatString",
            typeof(string), typeof(AxisBase), new PropertyMetadata(null, OnAppearanceChanged));

        public string LabelFormatString
        {
            get { return (string)GetValue(LabelFormatStringProperty); }
            set { SetValue(LabelFormatStringProperty, value); }
        }

        public static readonly DependencyProperty ShowGridlinesProperty = DependencyProperty.Register("ShowGridlines",
            typeof(bool), typeof(AxisBase), new PropertyMetadata(true, OnAppearanceChanged));

        public bool ShowGridlines
        {
            get { return (bool)GetValue(ShowGridlinesProperty); }
            set { SetValue(ShowGridlinesProperty, value); }
        }

        public static readonly DependencyProperty ShowMinorTicksProperty = DependencyProperty.Register("ShowMinorTicks",
            typeof(bool), typeof(AxisBase), new PropertyMetadata(true, OnAppearanceChanged));

        public bool ShowMinorTicks
        {
            get { return (bool)GetValue(ShowMinorTicksProperty); }
            set { SetValue(ShowMinorTicksProperty, value); }
        }

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom",
            typeof(Zoom), typeof(AxisBase), new PropertyMetadata(null));

        public Zoom Zoom
        {
            get { return (Zoom)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// A fixed range; when null the chart sets the actual range from the series' data.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range",
            typeof(IRange), typeof(AxisBase), new PropertyMetadata(null, OnAppearanceChanged));

        public IRange Range
        {
            get { return (IRange)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        protected static void OnAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            if (e.Property == RangeProperty && axis.Owner != null)
            {
                axis.Owner.Invalidate();
            }
            axis.Invalidate();
        }

        #endregion

        /// <summary>
        /// The chart that shows this axis, and whether it is its X or Y axis; set by the chart.
        /// </summary>
        internal Chart Owner { get; set; }

        internal AxisDirection Direction { get; set; }

        public FrameworkElement Element
        {
            get { return this; }
        }

        #region Range

        public IRange ActualRange
        {
            get { return _actualRange; }
        }

        public abstract IRange CreateRange();

        /// <summary>
        /// Takes the range found from the data (or the fixed Range instead) and tells the series.
        /// </summary>
        public void SetActualRange(IRange range)
        {
            _actualRange = Range ?? range;
            if (ActualRangeLimitsChanged != null)
            {
                ActualRangeLimitsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Widens the actual range to the axis' own steps, and an empty one (a single value) to a
        /// visible width. A fixed Range is left alone.
        /// </summary>
        public void GrowActualRange()
        {
            if (_actualRange != null && _actualRange.IsValid && Range == null)
            {
                _actualRange = GrowToSteps(_actualRange);
                if (ActualRangeLimitsChanged != null)
                {
                    ActualRangeLimitsChanged(this, EventArgs.Empty);
                }
            }
        }

        protected abstract IRange GrowToSteps(IRange range);

        public event EventHandler ActualRangeLimitsChanged;

        public event ValueConversionChangedHandler ValueConversionChanged;

        /// <summary>
        /// Called by the chart when the plot area's size changes: the same value now lies at
        /// another pixel.
        /// </summary>
        internal void OnRenderLengthChanged()
        {
            if (ValueConversionChanged != null)
            {
                ValueConversionChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Value conversion

        /// <summary>
        /// The value as a number along the axis (ticks for dates).
        /// </summary>
        protected internal abstract double ToAxisDouble(IComparable dataValue);

        /// <summary>
        /// True when the value is of the axis' kind (number or date).
        /// </summary>
        protected abstract bool IsOfAxisType(IComparable dataValue);

        /// <summary>
        /// The value given to the label format for a position along the axis.
        /// </summary>
        protected abstract object ToLabelValue(double axisValue);

        /// <summary>
        /// Major tick values between min and max, in axis numbers.
        /// </summary>
        protected abstract IList<double> GetMajorTickValues(double min, double max);

        public bool IsDataValueRenderable(IComparable dataValue)
        {
            if (dataValue == null || !IsOfAxisType(dataValue) || _actualRange == null || !_actualRange.IsValid)
            {
                return false;
            }
            double value = ToAxisDouble(dataValue);
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public double GetDataValueAsRenderPositionWithoutZoom(IComparable dataValue)
        {
            return GetRenderPosition(ToAxisDouble(dataValue));
        }

        /// <summary>
        /// Length of the axis in pixels: the plot area's width for X, its height for Y.
        /// </summary>
        protected double RenderLength
        {
            get
            {
                if (Owner == null)
                {
                    return 0.0;
                }
                Size size = Owner.PlotAreaSize;
                return Direction == AxisDirection.X ? size.Width : size.Height;
            }
        }

        /// <summary>
        /// X grows to the right from the plot area's left edge, Y grows upward from its bottom edge.
        /// </summary>
        private double GetRenderPosition(double axisValue)
        {
            double min = ToAxisDouble(_actualRange.Minimum);
            double max = ToAxisDouble(_actualRange.Maximum);
            double length = RenderLength;
            double fraction = max > min ? (axisValue - min) / (max - min) : 0.5;
            return Direction == AxisDirection.X ? fraction * length : length - fraction * length;
        }

        protected string FormatLabel(double axisValue)
        {
            object value = ToLabelValue(axisValue);
            string format = string.IsNullOrEmpty(LabelFormatString) ? "{0}" : LabelFormatString;
            return string.Format(CultureInfo.CurrentCulture, format, value);
        }

        #endregion

        #region Rendering

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _axisCanvas = GetTemplateChild("AxisCanvas") as Canvas;
            Invalidate();
        }

        public void Invalidate()
        {
            InvalidationHandler.RequestInvalidation(this);
        }

        public void DoInvalidate()
        {
            Render();
            if (InvalidationEnded != null)
            {
                InvalidationEnded(this, EventArgs.Empty);
            }
        }

        public bool Rendered { get; set; }

        public event EventHandler InvalidationEnded;

        private void Render()
        {
            ClearGridlines();
            if (_axisCanvas == null)
            {
                return;
            }
            _axisCanvas.Children.Clear();

            double length = RenderLength;
            if (_actualRange == null || !_actualRange.IsValid || length <= 0)
            {
                return;
            }

            double min = ToAxisDouble(_actualRange.Minimum);
            double max = ToAxisDouble(_actualRange.Maximum);
            IList<double> majors = GetMajorTickValues(min, max).Where(v => v >= min && v <= max).ToList();
            IList<double> minors = ShowMinorTicks ? GetMinorTickValues(majors, min, max) : new List<double>();

            // Labels and title join the canvas before they are measured, so that their styles
            // (templates) are applied.
            var labels = majors.Select(v => new AxisLabel { FormattedValue = FormatLabel(v) }).ToList();
            foreach (AxisLabel label in labels)
            {
                _axisCanvas.Children.Add(label);
                label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            ContentControl title = null;
            if (Title != null)
            {
                title = new ContentControl { Content = Title, FontWeight = FontWeights.SemiBold };
                if (Direction == AxisDirection.Y)
                {
                    title.LayoutTransform = new RotateTransform(-90);
                }
                _axisCanvas.Children.Add(title);
                title.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            if (Direction == AxisDirection.X)
            {
                RenderHorizontal(length, majors, minors, labels, title);
            }
            else
            {
                RenderVertical(length, majors, minors, labels, title);
            }
        }

        /// <summary>
        /// X axis below the plot area: line at the top edge, ticks down, labels centred under their
        /// ticks, title centred below them.
        /// </summary>
        private void RenderHorizontal(double length, IList<double> majors, IList<double> minors, IList<AxisLabel> labels, ContentControl title)
        {
            double labelHeight = labels.Count > 0 ? labels.Max(l => l.DesiredSize.Height) : 0.0;
            double titleHeight = title != null ? title.DesiredSize.Height + LabelGap : 0.0;
            Height = MajorTickLength + LabelGap + labelHeight + titleHeight;

            AddLine(_axisCanvas, 0, 0, length, 0);
            foreach (double v in minors)
            {
                double x = GetRenderPosition(v);
                AddLine(_axisCanvas, x, 0, x, MinorTickLength);
            }
            for (int i = 0; i < majors.Count; i++)
            {
                double x = GetRenderPosition(majors[i]);
                AddLine(_axisCanvas, x, 0, x, MajorTickLength);
                Place(labels[i], x - labels[i].DesiredSize.Width / 2, MajorTickLength + LabelGap);
                if (ShowGridlines)
                {
                    AddGridline(x, 0, x, Owner.PlotAreaSize.Height);
                }
            }
            if (title != null)
            {
                Place(title, (length - title.DesiredSize.Width) / 2, MajorTickLength + LabelGap + labelHeight + LabelGap);
            }
        }

        /// <summary>
        /// Y axis left of the plot area: line at the right edge, ticks to the left, labels right
        /// aligned beside their ticks, title turned on its side at the left.
        /// </summary>
        private void RenderVertical(double length, IList<double> majors, IList<double> minors, IList<AxisLabel> labels, ContentControl title)
        {
            double labelWidth = labels.Count > 0 ? labels.Max(l => l.DesiredSize.Width) : 0.0;
            double titleWidth = title != null ? title.DesiredSize.Width + LabelGap : 0.0;
            double width = titleWidth + labelWidth + LabelGap + MajorTickLength;
            Width = width;

            AddLine(_axisCanvas, width, 0, width, length);
            foreach (double v in minors)
            {
                double y = GetRenderPosition(v);
                AddLine(_axisCanvas, width - MinorTickLength, y, width, y);
            }
            for (int i = 0; i < majors.Count; i++)
            {
                double y = GetRenderPosition(majors[i]);
                AddLine(_axisCanvas, width - MajorTickLength, y, width, y);
                AxisLabel label = labels[i];
                Place(label, width - MajorTickLength - LabelGap - label.DesiredSize.Width, y - label.DesiredSize.Height / 2);
                if (ShowGridlines)
                {
                    AddGridline(0, y, Owner.PlotAreaSize.Width, y);
                }
            }
            if (title != null)
            {
                Place(title, 0, (length - title.DesiredSize.Height) / 2);
            }
        }

        /// <summary>
        /// Minor ticks halfway between major ticks.
        /// </summary>
        private static IList<double> GetMinorTickValues(IList<double> majors, double min, double max)
        {
            var minors = new List<double>();
            for (int i = 1; i < majors.Count; i++)
            {
                minors.Add((majors[i - 1] + majors[i]) / 2);
            }
            return minors;
        }

        private void AddLine(Canvas canvas, double x1, double y1, double x2, double y2)
        {
            var line = new Line { Stroke = Foreground, StrokeThickness = 1 };
            line.SetFromPoints(x1, y1, x2, y2);
            canvas.Children.Add(line);
        }

        private void AddGridline(double x1, double y1, double x2, double y2)
        {
            Canvas canvas = Owner.GridlinesCanvas;
            if (canvas == null)
            {
                return;
            }
            var line = new Line { Stroke = Brushes.LightGray, StrokeThickness = 1 };
            line.SetFromPoints(x1, y1, x2, y2);
            canvas.Children.Add(line);
            _gridlines.Add(line);
        }

        private void ClearGridlines()
        {
            Canvas canvas = Owner != null ? Owner.GridlinesCanvas : null;
            foreach (UIElement line in _gridlines)
            {
                if (canvas != null)
                {
                    canvas.Children.Remove(line);
                }
            }
            _gridlines.Clear();
        }

        private static void Place(UIElement element, double left, double top)
        {
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
        }

        /// <summary>
        /// Removes what the axis drew on the chart when the chart lets it go.
        /// </summary>
        internal void Detach()
        {
            ClearGridlines();
            Owner = null;
        }

        #endregion
    }
}
