/*
 * A vertical chart annotation whose position lives both in its first point's X and in the XValue
 * dependency property, kept in step in both directions. Dragging turns a pixel delta into a data
 * value through the X axis and writes XValue. The property callback copies that value into
 * Points[0] and calls Invalidate. DoInvalidate reads the point's X again and redraws the visible
 * line and the drag line at the point's render position.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using Dalravia.Charts.Primitives;
using SilverlightPresenter;
using Dalravia.CodeGen;
using Dalravia.Charts.Behaviours;

namespace Dalravia.Charts
{
    /// <summary>
    /// A vertical line mounted on a specific data point in the series.
    /// </summary>
    [InheritsPropertyChangedMember]
    [DependencyPropertyDecl("XValue","IComparable",null,"<summary>Gets the value against which the annotation is plotted on the <see cref='Dalravia.Charts.AnnotationBase.XAxis'/></summary>")]
    public class VerticalLineAnnotation : AnnotationBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Render-space X of the first point, or 0 while no point is held.
        /// </summary>
        protected double X
        {
            get
            {
                if (Points.Count >= 1)
                    return GetPointRenderPosition(Points[0]).X;
                return 0;
            }
        }

        public VerticalLineAnnotation(IDataPoint point)
        {
            ArgumentValidation.AssertNotNull(point, "point");
            Points.Add(point.ObservableClone());
            MovingElement = new Line();

            AnnotationElement = new Line();

            // XValue is set only after Points.Add because its change callback writes to Points[0],
            // which would not exist yet.
            XValue = point.X;
        }

        protected override void MoveAnnotation(double deltaX, double deltaY)
        {
            // The current render X plus the drag delta is clamped to the chart, e.g. 100 + 15
            // gives 115 before clamping, then converted back into a data value.
            double newX = RestrictXToChart(X + deltaX);

            XValue = XAxis.GetRenderPositionAsDataValueWithZoom(newX);
        }

        public override void DoInvalidate()
        {
            // Nothing is drawn until a point exists and the annotation has a container to measure
            // against.
            if (Points.Count < 1 || AnnotationsContainer == null)
                return;

            XValue = Points[0].X;

            var xLinePosition = X;
            var line = AnnotationElement as Line;
            // Both lines span the full container height, from 0 down to ActualHeight.
            line.SetFromPoints(xLinePosition, 0, xLinePosition, AnnotationsContainer.ActualHeight);

            var movingLine = MovingElement as Line;
            movingLine.SetFromPoints(xLinePosition, 0, xLinePosition, AnnotationsContainer.ActualHeight);

        }
        #region XValue
        /// <summary>
        /// Gets the value against which the annotation is plotted on the <see cref='Dalravia.Charts.AnnotationBase.XAxis'/>
        /// </summary>
        public IComparable XValue
        {
            get { return (IComparable)GetValue(XValueProperty); }
            set { SetValue(XValueProperty, value); }
        }

        public static readonly DependencyProperty XValueProperty =
            DependencyProperty.Register("XValue", typeof(IComparable), typeof(VerticalLineAnnotation), new PropertyMetadata(null, OnXValuePropertyChanged));

        private static void OnXValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VerticalLineAnnotation)d).OnXValuePropertyChanged(e);
            ((VerticalLineAnnotation)d).OnPropertyChanged("XValue");
        }
        private void OnXValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Relies on the constructor having added the first point.
            Points[0].X = XValue;
            Invalidate();
        }
        #endregion
    }
}
