#region

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Dalravia.CodeGen;

#endregion

namespace Dalravia.Charts
{
    /// <summary>
    /// The SplineSeries control displays data points connected by splines.
    /// </summary>
    [DependencyPropertyDecl("Tension", "double", 2.0,
        "Gets or sets the tension used to construct the spline curve.")]
    [InheritsPropertyChangedMember]
    public class SplineSeries : LineSeries, INotifyPropertyChanged
    {
        #region Protected Methods

        /// <summary>
        /// Builds the geometry of the LineSeries from the specified DataPoints.
        /// </summary>
        /// <param name="points">The list of DataPoints to plot.</param>
        /// <param name="closed">True if the path should be closed.</param>
        /// <returns>The created PathGeometry.</returns>
        protected override PathGeometry BuildGeometry(IList<DataPointItem> points, bool closed)
        {
            var geometry = new PathGeometry();
            var figure = new PathFigure();

            if (points != null)
            {
                var list = ConvertDataPointItemsToPoints(points);
                PointCollection bezierPoints = GetBezierPoints(list, _tension);

                if (bezierPoints.Count > 0)
                {
                    figure.StartPoint = bezierPoints[0];
                    for (int i = 1; i < bezierPoints.Count; i += 3)
                    {
                        figure.Segments.Add(new BezierSegment {
                            Point1 = bezierPoints[i],
                            Point2 = bezierPoints[i + 1],
                            Point3 = bezierPoints[i + 2]
                        });
                    }
                }
                geometry.Figures.Add(figure);

                if (closed && points.Count > 0)
                {
                    CloseEndPoints(figure, true);
                }
            }

            return geometry;
        }

        private List<Point> ConvertDataPointItemsToPoints(IList<DataPointItem> points)
        {
            var list = new List<Point>();
            foreach (DataPointItem item in points)
            {
                if (item.DataPoint != null)
                {
                    list.Add(new Point(item.RenderPoint.X, item.RenderPoint.Y));
                }
            }
            return list;
        }

        private PointCollection GetBezierPoints(List<Point> points, double tension)
        {
            // Output layout: the first point, then for each later point two control points
            // followed by that point, so n points give 1 + 3(n-1) entries (4 points give 10).
            // Fewer than two usable points give at most the start point and no segments.
            var bezierPoints = new PointCollection();
            for (int i = 0; i < points.Count; i++)
            {
                if (i == 0)
                    bezierPoints.Add(points[0]);
                else
                {
                    bezierPoints.Add(GetB1(points, i - 1, tension));
                    bezierPoints.Add(GetB2(points, i - 1, tension));
                    bezierPoints.Add(points[i]);
                }
            }
            return bezierPoints;
        }

        /// <summary>
        /// Tangent at a point, divided by tension: a central difference inside the list and a
        /// one-sided difference at either end. A larger tension flattens the curve; for example,
        /// neighbours at x=0 and x=6 with tension 2 give dx=3.
        /// </summary>
        private Point GetDerivative(List<Point> points, int index, double tension)
        {
            // This only throws when called with one point, which GetBezierPoints never does,
            // because it asks for derivatives only once i >= 1.
            if (points.Count < 2)
                throw new ArgumentOutOfRangeException("points", "points must contain at least two points.");
            if (index == 0)
                return new Point((points[1].X - points[0].X) / tension, (points[1].Y - points[0].Y) / tension);
            if (index == points.Count - 1)
                return new Point((points[index].X - points[index - 1].X) / tension,
                                 (points[index].Y - points[index - 1].Y) / tension);
            return new Point((points[index + 1].X - points[index - 1].X) / tension,
                             (points[index + 1].Y - points[index - 1].Y) / tension);
        }

        private Point GetB1(List<Point> points, int index, double tension)
        {
            Point d = GetDerivative(points, index, tension);
            // The first control point lies a third of the tangent past the segment start. With
            // point x=0 and dx=3 it falls at x=1, the usual Hermite-to-Bezier conversion.
            return new Point(points[index].X + d.X / 3, points[index].Y + d.Y / 3);
        }

        private Point GetB2(List<Point> points, int index, double tension)
        {
            // The second control point uses the tangent at the segment end and lies a third of
            // that tangent before it.
            Point d = GetDerivative(points, index + 1, tension);
            return new Point(points[index + 1].X - d.X / 3, points[index + 1].Y - d.Y / 3);
        }

        /// <summary>
        /// This method is used to add a data point to the line series at the supplied data series index. It is not required
        /// that all spline series wish to add data points to the same geometry. This method would be overridden to define 
        /// how the data point is added to the geometry (for example in the LineSeries class above it is added at the end). The
        /// protected property MinDataPointsForBoundaries can also be visited to determine the minimum number of data points
        /// required before a closed path can be added.
        /// </summary>
        /// <param name="geometry">The line series geometry to amend by the addition of the new data point.</param>
        /// <param name="renderPoint">The position on the render canvas of the data point to add.</param>
        /// <param name="dataSeriesIndex">The index of the associated data point that was added.</param>
        /// <param name="closed">True if the added point is for a closed curve, false otherwise.</param>
        protected override void AddDataPointToGeometry(PathGeometry geometry, Point renderPoint, int dataSeriesIndex,
                                                       bool closed)
        {
            if (geometry == null)
                return;

            List<Point> list = ConvertDataPointItemsToPoints(GetRenderPositionsForDataPoints());
            // This assumes the geometry already holds a figure built by BuildGeometry.
            PathFigure figure = geometry.Figures[0];
            PathSegmentCollection segments = figure.Segments;

            int geometryIndex = ConvertDataSeriesIndexToGeometryIndex(dataSeriesIndex);

            if (geometryIndex == 0)
            {
                // Adding at the front keeps the old start, and re-adds it as the point at index 1,
                // so its segment is built from the new start.
                Point oldStart = figure.StartPoint;
                figure.StartPoint = renderPoint;
                if (DataSeries.Cast<IDataPoint>().Count() > 1)
                    AddDataPointToGeometry(geometry, oldStart, 1, closed);
            }
            else
            {
                //If closed, the start point we know is a leading bezier segment. We need to delete it and the 
                //associated trailing bezier to compute the geometry as if not closed and then add the closing
                //bezier afterwards
                if (closed && segments.Count > 0)
                {
                    // A closed figure starts with a leading straight segment and ends with closing
                    // segments. Taking off the leading one and the last one here leaves only the
                    // data curve, so the indexes below line up with the bezier list.
                    // CloseEndPoints then re-adds the closing segments. The start is the first data
                    // point, which is the new one after an add at the front.
                    figure.StartPoint = list[0];
                    segments.RemoveAt(0);
                    segments.RemoveAt(segments.Count - 1);
                }

                PointCollection bezierPoints = GetBezierPoints(list, Tension);
                int count = bezierPoints.Count;
                // In the bezier point list, segment k (zero-based) starts at 1 + 3k. A point at
                // geometry index g ends segment g-1, so for g=2 its segment's points are entries
                // 4..6.
                int geoPos = 1 + 3 * (geometryIndex - 1);
                int prevGeoPos = geoPos - 3;
                int nextGeoPos = geoPos + 3;
                int nextNextGeoPos = nextGeoPos + 3;

                int prevPrevGeoPos = prevGeoPos - 3;

                // Inserting the new point's segment shifts the later segments up by one. The
                // neighbours are then rebuilt, because a point's tangent depends on both
                // neighbours, so the new point changes up to two segments on each side.
                segments.Insert(geometryIndex - 1, new BezierSegment {
                    Point1 = bezierPoints[geoPos],
                    Point2 = bezierPoints[geoPos + 1],
                    Point3 = bezierPoints[geoPos + 2]
                });

                if (geometryIndex >= 2)
                    segments[geometryIndex - 2] = new BezierSegment {
                        Point1 = bezierPoints[prevGeoPos], Point2 = bezierPoints[prevGeoPos + 1], Point3 = bezierPoints[prevGeoPos + 2]
                    };

                if (geometryIndex > 3)
                    segments[geometryIndex - 3] = new BezierSegment {
                        Point1 = bezierPoints[prevPrevGeoPos], Point2 = bezierPoints[prevPrevGeoPos + 1], Point3 = bezierPoints[prevPrevGeoPos + 2]
                    };

                if (geometryIndex < segments.Count && nextGeoPos + 2 < count)
                    segments[geometryIndex] = new BezierSegment {
                        Point1 = bezierPoints[nextGeoPos], Point2 = bezierPoints[nextGeoPos + 1], Point3 = bezierPoints[nextGeoPos + 2]
                    };

                if (geometryIndex + 1 < segments.Count && nextNextGeoPos + 2 < count)
                    segments[geometryIndex + 1] = new BezierSegment {
                        Point1 = bezierPoints[nextNextGeoPos], Point2 = bezierPoints[nextNextGeoPos + 1], Point3 = bezierPoints[nextNextGeoPos + 2]
                    };

                if (closed)
                    CloseEndPoints(figure, false);
            }
        }

        /// <summary>
        /// This method is used to remove a data point from the line series at the supplied data series index. It is not required
        /// that all spline series wish to apply the same removal methodology to the geometry. This method would be overridden 
        /// to define how the data point is removed from the geometry (for example in the LineSeries class above it is assumed 
        /// that the data point is to be removed from the end of the geometry). The
        /// protected property MinDataPointsForBoundaries can also be visited to determine the minimum number of data points
        /// required to maintain a valid closed path.
        /// </summary>
        /// <param name="geometry">The LineSeries geometry on which the data point needs to be removed</param>
        /// <param name="dataSeriesIndex">The index of the associated data point that was removed.</param>
        /// <param name="closed">True if the series was closed prior to the data point removal, false otherwise.</param>
        protected override void RemoveDataPointFromGeometry(PathGeometry geometry, int dataSeriesIndex, bool closed)
        {
            if (geometry == null)
                return;

            PathFigure figure = geometry.Figures[0];
            PathSegmentCollection segments = figure.Segments;
            List<Point> list = ConvertDataPointItemsToPoints(GetRenderPositionsForDataPoints());
            int geometryIndex = ConvertDataSeriesIndexToGeometryIndex(dataSeriesIndex);

            //If closed, the start point we know is a leading bezier segment. We need to delete it and the 
            //associated trailing bezier to compute the geometry as if not closed and then add the closing
            //bezier afterwards
            if (closed && segments.Count > 0)
            {
                figure.StartPoint = (segments[0] as BezierSegment).Point3;
                segments.RemoveAt(0);
                segments.RemoveAt(segments.Count - 1);
            }

            // Removing the first point moves the start to the new first point. The old first
            // segment is dropped, and the next two are recomputed because the end tangents
            // changed.
            if (geometryIndex == 0)
            {
                PointCollection bezierPoints = GetBezierPoints(list, _tension);
                int count = bezierPoints.Count;

                if (bezierPoints.Count > 0)
                    figure.StartPoint = bezierPoints[0];
                if (segments.Count > 0)
                    segments.RemoveAt(0);

                if (segments.Count > 0 && count > 3)
                    segments[0] = new BezierSegment {
                        Point1 = bezierPoints[1], Point2 = bezierPoints[2], Point3 = bezierPoints[3]
                    };

                if (segments.Count > 1 && count > 6)
                    segments[1] = new BezierSegment {
                        Point1 = bezierPoints[4], Point2 = bezierPoints[5], Point3 = bezierPoints[6]
                    };
            }
            else
            {
                // Removing the segment that ended at the removed point joins its neighbours. The
                // segments either side are then rebuilt from the new point list, since their
                // tangents referred to the removed point.
                segments.RemoveAt(geometryIndex - 1);

                PointCollection bezierPoints = GetBezierPoints(list, _tension);
                int count = bezierPoints.Count;
                // This is one segment earlier than when adding, because the removed point's
                // segment is gone. geoPos is the segment that now ends at the point before the
                // removed one.
                int geoPos = 1 + 3 * (geometryIndex - 2);
                int nextGeoPos = geoPos + 3;
                int nextNextGeoPos = nextGeoPos + 3;

                if (geometryIndex - 1 < segments.Count && nextGeoPos + 2 < count)
                    segments[geometryIndex - 1] = new BezierSegment {
                        Point1 = bezierPoints[nextGeoPos],
                        Point2 = bezierPoints[nextGeoPos + 1],
                        Point3 = bezierPoints[nextGeoPos + 2]
                    };

                if (geometryIndex > 1 && geoPos + 2 < count)
                    segments[geometryIndex - 2] = new BezierSegment {
                        Point1 = bezierPoints[geoPos], Point2 = bezierPoints[geoPos + 1], Point3 = bezierPoints[geoPos + 2]
                    };

                if (geometryIndex < segments.Count && nextNextGeoPos + 2 < count)
                    segments[geometryIndex] = new BezierSegment {
                        Point1 = bezierPoints[nextNextGeoPos], Point2 = bezierPoints[nextNextGeoPos + 1], Point3 = bezierPoints[nextNextGeoPos + 2]
                    };
            }
            if (closed)
                CloseEndPoints(figure, false);
        }

        /// <summary>
        /// This method is used to convert a data series index to a geometry index. Depending on whether any discontinuities are present 
        /// the equivalent geometry index for a given data series may well be different.
        /// </summary>
        /// <param name="dataSeriesIndex">The index of the data point in the data series.</param>
        /// <returns>The equivalent geometry index (since viewable data series may be less than actual data sereis by discontinuities).</returns>
        protected override int ConvertDataSeriesIndexToGeometryIndex(int dataSeriesIndex)
        {
            // Discontinuities are not drawn, so the geometry index counts only the renderable
            // points before this one.
            return (dataSeriesIndex - Discontinuities.NonRenderableUpTo(dataSeriesIndex));
        }

        /// <summary>
        /// This method is responsible for closing the end points of the path geometry when the supplied path figure represents a boundary line.
        /// </summary>
        /// <param name="figure">The boundary path figure to which the closing bezier segments are added or updated.</param>
        /// <param name="add">True if the closing points are to be added to the path figure (so new data points), false if only to be updated.</param>
        /// <param name="boundaryGeometry">The boundary geometry to update/add closing bezier segments.</param>
        protected override void CloseEndPointsAtLine(PathFigure figure, bool add, PathGeometry boundaryGeometry)
        {
            ArgumentValidation.AssertNotNull(figure, "figure");

            Point start = figure.StartPoint;
            PathSegmentCollection segments = figure.Segments;
            int count = segments.Count;
            PathFigure boundaryFigure = boundaryGeometry.Figures[0];

            if (count < 1)
                return;

            // Adding, or a very short figure, needs a fresh trailing slot for the line down to the
            // boundary. When only updating, the existing closing slots are overwritten in place.
            if (add || count < 3)
                segments.Add(new BezierSegment());
            // The leading segment is a straight line from the boundary's start to the old first
            // data point. A straight line here is a cubic whose control points all coincide.
            segments.Insert(0, new BezierSegment());

            count = segments.Count;

            figure.StartPoint = boundaryFigure.StartPoint;

            CreateStraightLineBezierSegment(segments[0] as BezierSegment, start);

            if (boundaryFigure.Segments.Count > 0)
            {
                int lastSegmentPos = figure.Segments.Count - 1;
                // When updating, the closing segments already sit after the data segments. The
                // join to the boundary is found by counting back the boundary's segment count
                // rather than using the last slot.
                if (!add && figure.Segments.Count > boundaryFigure.Segments.Count)
                    lastSegmentPos = (figure.Segments.Count - boundaryFigure.Segments.Count);
                CreateStraightLineBezierSegment(segments[lastSegmentPos] as BezierSegment,
                                                (boundaryFigure.Segments[boundaryFigure.Segments.Count - 1] as BezierSegment).Point3);

                // Compute reverse path for the boundary series - simple flip of active. Note must
                // check that both points 1 and 2 are flipped to ensure reasonable path
                for (int n = boundaryFigure.Segments.Count - 2; n >= 0; n--)
                {
                    var rightBezierSegment = boundaryFigure.Segments[n + 1] as BezierSegment;
                    var leftBezierSegment = boundaryFigure.Segments[n] as BezierSegment;

                    var newSegment = new BezierSegment
                    {
                        Point1 = rightBezierSegment.Point2,
                        Point2 = rightBezierSegment.Point1,
                        Point3 = leftBezierSegment.Point3
                    };

                    if (add)
                        segments.Add(newSegment);
                    else
                        segments[count - (n + 1)] = newSegment;
                }

                //Add the final bezier segment
                segments.Add(new BezierSegment {
                    Point1 = ((boundaryFigure.Segments[0] as BezierSegment).Point2),
                    Point2 = ((boundaryFigure.Segments[0] as BezierSegment).Point1),
                    Point3 = figure.StartPoint
                });
            }
        }

        /// <summary>
        /// This method is responsible for closing the end points of the path geometry when the supplied path figure represents an edge line.
        /// </summary>
        /// <param name="figure">The edge figure to which to add the closing path segments required.</param>
        /// <param name="add">True if the closing points are to be added to the path figure (so new data points), false if only to be updated.</param>
        protected override void CloseEndPointsAtBase(PathFigure figure, bool add)
        {
            ArgumentValidation.AssertNotNull(figure, "figure");

            Point start = figure.StartPoint;
            PathSegmentCollection segments = figure.Segments;
            if (segments.Count < 1)
                return;

            segments.Insert(0, new BezierSegment());
            segments.Add(new BezierSegment());

            int count = segments.Count;
            // The base is the render position of the data value 0 without zoom, so the filled area
            // drops to the zero line rather than to the bottom of the axis.
            double y = CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(0);

            figure.StartPoint = new Point { X = start.X, Y = y };

            CreateStraightLineBezierSegment(segments[0] as BezierSegment, start);

            int lastSegmentPos = count - 1;
            // The drop to the base uses the X of the last data point, which is now the segment
            // before the newly added trailing one.
            double prevX = ((segments[lastSegmentPos - 1] as BezierSegment).Point3).X;

            CreateStraightLineBezierSegment(segments[lastSegmentPos] as BezierSegment, new Point { X = prevX, Y = y });
        }

        private void CreateStraightLineBezierSegment(BezierSegment segment, Point value)
        {
            segment.Point1 = value;
            segment.Point2 = value;
            segment.Point3 = value;
        }

        #endregion

        #region Public Properties

        public double Tension {
            get { return ((double)GetValue(TensionProperty)); }
            set { SetValue(TensionProperty, value); }
        }
        #endregion

        #region Private Methods

        private static void OnTensionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SplineSeries).OnTensionPropertyChanged(e);
            (d as SplineSeries).OnPropertyChanged("Tension");
        }

        private void OnTensionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Values below 1 are put back to the old value before the exception is thrown. The
            // property setter raises this callback again with the old value, which passes the
            // check.
            if ((double)e.NewValue < 1.0)
            {
                Tension = (double)e.OldValue;
                throw new ArgumentOutOfRangeException("Tension", "Tension must be at least 1.0");
            }
            // The cached copy is used by BuildGeometry and by removal, while adding reads the
            // property.
            _tension = Tension;
            Invalidate();
        }

        #endregion

        #region Private Fields

        private double _tension = 2.0;

        #endregion

        public SplineSeries() {}

        #region Dependency Properties

        public static readonly DependencyProperty TensionProperty =
            DependencyProperty.Register("Tension", typeof(double), typeof(SplineSeries),
                                        new PropertyMetadata(2.0, OnTensionPropertyChanged));

        #endregion
    }
}
