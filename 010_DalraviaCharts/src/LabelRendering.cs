/*
 * Positions axis tick labels by computing, for each label, a translate offset along the axis
 * (parallel) and across it (perpendicular), then applying it to the label. The caller sets the
 * axis properties, resets the stagger counter, then calls GetLabelPoint once per label. Each call
 * may rotate the label, then adds edge margins and a rotation correction along the axis, and a
 * tick gap and rotation correction across it. Corrections are picked by orientation, Outside or
 * Inside position, Primary or Secondary side, then the quadrant of the normalised angle. The
 * stagger counter and last-label flag persist between calls, so call order affects results.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Orientation = System.Windows.Controls.Orientation;

namespace Dalravia.Charts
{
    /// <summary>
    /// Per-axis settings live in the properties and mutable stagger state lives in the two fields,
    /// so labels laid out together share one instance and one counter sequence.
    /// </summary>
    internal class LabelRendering
    {
        #region Member Variables

        /// <summary>
        /// Counts labels placed since the last reset, but only while DisplayDiscontinuity exceeds
        /// 1; its value modulo DisplayDiscontinuity picks the stagger row, so with 2 rows counters
        /// 0, 2, 4 land in the first row.
        /// </summary>
        private int _collidableElementsCounter;
        /// <summary>
        /// Overwritten by every stagger calculation: true when the most recent label landed in the
        /// first row. Starts true so DisplayLastLabel reports true when no stagger has run.
        /// </summary>
        private bool _showLastLabel = true;
        /// <summary>
        /// Margin added along the axis for Inside labels; the vertical Inside helpers start from
        /// its negation.
        /// </summary>
        private const double INITIAL_PARALLEL_OFFSET_INSIDE = 2;
        /// <summary>
        /// Gap between the axis edge and Inside labels across the axis; its sign flips with side
        /// and orientation in the Inside perpendicular helpers.
        /// </summary>
        private const double INITIAL_PERPENDICULAR_OFFSET_INSIDE = 2;

        #endregion //Member Variables

        #region Properties

        /// <summary>
        /// Vertical makes label height the along-axis dimension and sends the perpendicular offset
        /// to X; a value other than Horizontal or Vertical makes the rotation dispatchers throw.
        /// </summary>
        internal Orientation AxisOrientation { get; set; }
        /// <summary>
        /// Primary or Secondary selects which rotation helpers run and flips the stagger direction.
        /// </summary>
        internal AxisLocation AxisLocation { get; set; }
        internal AxisLabelPosition LabelsPosition { get; set; }
        internal AxisLabelTickAlignment LabelAlignment { get; set; }
        internal bool LabelOverflowAllowed { get; set; }
        /// <summary>
        /// Stagger distance: the perpendicular length of the largest label, added to labels outside
        /// the first row.
        /// </summary>
        internal double MaxElementPerpendicularLength { get; set; }
        /// <summary>
        /// Panel length along the axis; an offset exactly equal to it is pulled back by one or two
        /// units.
        /// </summary>
        internal double ParallelLength { get; set; }
        /// <summary>
        /// Panel depth across the axis; the two Outside helpers that measure from the far edge
        /// start from this value minus the tick margin.
        /// </summary>
        internal double PerpendicularLength { get; set; }
        /// <summary>
        /// When non-zero, applied to each label as a rotation before any offset is computed.
        /// </summary>
        internal double RotationAngle { get; set; }
        /// <summary>
        /// Number of stagger rows; 1 or less turns staggering off and leaves the counter untouched.
        /// </summary>
        internal int DisplayDiscontinuity { get; set; }
        /// <summary>
        /// When true, DisplayLastLabel returns true whatever row the final label landed in.
        /// </summary>
        internal bool ShowAlternateLabels { get; set; }
        /// <summary>
        /// Tick gap; Outside perpendicular offsets start 0.5 beyond it, so 4 gives 4.5.
        /// </summary>
        internal double TickSizeOffset { get; set; }

        #endregion //Properties

        #region Functions

        /// <summary>
        /// Call before laying out a new run of labels; otherwise the row sequence continues from
        /// the previous run's count.
        /// </summary>
        internal void ResetCollidableElementsCounter() { _collidableElementsCounter = 0; }

        /// <summary>
        /// Meaningful only after the final label is placed, since _showLastLabel holds the row of
        /// whichever label was staggered last. With 2 rows and five labels, counters 0 to 4 leave
        /// the last at 4, the first row, so this returns true.
        /// </summary>
        internal bool DisplayLastLabel()
        {
            return ((ShowAlternateLabels == true) || _showLastLabel);
        }

        /// <summary>
        /// Applies the translate transform for one label and returns a point carrying its
        /// RenderPosition on the along-axis coordinate and 0 on the other. Steps run in order:
        /// rotate, parallel offset, perpendicular offset, stagger, secondary adjustment, translate.
        /// Each call with DisplayDiscontinuity above 1 advances the shared counter, so calling
        /// order decides which labels are staggered.
        /// </summary>
        internal Point GetLabelPoint(AxisLabel label)
        {
            bool isCollisionDetection = label.CheckForCollision;
            double parallelOffset = 0;
            double perpendicularOffset = 0;
            // Along a vertical axis the label's height runs along the axis and its width across
            // it; a horizontal axis swaps them.
            double elementParallelLength = (AxisOrientation == System.Windows.Controls.Orientation.Vertical) ? label.CalculatedHeight : label.CalculatedWidth;
            double elementPerpendicularLength = (AxisOrientation == System.Windows.Controls.Orientation.Vertical) ? label.CalculatedWidth : label.CalculatedHeight;

            // Rotation is applied first; the rotation corrections below read the label's angle
            // through GetRotationAngle.
            if (RotationAngle != 0)
            {
                label.ApplyRotateTransform(RotationAngle);
            }

            // The starting offset passed here is 0, so the zero-margin branch in GetParallelOffset
            // always applies from this call.
            parallelOffset = GetParallelOffset(label, parallelOffset, ParallelLength, isCollisionDetection);
            // The panel depth matters for the Outside horizontal secondary and vertical primary
            // cases, which measure back from the far edge.
            perpendicularOffset = GetPerpendicularOffset(label, perpendicularOffset, elementPerpendicularLength, PerpendicularLength, false);

            // Staggering runs only for two or more rows, which also keeps the modulo in
            // GetAlternatingOffset from dividing by zero.
            if (DisplayDiscontinuity > 1)
            {
                // The counter is read before the increment, so the first label after a reset uses
                // 0 and stays in the first row.
                perpendicularOffset += GetAlternatingOffset(elementPerpendicularLength, MaxElementPerpendicularLength, _collidableElementsCounter);
                _collidableElementsCounter++;
            }

            MoveSecondaryAxisLocationIfNecessary(AxisLocation, ref perpendicularOffset);

            if (AxisOrientation == System.Windows.Controls.Orientation.Vertical)
            {
                // Vertical axis: the perpendicular offset moves the label along X and the parallel
                // offset along Y.
                label.ApplyTranslateTransform(perpendicularOffset, parallelOffset);

                // Modify rendered position of label
                return new Point(0.0, label.RenderPosition);
            }

            // Horizontal axis: X follows the axis and Y crosses it.
            label.ApplyTranslateTransform(parallelOffset, perpendicularOffset);

            // Modify rendered position of label
            return new Point(label.RenderPosition, 0.0);
        }

        /// <summary>
        /// Normalises to the range 0 up to but not including 360, because C# % keeps the dividend's
        /// sign: -90 % 360 is -90, which becomes 270; 450 becomes 90. Every quadrant test in the
        /// rotation helpers depends on this range.
        /// </summary>
        private double GetLabelRotationAngle(AxisLabel label)
        {
            double angle = label.GetRotationAngle() % 360;
            if (angle < 0)
            {
                angle += 360;
            }
            return angle;
        }

        /// <summary>
        /// The offset argument is the stagger distance, meaning the largest label's perpendicular
        /// length; elementPerpendicularLength is this label's own.
        /// </summary>
        private double GetAlternatingOffset(double elementPerpendicularLength, double offset, int collidableElementsCounter)
        {
            // Rows cycle with period DisplayDiscontinuity: with 3, counters 0, 3, 6 give alternate
            // false and all others true.
            bool alternate = collidableElementsCounter % DisplayDiscontinuity != 0;
            // Written on every call, so only the value from the final staggered label survives for
            // DisplayLastLabel.
            _showLastLabel = !alternate;
            
            // Primary side: first-row labels get 0 and every other counter gets the same single
            // stagger distance, so even with three rows there are only two positions.
            if (AxisLocation == AxisLocation.Primary)
            {
                if (alternate == false) return 0.0;

                return offset;
            }
            else
            {
                // On the secondary side the rows grow the other way, so the label's own
                // perpendicular length is subtracted to keep its far edge against the row.
                if (alternate == false) { return offset - elementPerpendicularLength; }

                return -elementPerpendicularLength;
            }
        }

        /// <summary>
        /// Only Secondary axes pass through TransformFromPrimaryToSecondaryPerpendicularOffset;
        /// Primary offsets are left as computed.
        /// </summary>
        private void MoveSecondaryAxisLocationIfNecessary(AxisLocation location, ref double perpendicularOffset)
        {
            if (location == AxisLocation.Secondary)
            {
                perpendicularOffset = TransformFromPrimaryToSecondaryPerpendicularOffset(perpendicularOffset);
            }
        }

        private double TransformFromPrimaryToSecondaryPerpendicularOffset(double perpendicularOffset)
        {
            Orientation orientation = AxisOrientation;
            return perpendicularOffset;
        }

        /// <summary>
        /// Builds the along-axis offset from edge margins, a collision nudge, a border correction
        /// and the rotation correction. Math.Round uses banker's rounding by default, so 2.5
        /// becomes 2 and 3.5 becomes 4.
        /// </summary>
        private double GetParallelOffset(FrameworkElement element, double offset, double panelParallelLength, bool isCollisionDetection)
        {
            offset = Math.Round(offset);
            // A zero offset gets a margin of 2 on vertical axes and 1 on horizontal ones.
            if (offset == 0)
            {
                offset += AxisOrientation == Orientation.Vertical ? 2 : 1;
            }
            // An offset landing exactly on the panel length is pulled back by 1 on vertical axes
            // or 2 on horizontal ones; vertical with ParallelLength 2 turns 0 into 2, then 1.
            if (offset == panelParallelLength)
            {
                offset += AxisOrientation == Orientation.Vertical ? -1 : -2;
            }
            // Collision-checked labels lose 1 unit, vertical ones 1 more, so from GetLabelPoint
            // both orientations reach 0 here before the border and rotation terms.
            if (isCollisionDetection && offset > 0)
            {
                offset--;
                if (AxisOrientation == Orientation.Vertical)
                {
                    offset--;

                    // Correct for border
                    AxisLabel la = element as AxisLabel;
                    if (la != null)
                    {
                        Border labelBorder = la.TextBorder;
                        if (labelBorder != null)
                        {
                            // Shifts by half the difference between top and bottom border widths,
                            // rounded: Top 3 and Bottom 1 subtract 1; Top 1 and Bottom 0 give 0.5,
                            // which rounds to 0.
                            offset -= Math.Round((labelBorder.BorderThickness.Top - labelBorder.BorderThickness.Bottom) / 2);
                        }
                    }
                }
            }

            // The rotation correction is added after rounding, so fractional sine and cosine terms
            // reach the transform unrounded.
            offset += GetParallelOffsetForRotation(AxisOrientation, AxisLocation, element as AxisLabel);

            return offset;
        }

        /// <summary>
        /// For Line elements the offset is set from their alignment within the panel depth; for
        /// other elements the incoming offset is kept. Either way it is rounded before the rotation
        /// term is added.
        /// </summary>
        private double GetPerpendicularOffset(FrameworkElement element, double offset, double elementPerpendicularLength, double panelPerpendicularLength, bool onOutside)
        {
            if (element is Line)
            {
                if ((AxisOrientation == System.Windows.Controls.Orientation.Vertical && (element.HorizontalAlignment == HorizontalAlignment.Right)) ||
                    (AxisOrientation == System.Windows.Controls.Orientation.Horizontal && (element.VerticalAlignment == VerticalAlignment.Bottom)))
                {
                    offset = Math.Ceiling(panelPerpendicularLength - elementPerpendicularLength);
                }

                if ((AxisOrientation == Orientation.Vertical && (element.HorizontalAlignment == HorizontalAlignment.Center)) ||
                   (AxisOrientation == Orientation.Horizontal && (element.VerticalAlignment == VerticalAlignment.Center)))
                {
                    // Centre alignment halves the leftover space, e.g. (30 - 4) / 2 = 13; a .5
                    // result is then rounded to even below.
                    offset = (panelPerpendicularLength - elementPerpendicularLength) / 2;
                }

                // Left or Top aligned lines sit on the near edge at 0.
                if (AxisOrientation == Orientation.Vertical && (element.HorizontalAlignment == HorizontalAlignment.Left) ||
                    (AxisOrientation == Orientation.Horizontal && (element.VerticalAlignment == VerticalAlignment.Top)))
                {
                    offset = 0;
                }
            }

            // Rounding happens before the rotation term, so the 0.5 of the Outside tick margin
            // survives into the result.
            offset = Math.Round(offset);

            // Adds the side-, position- and angle-specific distance from the axis edge.
            offset += GetPerpendicularOffsetForRotation(AxisOrientation, AxisLocation, element as AxisLabel, panelPerpendicularLength);

            return offset;
        }

        /// <summary>
        /// Centres a label rotated by a right angle on its tick along a horizontal axis, using half
        /// the extent lying along the axis: width at 0 and 180, height at 90 and 270. Width 40 at 0
        /// gives -20; other angles return 0.
        /// </summary>
        private double GetParallelOffsetForRightAnglesHorizontal(AxisLabel label, double angle)
        {
            double offset = 0;

            if (angle == 0)
            {
                offset -= label.CalculatedWidth / 2;
            }
            else if (angle == 90)
            {
                offset += label.CalculatedHeight / 2;
            }
            else if (angle == 180)
            {
                offset += label.CalculatedWidth / 2;
            }
            else if (angle == 270)
            {
                offset -= label.CalculatedHeight / 2;
            }

            return offset;
        }

        /// <summary>
        /// Inside labels on a horizontal axis shift only at 90 and 180, by the full height or
        /// width; every other angle returns 0.
        /// </summary>
        private double GetParallelOffsetForRightAnglesHorizontalInside(AxisLabel label, double angle)
        {
            double offset = 0;

            if (angle == 90)
            {
                offset += label.CalculatedHeight;
            }
            else if (angle == 180)
            {
                offset += label.CalculatedWidth;
            }

            return offset;
        }

        /// <summary>
        /// Starts at -2, then centres along a vertical axis: height at 0 and 180, width at 90 and
        /// 270. Height 16 at 0 gives -2 - 8 = -10.
        /// </summary>
        private double GetParallelOffsetForRightAnglesVertical(AxisLabel label, double angle)
        {
            double offset = -2;

            if (angle == 0)
            {
                offset -= label.CalculatedHeight / 2;
            }
            else if (angle == 90)
            {
                offset -= label.CalculatedWidth / 2;
            }
            else if (angle == 180)
            {
                offset += label.CalculatedHeight / 2;
            }
            else if (angle == 270)
            {
                offset += label.CalculatedWidth / 2;
            }

            return offset;
        }

        /// <summary>
        /// Inside labels on a vertical axis shift back by the full height at 0 or full width at 90;
        /// other angles return 0.
        /// </summary>
        private double GetParallelOffsetForRightAnglesVerticalInside(AxisLabel label, double angle)
        {
            double offset = 0;

            if (angle == 0)
            {
                offset -= label.CalculatedHeight;
            }
            else if (angle == 90)
            {
                offset -= label.CalculatedWidth;
            }

            return offset;
        }

        /// <summary>
        /// Routes to one of eight helpers by orientation, the label's own Position and the axis
        /// side. Any Position other than Outside is handled as Inside and any location other than
        /// Primary as Secondary; the LabelsPosition property plays no part here.
        /// </summary>
        private double GetParallelOffsetForRotation(System.Windows.Controls.Orientation axisOrientation, AxisLocation axisLocation, AxisLabel label)
        {
            if (axisOrientation == System.Windows.Controls.Orientation.Horizontal)
            {
                if (label.Position == AxisLabelPosition.Outside)
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetParallelOffsetForRotationHorizontalPrimary(label);
                    }
                    else // Secondary
                    {
                        return GetParallelOffsetForRotationHorizontalSecondary(label);
                    }
                }
                else // Inside
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetParallelOffsetForRotationHorizontalPrimaryInside(label);
                    }
                    else // Secondary
                    {
                        return GetParallelOffsetForRotationHorizontalSecondaryInside(label);
                    }
                }
            }
            else if (axisOrientation == System.Windows.Controls.Orientation.Vertical)
            {
                if (label.Position == AxisLabelPosition.Outside)
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetParallelOffsetForRotationVerticalPrimary(label);
                    }
                    else // Secondary
                    {
                        return GetParallelOffsetForRotationVerticalSecondary(label);
                    }
                }
                else // Inside
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetParallelOffsetForRotationVerticalPrimaryInside(label);
                    }
                    else // Secondary
                    {
                        return GetParallelOffsetForRotationVerticalSecondaryInside(label);
                    }
                }
            }
            else
            {
                // Reached only for Orientation values outside its two named members, such as a
                // cast integer.
                throw new ArgumentOutOfRangeException(string.Format("Orientation {0} not valid for label rendering.", axisOrientation));
            }
        }

        /// <summary>
        /// Same routing as GetParallelOffsetForRotation; the panel depth goes only to the two
        /// helpers that measure from the far edge.
        /// </summary>
        private double GetPerpendicularOffsetForRotation(System.Windows.Controls.Orientation axisOrientation, AxisLocation axisLocation, AxisLabel label, double panelPerpendicularLength)
        {
            if (axisOrientation == System.Windows.Controls.Orientation.Horizontal)
            {
                if (label.Position == AxisLabelPosition.Outside)
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetPerpendicularOffsetForRotationHorizontalPrimary(label);
                    }
                    else // Secondary
                    {
                        return GetPerpendicularOffsetForRotationHorizontalSecondary(label, panelPerpendicularLength);
                    }
                }
                else // Inside
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetPerpendicularOffsetForRotationHorizontalPrimaryInside(label);
                    }
                    else // Secondary
                    {
                        return GetPerpendicularOffsetForRotationHorizontalSecondaryInside(label);
                    }
                }
            }
            else if (axisOrientation == System.Windows.Controls.Orientation.Vertical)
            {
                if (label.Position == AxisLabelPosition.Outside)
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetPerpendicularOffsetForRotationVerticalPrimary(label, panelPerpendicularLength);
                    }
                    else // Secondary
                    {
                        return GetPerpendicularOffsetForRotationVerticalSecondary(label);
                    }
                }
                else // Inside
                {
                    if (axisLocation == AxisLocation.Primary)
                    {
                        return GetPerpendicularOffsetForRotationVerticalPrimaryInside(label);
                    }
                    else // Secondary
                    {
                        return GetPerpendicularOffsetForRotationVerticalSecondaryInside(label);
                    }
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException(string.Format("Orientation {0} not valid for label rendering.", axisOrientation));
            }
        }

        /// <summary>
        /// Adds the right-angle centring shift, then, for Centre alignment only, a quadrant
        /// correction; 0 to 90 gets none. Every angle here is in degrees, taken from
        /// GetLabelRotationAngle and RadianToDegree.
        /// </summary>
        private double GetParallelOffsetForRotationHorizontalPrimary(AxisLabel label)
        {
            double offset = 0;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesHorizontal(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                    }
                    else if (angle > 90 && angle < 180)
                    {
                        double a = angle - 90;
                        // Uses the angle past 90: at 120 degrees a is 30, adding height times cos
                        // 30.
                        offset += label.CalculatedHeight * a.GetCosine();
                    }
                    else if (angle > 180 && angle < 270)
                    {
                        // Between 180 and 270 the correction uses the label's GetDiagonal length
                        // and GetDiagonalAngle converted to degrees.
                        double currentDiagonalLength = label.GetDiagonal();
                        double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();

                        // Both branches give the same signed result, diagonal times sin(270 -
                        // angle - diagonalAngle), because sine is odd; the split keeps the
                        // argument non-negative. With diagonal angle 30, angle 200 gives a = 40
                        // added and angle 250 gives a = 10 subtracted.
                        if (angle + diagonalAngle < 270)
                        {
                            double a = 270 - angle - diagonalAngle;
                            offset += currentDiagonalLength * a.GetSine();
                        }
                        else
                        {
                            double a = diagonalAngle - (270 - angle);
                            offset -= currentDiagonalLength * a.GetSine();
                        }
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        // At 300 degrees a is 30, subtracting width times sin 30.
                        double a = angle - 270;
                        offset -= label.CalculatedWidth * a.GetSine();
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Outside label on the secondary side: the diagonal term moves to 0 to 90 and
        /// 180 to 270 gets no correction.
        /// </summary>
        private double GetParallelOffsetForRotationHorizontalSecondary(AxisLabel label)
        {
            double offset = 0;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesHorizontal(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                        double currentDiagonalLength = label.GetDiagonal();
                        double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();

                        // Both branches equal minus diagonal times sin(90 - angle -
                        // diagonalAngle); angle 30 with diagonal angle 20 gives a = 40,
                        // subtracted.
                        if (angle + diagonalAngle < 90)
                        {
                            double a = 90 - angle - diagonalAngle;
                            offset -= currentDiagonalLength * a.GetSine();
                        }
                        else
                        {
                            double a = diagonalAngle - (90 - angle);
                            offset += currentDiagonalLength * a.GetSine();
                        }
                    }
                    else if (angle > 90 && angle < 180)
                    {
                        // At 135 degrees a is 45, adding width times sin 45.
                        double a = angle - 90;
                        offset += label.CalculatedWidth * a.GetSine();
                    }
                    else if (angle > 180 && angle < 270)
                    {
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        // a is the complement of the angle past 270: 300 degrees gives 60,
                        // subtracting height times sin 60.
                        double a = 90 - (angle - 270);
                        offset -= label.CalculatedHeight * a.GetSine();
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Outside label on the primary side: right-angle centring from -2, then Centre
        /// corrections, with nothing added between 90 and 180.
        /// </summary>
        private double GetParallelOffsetForRotationVerticalPrimary(AxisLabel label)
        {
            double offset = 0;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesVertical(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                        // Uses the angle directly, e.g. 30 subtracts width times sin 30.
                        offset -= label.CalculatedWidth * angle.GetSine();
                    }
                    else if (angle > 90 && angle < 180)
                    {
                    }
                    else if (angle > 180 && angle < 270)
                    {
                        // At 240 degrees a is 30, adding height times sin 30.
                        double a = 270 - angle;
                        offset += label.CalculatedHeight * a.GetSine();
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        double currentDiagonalLength = label.GetDiagonal();
                        double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();
                        // 360 - angle is the rotation short of a full turn, e.g. 330 gives 30.
                        double angleInQuadrant3 = 360 - angle;

                        // Both branches equal minus diagonal times sin(diagonalAngle - (360 -
                        // angle)); with diagonal angle 20, 350 degrees gives a = 10 subtracted and
                        // 330 gives a = 10 added.
                        if (angleInQuadrant3 < diagonalAngle)
                        {
                            double a = diagonalAngle - angleInQuadrant3;
                            offset -= currentDiagonalLength * a.GetSine();
                        }
                        else
                        {
                            double a = angleInQuadrant3 - diagonalAngle;
                            offset += currentDiagonalLength * a.GetSine();
                        }
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Outside label on the secondary side: same start as the primary vertical case,
        /// with the diagonal term in 90 to 180 and no correction beyond 270.
        /// </summary>
        private double GetParallelOffsetForRotationVerticalSecondary(AxisLabel label)
        {
            double offset = 0;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesVertical(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                        double a = 90 - angle;
                        // At 60 degrees a is 30, subtracting height times sin 30.
                        offset -= label.CalculatedHeight * a.GetSine();
                    }
                    else if (angle > 90 && angle < 180)
                    {
                        double currentDiagonalLength = label.GetDiagonal();
                        double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();

                        // Both branches equal minus diagonal times sin(180 - angle -
                        // diagonalAngle); angle 120 with diagonal angle 30 gives a = 30,
                        // subtracted.
                        if (angle + diagonalAngle < 180)
                        {
                            double a = 180 - angle - diagonalAngle;
                            offset -= currentDiagonalLength * a.GetSine();
                        }
                        else
                        {
                            double a = diagonalAngle - (180 - angle);
                            offset += currentDiagonalLength * a.GetSine();
                        }
                    }
                    else if (angle > 180 && angle < 270)
                    {
                        double a = angle - 180;
                        // At 210 degrees a is 30, adding width times sin 30.
                        offset += label.CalculatedWidth * a.GetSine();
                    }
                    else if (angle > 270)
                    {
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Outside label on the primary side: starts 0.5 beyond TickSizeOffset and adds
        /// a rotation-dependent amount, growing away from the axis edge.
        /// </summary>
        private double GetPerpendicularOffsetForRotationHorizontalPrimary(AxisLabel label)
        {
            double offset = TickSizeOffset + 0.5;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                // This if stands apart from the chain below, so 180 adds the height and then
                // matches none of the later ranges; 0 and 90 add nothing.
                if (angle == 180)
                {
                    offset += label.CalculatedHeight;
                }
                if (angle == 270)
                {
                    // At 270 the full width is added: tick 4 and width 40 give 44.5.
                    offset += label.CalculatedWidth;
                }
                else if (angle > 0 && angle < 90)
                {
                }
                else if (angle > 90 && angle < 180)
                {
                    // At 150 degrees a is 60, adding height times sin 60.
                    double a = angle - 90;
                    offset += label.CalculatedHeight * a.GetSine();
                }
                else if (angle > 180 && angle < 270)
                {
                    double currentDiagonalLength = label.GetDiagonal();
                    double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();
                    double a;

                    // Cosine is even, so both branches give the same term; the split only sets a's
                    // sign.
                    if (angle + diagonalAngle < 270)
                    {
                        a = 270 - angle - diagonalAngle;
                    }
                    else
                    {
                        a = diagonalAngle - (270 - angle);
                    }
                    offset += currentDiagonalLength * a.GetCosine();
                }
                else if (angle > 270 && angle < 360)
                {
                    double a = angle - 270;
                    // At 300 degrees a is 30, adding width times cos 30.
                    offset += label.CalculatedWidth * a.GetCosine();
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Outside label on the secondary side: measures back from the panel depth.
        /// Panel 40, tick 4 and height 14 at angle 0 give 40 - 4.5 - 14 = 21.5.
        /// </summary>
        private double GetPerpendicularOffsetForRotationHorizontalSecondary(AxisLabel label, double panelPerpendicularLength)
        {
            double offset = panelPerpendicularLength - (TickSizeOffset + 0.5);

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                if (angle == 0)
                {
                    offset -= label.CalculatedHeight;
                }
                else if (angle == 90)
                {
                    offset -= label.CalculatedWidth;
                }
                else if (angle > 0 && angle < 90)
                {
                    double currentDiagonalLength = label.GetDiagonal();
                    double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();
                    double a;

                    // Either branch yields the same cosine term, since cos(-x) equals cos(x).
                    if (angle + diagonalAngle < 90)
                    {
                        a = 90 - angle - diagonalAngle;
                    }
                    else
                    {
                        a = diagonalAngle - (90 - angle);
                    }
                    offset -= currentDiagonalLength * a.GetCosine();
                }
                else if (angle > 90 && angle <= 180)
                {
                    double a = angle - 90;
                    offset -= label.CalculatedWidth * a.GetCosine();
                }
                else if (angle > 180 && angle < 270)
                {
                }
                else if (angle > 270 && angle < 360)
                {
                    // At 300 degrees a is 60, subtracting height times cos 60.
                    double a = 90 - (angle - 270);
                    offset -= label.CalculatedHeight * a.GetCosine();
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Outside label on the primary side: starts at panel depth minus the tick margin
        /// and subtracts the label's rotated extent.
        /// </summary>
        private double GetPerpendicularOffsetForRotationVerticalPrimary(AxisLabel label, double panelPerpendicularLength)
        {
            double offset = panelPerpendicularLength - (TickSizeOffset + 0.5);

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                // Unrotated, the full width is subtracted: depth 60, tick 4 and width 30 give
                // 25.5.
                if (angle == 0)
                {
                    offset -= label.CalculatedWidth;
                }
                else if (angle == 270)
                {
                    offset -= label.CalculatedHeight;
                }
                else if (angle > 0 && angle < 90)
                {
                    // The width shrinks with cos of the angle, e.g. 60 degrees uses cos 60.
                    offset -= label.CalculatedWidth * angle.GetCosine();
                }
                else if (angle > 90 && angle < 180)
                {
                }
                else if (angle > 180 && angle < 270)
                {
                    double a = 270 - angle;
                    offset -= label.CalculatedHeight * a.GetCosine();
                }
                else if (angle > 270 && angle < 360)
                {
                    double currentDiagonalLength = label.GetDiagonal();
                    double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();
                    double a;

                    // Either branch yields the same cosine term; only a's sign differs.
                    double angleInQuadrant = 360 - angle;
                    if (angleInQuadrant < diagonalAngle)
                    {
                        a = diagonalAngle - angleInQuadrant;
                    }
                    else
                    {
                        a = angleInQuadrant - diagonalAngle;
                    }
                    offset -= currentDiagonalLength * a.GetCosine();
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Outside label on the secondary side: starts at tick margin plus 0.5 and adds
        /// extents.
        /// </summary>
        private double GetPerpendicularOffsetForRotationVerticalSecondary(AxisLabel label)
        {
            double offset = TickSizeOffset + 0.5;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                // The right-angle cases sit in one chain here, so each angle takes one branch; 0
                // and 270 add nothing.
                if (angle == 90)
                {
                    offset += label.CalculatedHeight;
                }
                else if (angle == 180)
                {
                    offset += label.CalculatedWidth;
                }
                else if (angle > 0 && angle < 90)
                {
                    double a = 90 - angle;
                    // At 30 degrees a is 60, adding height times cos 60.
                    offset += label.CalculatedHeight * a.GetCosine();
                }
                else if (angle > 90 && angle < 180)
                {
                    double currentDiagonalLength = label.GetDiagonal();
                    double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();
                    double a;

                    // Same cosine term from either branch.
                    if (angle + diagonalAngle < 180)
                    {
                        a = 180 - angle - diagonalAngle;
                    }
                    else
                    {
                        a = diagonalAngle - (180 - angle);
                    }
                    offset += currentDiagonalLength * a.GetCosine();
                }
                else if (angle > 180 && angle < 270)
                {
                    double a = angle - 180;
                    // At 240 degrees a is 60, adding width times cos 60.
                    offset += label.CalculatedWidth * a.GetCosine();
                }
                else if (angle > 270)
                {
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Inside label on the primary side: starts at the inside margin of 2, adds the
        /// full-extent right-angle shift, then Centre corrections.
        /// </summary>
        private double GetParallelOffsetForRotationHorizontalPrimaryInside(AxisLabel label)
        {
            double offset = INITIAL_PARALLEL_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesHorizontalInside(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                        double currentDiagonalLength = label.GetDiagonal();
                        double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();

                        // The diagonal angle is added to the rotation and the cosine's sign is
                        // used directly: angle 30 with diagonal angle 20 gives a = 50.
                        double a = angle + diagonalAngle;
                        offset -= currentDiagonalLength * a.GetCosine();
                    }
                    else if (angle > 90 && angle < 180)
                    {
                        double a = angle - 90;
                        offset += label.CalculatedWidth * a.GetSine();
                    }
                    else if (angle > 180 && angle < 270)
                    {
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        double a = 360 - angle;
                        // At 330 degrees a is 30, subtracting height times sin 30.
                        offset -= label.CalculatedHeight * a.GetSine();
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Inside label on the secondary side: same start and right-angle shift as the
        /// primary Inside case, with nothing added between 0 and 90.
        /// </summary>
        private double GetParallelOffsetForRotationHorizontalSecondaryInside(AxisLabel label)
        {
            double offset = INITIAL_PARALLEL_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesHorizontalInside(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                    }
                    else if (angle > 90 && angle < 180)
                    {
                        double a = 180 - angle;
                        offset += label.CalculatedHeight * a.GetSine();
                    }
                    else if (angle > 180 && angle < 270)
                    {
                        // No branch here: a can go negative, e.g. 260 with diagonal angle 30 gives
                        // -20, and sine's sign then turns the addition into a subtraction.
                        double a = 270 - angle - label.GetDiagonalAngle().RadianToDegree();
                        offset += label.GetDiagonal() * a.GetSine();
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        double a = angle - 270;
                        offset -= label.CalculatedWidth * a.GetSine();
                    }
                }
            }


            return offset;
        }

        /// <summary>
        /// Vertical Inside label on the primary side: starts at -2 and adds the vertical Inside
        /// right-angle shift before Centre corrections.
        /// </summary>
        private double GetParallelOffsetForRotationVerticalPrimaryInside(AxisLabel label)
        {
            double offset = -INITIAL_PARALLEL_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesVerticalInside(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                        double a = 90 - angle;
                        offset -= label.CalculatedHeight * a.GetSine();
                    }
                    else if (angle > 90 && angle < 180)
                    {
                        // a can be negative, e.g. 170 with diagonal angle 30 gives -20, which
                        // flips the sign of the subtracted term.
                        double a = 180 - angle - label.GetDiagonalAngle().RadianToDegree();
                        offset -= label.GetDiagonal() * a.GetSine();
                    }
                    else if (angle > 180 && angle < 270)
                    {
                        double a = angle - 180;
                        // At 210 degrees a is 30, adding width times sin 30.
                        offset += label.CalculatedWidth * a.GetSine();
                    }
                    else if (angle > 270)
                    {
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Inside label on the secondary side: same start and right-angle shift as the
        /// primary vertical Inside case, with the diagonal term in 270 to 360 and nothing between
        /// 90 and 180.
        /// </summary>
        private double GetParallelOffsetForRotationVerticalSecondaryInside(AxisLabel label)
        {
            double offset = -INITIAL_PARALLEL_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                offset += GetParallelOffsetForRightAnglesVerticalInside(label, angle);

                if (LabelAlignment == AxisLabelTickAlignment.Centre)
                {
                    if (angle > 0 && angle < 90)
                    {
                        // The width is scaled by sin of the angle itself, e.g. 30 uses sin 30.
                        offset -= label.CalculatedWidth * angle.GetSine();
                    }
                    else if (angle > 90 && angle < 180)
                    {
                    }
                    else if (angle > 180 && angle < 270)
                    {
                        double a = 270 - angle;
                        offset += label.CalculatedHeight * a.GetSine();
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        // a can go negative, e.g. 350 with diagonal angle 30 gives -20, and sine's
                        // sign carries through.
                        double a = 360 - angle - label.GetDiagonalAngle().RadianToDegree();
                        offset += label.GetDiagonal() * a.GetSine();
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Inside label on the primary side: starts at -2 and subtracts extents, the
        /// opposite perpendicular direction to the Outside primary case.
        /// </summary>
        private double GetPerpendicularOffsetForRotationHorizontalPrimaryInside(AxisLabel label)
        {
            double offset = -INITIAL_PERPENDICULAR_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                // Unrotated: height 14 gives -2 - 14 = -16.
                if (angle == 0)
                {
                    offset -= label.CalculatedHeight;
                }
                else if (angle == 90)
                {
                    offset -= label.CalculatedWidth;
                }
                else if (angle > 0 && angle < 90)
                {
                    double currentDiagonalLength = label.GetDiagonal();
                    double diagonalAngle = label.GetDiagonalAngle().RadianToDegree();

                    // Uses sine of the rotation plus the diagonal angle: 30 and 20 give diagonal
                    // times sin 50.
                    double a = angle + diagonalAngle;
                    offset -= currentDiagonalLength * a.GetSine();
                }
                else if (angle > 90 && angle < 180)
                {
                    double a = angle - 90;
                    offset -= label.CalculatedWidth * a.GetCosine();
                }
                else if (angle > 180 && angle < 270)
                {
                }
                else if (angle > 270 && angle < 360)
                {
                    double a = 360 - angle;
                    offset -= label.CalculatedHeight * a.GetCosine();
                }
            }

            return offset;
        }

        /// <summary>
        /// Horizontal Inside label on the secondary side: starts at +2 and adds extents, the
        /// reverse of the primary Inside case.
        /// </summary>
        private double GetPerpendicularOffsetForRotationHorizontalSecondaryInside(AxisLabel label)
        {
            double offset = INITIAL_PERPENDICULAR_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                // This if stands apart from the chain below: 180 adds the height and then falls
                // through the later ranges without a match.
                if (angle == 180)
                {
                    offset += label.CalculatedHeight;
                }
                if (angle == 270)
                {
                    offset += label.CalculatedWidth;
                }
                else if (angle > 0 && angle < 90)
                {
                }
                else if (angle > 90 && angle < 180)
                {
                    double a = 180 - angle;
                    offset += label.CalculatedHeight * a.GetCosine();
                }
                else if (angle > 180 && angle < 270)
                {
                    // a may be negative, e.g. 250 with diagonal angle 30 gives -10; the cosine
                    // ignores the sign.
                    double a = 270-angle-label.GetDiagonalAngle().RadianToDegree();
                    offset += label.GetDiagonal() * a.GetCosine();
                }
                else if (angle > 270 && angle < 360)
                {
                    double a = angle - 270;
                    offset += label.CalculatedWidth * a.GetCosine();
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Inside label on the primary side: starts at +2 and adds extents.
        /// </summary>
        private double GetPerpendicularOffsetForRotationVerticalPrimaryInside(AxisLabel label)
        {
            double offset = INITIAL_PERPENDICULAR_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                // Separate from the chain below; 90 adds the height and then matches no later
                // range.
                if (angle == 90)
                {
                    offset += label.CalculatedHeight;
                }
                if (angle == 180 || angle == -180)
                {
                    offset += label.CalculatedWidth;
                }
                else if (angle > 0 && angle < 90)
                {
                    double a = 90 - angle;
                    // At 30 degrees a is 60, adding height times cos 60.
                    offset += label.CalculatedHeight * a.GetCosine();
                }
                else if (angle > 90 && angle < 180)
                {
                    // a may be negative; the cosine term is unaffected by its sign.
                    double a = 180 - angle - label.GetDiagonalAngle().RadianToDegree();
                    offset += label.GetDiagonal() * a.GetCosine();
                }
                else if (angle > 180 && angle < 270)
                {
                    double a = angle - 180;
                    offset += label.CalculatedWidth * a.GetCosine();
                }
                else if (angle > 270)
                {
                }
            }

            return offset;
        }

        /// <summary>
        /// Vertical Inside label on the secondary side: starts at -2 and subtracts extents;
        /// unrotated width 30 gives -32.
        /// </summary>
        private double GetPerpendicularOffsetForRotationVerticalSecondaryInside(AxisLabel label)
        {
            double offset = -INITIAL_PERPENDICULAR_OFFSET_INSIDE;

            if (label != null)
            {
                double angle = GetLabelRotationAngle(label);

                if (angle == 0)
                {
                    offset -= label.CalculatedWidth;
                }
                else if (angle == 270)
                {
                    offset -= label.CalculatedHeight;
                }
                else if (angle > 0 && angle < 90)
                {
                    // The width is scaled by cos of the angle itself, e.g. 60 uses cos 60.
                    offset -= label.CalculatedWidth * angle.GetCosine();
                }
                else if (angle > 90 && angle < 180)
                {
                }
                else if (angle > 180 && angle < 270)
                {
                    double a = 270 - angle;
                    offset -= label.CalculatedHeight * a.GetCosine();
                }
                else if (angle > 270 && angle < 360)
                {
                    // a can go negative here too; the cosine term is the same either way.
                    double a = 360 - angle - label.GetDiagonalAngle().RadianToDegree();
                    offset -= label.GetDiagonal() * a.GetCosine();
                }
            }

            return offset;
        }
        #endregion //Functions
    }
}
