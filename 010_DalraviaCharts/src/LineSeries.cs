/*
 * Renders a line series. RenderPoints maps every point to a screen position once and draws a
 * single Polyline through those positions in the order they are given. It then optionally adds one
 * circle marker per point on the same RootZoomCanvas. The appearance values are dependency
 * properties whose changes all go to OnAppearancePropertyChanged, and markers come from one static
 * ShapeFactory shared by every LineSeries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Joins the points, in X order, with one line, and marks each point with a circle. Without
    /// ShowPoints the circles are transparent, kept only to carry the tooltips.
    /// </summary>
    public class LineSeries : ChartSeriesBase
    {
        private static readonly ShapeFactory _shapeFactory = new ShapeFactory();

        public LineSeries()
        {
            // Makes WPF look up the default style keyed by LineSeries rather than the one for a
            // base class.
            DefaultStyleKey = typeof(LineSeries);
        }

        /// <summary>
        /// The defaults are a SteelBlue line of thickness 1 and visible SteelBlue markers of size
        /// 6.
        /// </summary>
        public static readonly DependencyProperty LineStrokeProperty = DependencyProperty.Register("LineStroke",
            typeof(Brush), typeof(LineSeries), new PropertyMetadata(Brushes.SteelBlue, OnAppearancePropertyChanged));

        public Brush LineStroke
        {
            get { return (Brush)GetValue(LineStrokeProperty); }
            set { SetValue(LineStrokeProperty, value); }
        }

        public static readonly DependencyProperty LineStrokeThicknessProperty = DependencyProperty.Register("LineStrokeThickness",
            typeof(double), typeof(LineSeries), new PropertyMetadata(1.0, OnAppearancePropertyChanged));

        public double LineStrokeThickness
        {
            get { return (double)GetValue(LineStrokeThicknessProperty); }
            set { SetValue(LineStrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty PointFillProperty = DependencyProperty.Register("PointFill",
            typeof(Brush), typeof(LineSeries), new PropertyMetadata(Brushes.SteelBlue, OnAppearancePropertyChanged));

        public Brush PointFill
        {
            get { return (Brush)GetValue(PointFillProperty); }
            set { SetValue(PointFillProperty, value); }
        }

        public static readonly DependencyProperty PointSizeProperty = DependencyProperty.Register("PointSize",
            typeof(double), typeof(LineSeries), new PropertyMetadata(6.0, OnAppearancePropertyChanged));

        public double PointSize
        {
            get { return (double)GetValue(PointSizeProperty); }
            set { SetValue(PointSizeProperty, value); }
        }

        public static readonly DependencyProperty ShowPointsProperty = DependencyProperty.Register("ShowPoints",
            typeof(bool), typeof(LineSeries), new PropertyMetadata(true, OnAppearancePropertyChanged));

        public bool ShowPoints
        {
            get { return (bool)GetValue(ShowPointsProperty); }
            set { SetValue(ShowPointsProperty, value); }
        }

        protected override void RenderPoints(IList<IDataPoint> points)
        {
            // Positions are computed once and reused for both the line and the markers, so marker
            // i always sits on vertex i.
            List<Point> positions = points.Select(GetPointRenderPosition).ToList();

            var line = new Polyline
            {
                Stroke = LineStroke,
                StrokeThickness = LineStrokeThickness,
                StrokeLineJoin = PenLineJoin.Round,
                Points = new PointCollection(positions)
            };
            // The line is added before the markers, so the markers are drawn on top of it.
            RootZoomCanvas.Children.Add(line);

            // When points are hidden and tooltips are off, markers would serve no purpose, so none
            // are created.
            if (!ShowPoints && !ToolTipEnabled)
            {
                return;
            }
            for (int i = 0; i < points.Count; i++)
            {
                Shape marker = _shapeFactory.GetShape(ShapeType.Ellipse);
                marker.Width = PointSize;
                marker.Height = PointSize;
                // A Transparent fill, unlike a null one, still takes mouse hits, which lets a
                // hidden marker keep showing its tooltip.
                marker.Fill = ShowPoints ? PointFill : Brushes.Transparent;
                // The marker's top-left corner is moved back by half its size so the circle is
                // centred on the point: a point at (100, 50) with PointSize 6 gets its corner at
                // (97, 47).
                ZoomCanvas.SetElementPosition(marker, new Point(positions[i].X - PointSize / 2, positions[i].Y - PointSize / 2));
                AttachToolTip(marker, points[i], ToolTipEnabled, ToolTipTemplate);
                RootZoomCanvas.Children.Add(marker);
            }
        }
    }
}
