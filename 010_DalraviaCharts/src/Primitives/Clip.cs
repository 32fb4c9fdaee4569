/*
 * Attached property that clips an element to its laid-out bounds. When the property value changes,
 * Loaded and SizeChanged handlers are added to the element, and both handlers rebuild the clip. A
 * Border gets a rounded outline built from its CornerRadius, and that outline is set on the
 * Border's child. Any other element gets a plain rectangle set on itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalravia.Charts.Primitives
{
    public static class Clip
    {
        /// <summary>
        /// Defaults to false. OnToBoundsPropertyChanged runs on every change of the value.
        /// </summary>
        public static readonly DependencyProperty ToBoundsProperty =
            DependencyProperty.RegisterAttached("ToBounds", typeof (bool), typeof(Clip), new PropertyMetadata(false, OnToBoundsPropertyChanged));

        public static bool GetToBounds(DependencyObject target)
        {
            // A null target reads as false, and a set on a null target is ignored.
            if ((target != null))
            {
                return (bool)target.GetValue(ToBoundsProperty);
            }
            return false;
        }

        public static void SetToBounds(DependencyObject target, bool value)
        {
            if ((target != null))
            {
                target.SetValue(ToBoundsProperty, value);
            }
        }
        
        /// <summary>
        /// Handles the PropertyChanged event of the ToBounds attached property.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The EventArgs instance containing the event data.</param>
        private static void OnToBoundsPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                // The clip depends on ActualWidth and ActualHeight, which are only meaningful
                // after layout. It is therefore computed on Loaded and recomputed on every
                // SizeChanged.
                element.Loaded += Loaded;
                element.SizeChanged += SizeChanged;
            }
        }

        private static void ClipToBounds(FrameworkElement element)
        {
            Border border = element as Border;
            if (border != null)
            {
                PathGeometry geometry = new PathGeometry();

                FrameworkElement child = border.Child as FrameworkElement;
                // Without a FrameworkElement child the size stays 0 by 0, and the geometry is
                // built but never assigned.
                Size size = new Size();
                if (child != null)
                {
                    size = new Size(child.ActualWidth, child.ActualHeight);
                }

                CornerRadius cornerRadius = border.CornerRadius;
                // Each straight edge starts or stops one unit closer to the corner than the
                // radius. Math.Max keeps the coordinates non-negative when a radius is below 1.
                // For example, with a width of 100 and a TopRight radius of 10, the top edge runs
                // to x 91 and the arc ends at (100, 9).
                Point startPoint = new Point(Math.Max(0, cornerRadius.TopLeft - 1), 0);
                Point topRightStraight = new Point(Math.Max(0, size.Width - cornerRadius.TopRight + 1), 0);
                Point topRightCorner = new Point(size.Width, Math.Max(0, cornerRadius.TopRight - 1));
                Point rightTopStraight = new Point(size.Width, Math.Max(0, size.Height - cornerRadius.BottomRight + 1));
                Point rightBottomCorner = new Point(Math.Max(0, size.Width - cornerRadius.BottomRight + 1), size.Height);
                Point bottomRightStraight = new Point(Math.Max(0, cornerRadius.BottomLeft - 1), size.Height);
                Point bottomLeftCorner = new Point(0, Math.Max(0, size.Height - cornerRadius.BottomLeft + 1));
                Point leftBottomStraight = new Point(0, Math.Max(0, cornerRadius.TopLeft - 1));

                PathFigure figure = new PathFigure { StartPoint = startPoint};
                figure.Segments.Add(new LineSegment{Point = topRightStraight});
                // Each arc's radii equal the remaining distance from the end of the straight edge
                // to the corner point, so the arc joins the two exactly. In the example above that
                // gives a 9 by 9 arc.
                Size curveSize = new Size(Math.Max(0, size.Width - topRightStraight.X), topRightCorner.Y);
                figure.Segments.Add(new ArcSegment{Point = topRightCorner, Size = curveSize, SweepDirection = SweepDirection.Clockwise});
                figure.Segments.Add(new LineSegment{Point = rightTopStraight});
                curveSize = new Size(Math.Max(0, size.Width - rightBottomCorner.X), Math.Max(0, size.Height - rightTopStraight.Y));
                figure.Segments.Add(new ArcSegment{Point = rightBottomCorner, Size = curveSize, SweepDirection = SweepDirection.Clockwise});
                figure.Segments.Add(new LineSegment{Point = bottomRightStraight});
                curveSize = new Size(bottomRightStraight.X, Math.Max(0, size.Height - bottomLeftCorner.Y));
                figure.Segments.Add(new ArcSegment { Point = bottomLeftCorner, Size = curveSize, SweepDirection = SweepDirection.Clockwise });
                figure.Segments.Add(new LineSegment {Point = leftBottomStraight});
                curveSize = new Size(startPoint.X, leftBottomStraight.Y);
                // The last arc ends at startPoint, so the outline is closed.
                figure.Segments.Add(new ArcSegment { Point = startPoint, Size = curveSize, SweepDirection = SweepDirection.Clockwise });
                geometry.Figures.Add(figure);

                if (child != null)
                {
                    // The clip is in the child's own coordinates and is sized from the child's
                    // actual size.
                    child.Clip = geometry;
                }
            }
            else
            {
                // A non-Border element is clipped to a rectangle at the origin with its current
                // actual size.
                element.Clip = new RectangleGeometry { Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight) };
            }
        }

        private static void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The handlers are only added to FrameworkElements, so the cast here does not yield
            // null.
            ClipToBounds(sender as FrameworkElement);
        }

        private static void Loaded(object sender, RoutedEventArgs e)
        {
            ClipToBounds(sender as FrameworkElement);
        }
    }
}
