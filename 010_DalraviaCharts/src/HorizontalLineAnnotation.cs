using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Mathematics.Linear;
using Dalravia.CodeGen;
using System.Windows.Shapes;

namespace Dalravia.Charts
{
    /// <summary>
    /// Represents a horizontal line annotation plotted against a single Y value.
    /// </summary>
    [InheritsPropertyChangedMember]
    [DependencyPropertyDecl(
        "YValue",
        "IComparable",
        null,
        Summary = "Gets the Y value against which the annotation is plotted on <see cref='Dalravia.Charts.AnnotationBase.YAxis'/>")]
    public class HorizontalLineAnnotation : AnnotationBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the Y value against which the annotation is plotted.
        /// </summary>
        public static readonly DependencyProperty YValueProperty = DependencyProperty.Register(
            "YValue",
            typeof(IComparable),
            typeof(HorizontalLineAnnotation),
            new PropertyMetadata(null, new PropertyChangedCallback(OnYValuePropertyChanged)));

        /// <summary>
        /// Gets the Y value against which the annotation is plotted on <see cref='Dalravia.Charts.AnnotationBase.YAxis'/>
        /// </summary>
        public IComparable YValue
        {
            get
            {
                return (IComparable)GetValue(YValueProperty);
            }
            set
            {
                SetValue(YValueProperty, value);
            }
        }

        private static void OnYValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HorizontalLineAnnotation).OnYValuePropertyChanged(e);
            (d as HorizontalLineAnnotation).OnPropertyChanged("YValue");
        }

        private void OnYValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Keeps the stored point in step with the property, so the render position read by Y
            // follows the new value; Invalidate then redraws both lines from it.
            Points[0].Y = YValue;
            Invalidate();
        }

        /// <summary>
        /// Gets the rendered Y position of the annotation.
        /// </summary>
        protected double Y
        {
            get
            {
                if (Points.Count >= 1)
                {
                    return GetPointRenderPosition(Points[0]).Y;
                }

                // With no point there is nothing to place, so the line sits at the top edge.
                return 0;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="HorizontalLineAnnotation"/> class.
        /// </summary>
        /// <param name="point">The data point that holds the Y value against which the annotation should be plotted.</param>
        public HorizontalLineAnnotation(IDataPoint point)
        {
            ArgumentValidation.AssertNotNull(point, "point");
            // The annotation stores an observable clone, so moving it never changes the caller's
            // point.
            Points.Add(point.ObservableClone());
            MovingElement = new Line();
            AnnotationElement = new Line();
            YValue = point.Y;
        }

        /// <summary>
        /// Moves the annotation vertically by the given offset.
        /// </summary>
        /// <param name="deltaX">The horizontal offset.</param>
        /// <param name="deltaY">The vertical offset.</param>
        protected override void MoveAnnotation(double deltaX, double deltaY)
        {
            // Only deltaY is used, since the line spans the full width; the new pixel position is
            // kept inside the chart before being turned back into a data value.
            double newYPosition = RestrictYToChart(Y + deltaY, 3);
            // Setting YValue, rather than the point, raises OnYValuePropertyChanged, which updates
            // the point and redraws.
            YValue = YAxis.GetRenderPositionAsDataValueWithZoom(newYPosition);
        }

        /// <summary>
        /// Reapplies the properties of the <see cref="HorizontalLineAnnotation"/> and updates the UI
        /// </summary>
        public override void DoInvalidate()
        {
            // Without a container there is no width to span, so drawing waits until one is
            // attached.
            if (Points.Count < 1 || AnnotationsContainer == null)
            {
                return;
            }

            // Reads the point back into the property so a change made to the point directly shows
            // up in YValue; when the two already match, the property change callback is not raised
            // again.
            YValue = Points[0].Y;

            double yPos = Y;

            (AnnotationElement as Line).SetFromPoints(0, yPos, AnnotationsContainer.ActualWidth, yPos);
            (MovingElement as Line).SetFromPoints(0, yPos, AnnotationsContainer.ActualWidth, yPos);
        }
    }
}
