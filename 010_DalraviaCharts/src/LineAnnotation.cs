using System;
using System.Windows;
using System.Windows.Controls;
using Mathematics.Linear;
using System.Windows.Shapes;
using Dalravia.CodeGen;

namespace Dalravia.Charts
{
    /// <summary>
    /// Represents a line annotation consiting of two data points
    /// </summary>
    public class LineAnnotation : AnnotationBase
    {
        protected double X1
        {
            get
            {
                if (Points.Count >= 2)
                {
                    // The render position is asked for only when both points exist; with fewer,
                    // all four coordinates fall back to 0.
                    return GetPointRenderPosition(Points[0]).X;
                }

                return 0;
            }
        }

        protected double X2
        {
            get
            {
                if (Points.Count >= 2)
                {
                    return GetPointRenderPosition(Points[1]).X;
                }

                return 0;
            }
        }

        protected double Y1
        {
            get
            {
                if (Points.Count >= 2)
                {
                    return GetPointRenderPosition(Points[0]).Y;
                }

                return 0;
            }
        }

        protected double Y2
        {
            get
            {
                if (Points.Count >= 2)
                {
                    return GetPointRenderPosition(Points[1]).Y;
                }

                return 0;
            }
        }

        public override bool IsValid
        {
            get
            {
                // Check if the line's start and end x or y values are within a pixel of each 
                // other, therefore will have no or little effect, and should be ignored
                return Math.Abs(X1 - X2) >= 2 || Math.Abs(Y1 - Y2) >= 2;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LineAnnotation"/> class.
        /// </summary>
        /// <param name="point1">The starting data point of the line annotation.</param>
        /// <param name="point2">The ending data point of the line annotation.</param>
        public LineAnnotation(IDataPoint point1, IDataPoint point2)
        {
            // Clones let the grippers and dragging change these points without touching the
            // caller's data points.
            Points.Add(point1.ObservableClone());
            Points.Add(point2.ObservableClone());
            MovingElement = new Line();
            AnnotationElement = new Line();
        }

        protected override void InitAnnotation()
        {
            // The grippers are created before the first Invalidate, because DoInvalidate ends by
            // updating them.
            PopulateGrippers();
            Invalidate();
        }

        /// <summary>
        /// Grippers need to be updated when the underlying point changes
        /// </summary>
        protected override void PopulateGrippers()
        {
            // Old grippers are cleared first, so calling this again replaces them and never adds
            // duplicates.
            ClearGrippers();

            if (Points.Count < 2)
            {
                return;
            }

            AddGripper(Points[0]);
            AddGripper(Points[1]);
        }

        /// <summary>
        /// Recalculates the rendered annotation and invalidates the UI.
        /// </summary>
        public override void DoInvalidate()
        {
            // A line needs both endpoints; with fewer points the current drawing is left as it is.
            if (Points.Count < 2)
            {
                return;
            }

            // Each coordinate is computed once here, since every property read works out the
            // render position again.
            double x1 = X1;
            double x2 = X2;
            double y1 = Y1;
            double y2 = Y2;

            (AnnotationElement as Line).SetFromPoints(x1, y1, x2, y2);
            (MovingElement as Line).SetFromPoints(x1, y1, x2, y2);
            UpdateGrippers();
        }
    }
}
