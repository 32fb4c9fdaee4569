/*
 * Lays out a panel's children along one direction at positions given by their attached
 * CenterCoordinate values, and places them across that direction by alignment, label position and
 * primary or secondary location. Measure and arrange make the same three-way choice from
 * AvoidChildCollision, IsCollision, IsCollisionWithAlternation and AvoidChildCollisionByRotating:
 * keep collidable children in one row, alternate them between two rows, or rotate them by 90
 * degrees. Only children whose CheckForCollision attached property is true take part in collision
 * tests, which compare their extents along the axis in Children order. Arrange turns each center
 * into a start edge, rounds it and nudges it by a pixel or two, and gives opacity 0 to children
 * that are hidden or do not fit instead of arranging them. Changes to four of the attached
 * properties re-measure the parent panel, while the panel's own properties only raise
 * PropertyChanged.
 */
namespace Dalravia.Charts {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Dalravia.CodeGen;

    /// <summary>
    /// Each attribute names one of the six instance properties registered below, with the same type
    /// and default value as its registration.
    /// </summary>
    [DependencyPropertyDecl("Location", "AxisLocation", AxisLocation.Primary,
        "Gets or sets the location of the axis panel.")]
    [DependencyPropertyDecl("LabelsPosition", "AxisLabelPosition", AxisLabelPosition.Outside,
        "Gets or sets the position of labels on the axis panel.")]
    [DependencyPropertyDecl("AvoidChildCollisionByRotating", "bool", true,
        "Gets or sets whether labels should rotated to avoid collision.")]
    [DependencyPropertyDecl("LabelOverflowAllowed", "bool", false,
        "Gets or sets whether overflow of labels is allowed on the panel.")]
    [DependencyPropertyDecl("Orientation", "Orientation", Orientation.Vertical,
        "Gets or sets the orientation of the axis panel.")]
    [DependencyPropertyDecl("AvoidChildCollision", "bool", false,
        "Gets or sets whether child collision should be avoided. If set to true, children that would " +
        "collide and have the <see cref='CheckForCollisionProperty'/> attached property set to true " +
        "will be positioned to attempt to avoid colliding.")]
    class AxisPanel : Panel, INotifyPropertyChanged {

        #region Dependency Properties

        /// <summary>
        /// Default true. When avoidance is on and children still overlap every other one, true
        /// makes arrange rotate collidable children by 90 degrees instead of using two alternating
        /// rows.
        /// </summary>
        public static readonly DependencyProperty AvoidChildCollisionByRotatingProperty = DependencyProperty.Register(
            "AvoidChildCollisionByRotating",
            typeof(bool),
            typeof(AxisPanel),
            new PropertyMetadata(true, OnAvoidChildCollisionByRotatingPropertyChanged));

        public bool AvoidChildCollisionByRotating
        {
            get { return Convert.ToBoolean(GetValue(AvoidChildCollisionByRotatingProperty)); }
            set { SetValue(AvoidChildCollisionByRotatingProperty, value); }
        }

        /// <summary>
        /// Raises PropertyChanged only. The metadata is plain PropertyMetadata with no layout
        /// flags, and none of the six callbacks invalidates measure or arrange, so a new value
        /// takes effect on the next layout pass.
        /// </summary>
        private static void OnAvoidChildCollisionByRotatingPropertyChanged(DependencyObject d,
                                                                           DependencyPropertyChangedEventArgs e) {
            var panel = d as AxisPanel;
            panel.OnPropertyChanged("AvoidChildCollisionByRotating");
        }

        /// <summary>
        /// When false, IsCollision is never evaluated and every child goes in a single row; when
        /// true, overlapping collidable children enlarge the panel and are moved or rotated.
        /// </summary>
        public static readonly DependencyProperty AvoidChildCollisionProperty = DependencyProperty.Register(
            "AvoidChildCollision",
            typeof(bool),
            typeof(AxisPanel),
            new PropertyMetadata(false, OnAvoidChildCollisionPropertyChanged));

        public bool AvoidChildCollision
        {
            get { return Convert.ToBoolean(GetValue(AvoidChildCollisionProperty)); }
            set { SetValue(AvoidChildCollisionProperty, value); }
        }

        private static void OnAvoidChildCollisionPropertyChanged(DependencyObject d,
                                                                 DependencyPropertyChangedEventArgs e) {
            var panel = d as AxisPanel;
            panel.OnPropertyChanged("AvoidChildCollision");
        }

        /// <summary>
        /// Vertical lays children out along x, with Width as the parallel length and x as the
        /// parallel offset; Horizontal lays them out along y with Height as the parallel length.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(Orientation),
            typeof(AxisPanel),
            new PropertyMetadata(Orientation.Vertical, OnOrientationPropertyChanged));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OnOrientationPropertyChanged(DependencyObject d,
                                                         DependencyPropertyChangedEventArgs e) {
            var panel = d as AxisPanel;
            panel.OnPropertyChanged("Orientation");
        }

        /// <summary>
        /// The offset helpers branch on this value to pick which alternating row comes first, where
        /// inside labels go, and the sign of one- or two-pixel nudges.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            "Location",
            typeof(AxisLocation),
            typeof(AxisPanel),
            new PropertyMetadata(AxisLocation.Primary, OnLocationPropertyChanged));

        public AxisLocation Location
        {
            get { return (AxisLocation)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        private static void OnLocationPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e) {
            var panel = d as AxisPanel;
            panel.OnPropertyChanged("Location");
        }

        /// <summary>
        /// Outside makes the panel report its children's extent across the axis; Inside reports
        /// only 0.1 there and also forces the bounds check in CanDisplayElement on.
        /// </summary>
        public static readonly DependencyProperty LabelsPositionProperty = DependencyProperty.Register(
            "LabelsPosition",
            typeof(AxisLabelPosition),
            typeof(AxisPanel),
            new PropertyMetadata(AxisLabelPosition.Outside, OnLabelsPositionPropertyChanged));

        public AxisLabelPosition LabelsPosition
        {
            get { return (AxisLabelPosition)GetValue(LabelsPositionProperty); }
            set { SetValue(LabelsPositionProperty, value); }
        }

        private static void OnLabelsPositionPropertyChanged(DependencyObject d,
                                                            DependencyPropertyChangedEventArgs e) {
            var panel = d as AxisPanel;
            panel.OnPropertyChanged("LabelsPosition");
        }

        /// <summary>
        /// Honoured only when LabelsPosition is Outside; then true skips the bounds check, so
        /// children may be arranged partly outside the panel.
        /// </summary>
        public static readonly DependencyProperty LabelOverflowAllowedProperty = DependencyProperty.Register(
            "LabelOverflowAllowed",
            typeof(bool),
            typeof(AxisPanel),
            new PropertyMetadata(false, OnLabelOverflowAllowedPropertyChanged));

        public bool LabelOverflowAllowed
        {
            get { return Convert.ToBoolean(GetValue(LabelOverflowAllowedProperty)); }
            set { SetValue(LabelOverflowAllowedProperty, value); }
        }

        private static void OnLabelOverflowAllowedPropertyChanged(DependencyObject d,
                                                                  DependencyPropertyChangedEventArgs e) {
            var panel = d as AxisPanel;
            panel.OnPropertyChanged("LabelOverflowAllowed");
        }

        #endregion

        #region Attached Properties

        /// <summary>
        /// Position of a child's center along the axis; arrange and the collision test subtract
        /// half the child's parallel length to get its start edge.
        /// </summary>
        public static readonly DependencyProperty CenterCoordinateProperty = DependencyProperty.RegisterAttached(
            "CenterCoordinate",
            typeof(double),
            typeof(AxisPanel),
            new PropertyMetadata(OnCenterCoordinatePropertyChanged));

        /// <summary>
        /// Returns the raw attached value; the private overload that also takes the panel converts
        /// it to a start edge.
        /// </summary>
        public static double GetCenterCoordinate(UIElement element) {
            ArgumentValidation.AssertNotNull(element, "element");
            return (double)element.GetValue(CenterCoordinateProperty);
        }

        public static void SetCenterCoordinate(UIElement element, double value) {
            ArgumentValidation.AssertNotNull(element, "element");
            element.SetValue(CenterCoordinateProperty, value);
        }

        public static void OnCenterCoordinatePropertyChanged(DependencyObject dependencyObject,
                                                             DependencyPropertyChangedEventArgs eventArgs) {
            var element = dependencyObject as UIElement;

            // Only a child whose visual parent is an AxisPanel triggers a re-measure; otherwise
            // the value is just stored until the next layout pass reads it.
            var axisPanel = VisualTreeHelper.GetParent(element) as AxisPanel;
            if(axisPanel != null) {
                axisPanel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// For a collidable child with Position Inside, true also moves it half its parallel length
        /// along the axis, forward for Vertical and backward for Horizontal.
        /// </summary>
        public static readonly DependencyProperty ShiftIfInsideProperty = DependencyProperty.RegisterAttached(
           "ShiftIfInside",
           typeof(bool),
           typeof(AxisPanel),
           new PropertyMetadata(OnShiftIfInsidePropertyChanged));

        public static bool GetShiftIfInside(UIElement element) {
            ArgumentValidation.AssertNotNull(element, "element");
            return (bool)element.GetValue(ShiftIfInsideProperty);
        }

        public static void SetShiftIfInside(UIElement element, bool value) {
            ArgumentValidation.AssertNotNull(element, "element");
            element.SetValue(ShiftIfInsideProperty, value);
        }

        public static void OnShiftIfInsidePropertyChanged(DependencyObject dependencyObject,
                                                          DependencyPropertyChangedEventArgs eventArgs) {
            var element = dependencyObject as UIElement;

            var axisPanel = VisualTreeHelper.GetParent(element) as AxisPanel;
            if(axisPanel != null) {
                axisPanel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Marks a child for collision tests, alternation, rotation and the inside-label
        /// transforms; children without it are only aligned and nudged.
        /// </summary>
        public static readonly DependencyProperty CheckForCollisionProperty = DependencyProperty.RegisterAttached(
           "CheckForCollision",
           typeof(bool),
           typeof(AxisPanel),
           new PropertyMetadata(false, OnCheckForCollisionPropertyChanged));

        public static bool GetCheckForCollision(UIElement element) {
            ArgumentValidation.AssertNotNull(element, "element");
            return (bool)element.GetValue(CheckForCollisionProperty);
        }

        public static void SetCheckForCollision(UIElement element, bool value) {
            ArgumentValidation.AssertNotNull(element, "element");
            element.SetValue(CheckForCollisionProperty, value);
        }

        public static void OnCheckForCollisionPropertyChanged(DependencyObject dependencyObject,
                                                              DependencyPropertyChangedEventArgs eventArgs) {
            var element = dependencyObject as UIElement;

            var axisPanel = VisualTreeHelper.GetParent(element) as AxisPanel;
            if(axisPanel != null) {
                axisPanel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Read only for collidable children; Inside replaces their perpendicular offset through
        /// TransformOutsideToInsidePerpendicularOffset.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached(
           "Position",
           typeof(AxisLabelPosition),
           typeof(AxisPanel),
           new PropertyMetadata(AxisLabelPosition.Outside, OnPositionPropertyChanged));

        public static AxisLabelPosition GetPosition(UIElement element) {
            ArgumentValidation.AssertNotNull(element, "element");
            return (AxisLabelPosition)element.GetValue(PositionProperty);
        }

        public static void SetPosition(UIElement element, AxisLabelPosition value) {
            ArgumentValidation.AssertNotNull(element, "element");
            element.SetValue(PositionProperty, value);
        }

        public static void OnPositionPropertyChanged(DependencyObject dependencyObject,
                                                     DependencyPropertyChangedEventArgs eventArgs) {
            var element = dependencyObject as UIElement;

            var axisPanel = VisualTreeHelper.GetParent(element) as AxisPanel;
            if(axisPanel != null) {
                axisPanel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Read during arrange: a child with this set gets opacity 0 and is not arranged in that
        /// pass.
        /// </summary>
        public static readonly DependencyProperty IsElementHiddenProperty = DependencyProperty.RegisterAttached(
           "IsElementHidden",
           typeof(bool),
           typeof(AxisPanel),
           new PropertyMetadata(false, OnIsElementHiddenPropertyChanged));

        public static bool GetIsElementHidden(UIElement element) {
            ArgumentValidation.AssertNotNull(element, "element");
            return (bool)element.GetValue(IsElementHiddenProperty);
        }

        public static void SetIsElementHidden(UIElement element, bool value) {
            ArgumentValidation.AssertNotNull(element, "element");
            element.SetValue(IsElementHiddenProperty, value);
        }

        public static void OnIsElementHiddenPropertyChanged(DependencyObject dependencyObject,
                                                            DependencyPropertyChangedEventArgs eventArgs) {
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The six property-change callbacks above are the only callers in this class.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            if(null != PropertyChanged) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// availableSize is ignored; the result depends only on the children and the panel's own
        /// properties.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            return MeasurePanelSize();
        }

        private double ConvertDegreesToRadians(double degrees) {
            return Math.PI * degrees / 180.0;
        }

        /// <summary>
        /// Measures every child with unbounded space and tracks the largest Width and the largest
        /// perpendicular length, using Width and Height that way whatever the Orientation, unlike
        /// arrange. Only the direction across the axis gets a size. Example: outside children 40x12
        /// and 30x16 with no collision give (0, 16) for Vertical and (40, 0) for Horizontal.
        /// </summary>
        public Size MeasurePanelSize() {
            double maxElementLength = 0.0;
            double maxElementPerpendicularLength = 0.0;

            if(Children.Count > 0) {
                var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
                foreach(UIElement element in Children) {
                    element.Measure(size);
                    Size correctedSize = GetCorrectedDesiredSize(element);
                    double elementPerpendicularLength = correctedSize.Height;
                    double parallelLength = correctedSize.Width;

                    Grid grid = element as Grid;
                    if(null != grid) {
                        TransformGroup transformGroup = grid.RenderTransform as TransformGroup;
                        if(null != transformGroup) {
                            // For a Grid that already has a TransformGroup, such as the one
                            // RotateElementBy90Degrees sets, the perpendicular length becomes the
                            // transformed bounds' height plus a quarter of the width. Example: a
                            // 40x10 grid rotated 90 degrees has bounds height 40, giving 40 + 40 /
                            // 4 = 50.
                            Rect bounds = transformGroup.TransformBounds(new Rect(0, 0, parallelLength, elementPerpendicularLength));
                            elementPerpendicularLength = bounds.Height + parallelLength / 4.0;

                            // The angle, folded into 0..360, picks the grid's VerticalAlignment:
                            // 180 or more aligns it to the bottom, anything less to the top.
                            // GetAlignedPerpendicularOffset later reads this alignment in Vertical
                            // orientation.
                            double angle = GetRotationAngle(element);
                            if(angle != 0.0) {
                                double convertedAngle = ConvertAngleToStandardRange(angle);
                                if(convertedAngle >= 180.0) {
                                    grid.VerticalAlignment = VerticalAlignment.Bottom;
                                }
                                else {
                                    grid.VerticalAlignment = VerticalAlignment.Top;
                                }
                            }
                        }
                    }

                    if(correctedSize.Width > maxElementLength) maxElementLength = correctedSize.Width;
                    if(elementPerpendicularLength > maxElementPerpendicularLength) maxElementPerpendicularLength = elementPerpendicularLength;
                }
            }

            double width = 0.0;
            double height = 0.0;

            // ArrangeOverride repeats these tests. No avoidance or no neighbouring overlap keeps
            // the largest extents. Overlap that alternation cures, or disabled rotation, doubles
            // both for two rows. Otherwise rotation is used and both become the larger maximum,
            // because a rotated child swaps its length and width. Example: maxima 40 and 12 give
            // 80x24 doubled or 40x40 rotated.
            if(!AvoidChildCollision || !IsCollision()) {
                width = maxElementLength;
                height = maxElementPerpendicularLength;
            }
            else {
                if(!IsCollisionWithAlternation() || !AvoidChildCollisionByRotating) {
                    width = 2 * maxElementLength;
                    height = 2 * maxElementPerpendicularLength;
                }
                else {
                    width = Math.Max(maxElementLength, maxElementPerpendicularLength);
                    height = Math.Max(maxElementLength, maxElementPerpendicularLength);
                }
            }

            var orientation = Orientation;

            // Along the axis the size is 0, which is why ArrangeChildren falls back on ActualWidth
            // or ActualHeight for the panel's parallel length.
            if(LabelsPosition == AxisLabelPosition.Outside) {
                if(orientation == Orientation.Vertical) {
                    return new Size(0.0, height);
                }
                else {
                    return new Size(width, 0.0);
                }
            }
            else {
                if(orientation == Orientation.Vertical) {
                    return new Size(0.0, 0.1);
                }
                else {
                    return new Size(0.1, 0.0);
                }
            }
        }

        /// <summary>
        /// Picks the same mode as MeasurePanelSize; alternate and rotate are never passed as true
        /// together, and finalSize is returned unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) {
            if(!AvoidChildCollision || !IsCollision()) {
                ArrangeChildren(false, false);
            }
            else {
                if(!IsCollisionWithAlternation() || !AvoidChildCollisionByRotating) {
                    ArrangeChildren(true, false);
                }
                else {
                    ArrangeChildren(false, true);
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Collects the values the per-child overload needs. offset is the largest perpendicular
        /// length among all children (Height for Vertical, Width for Horizontal) and becomes the
        /// second-row distance when alternating. The parallel length is the larger of the desired
        /// and actual size along the axis, and the perpendicular length is the desired size across
        /// it.
        /// </summary>
        private void ArrangeChildren(bool alternate, bool rotate) {
            double offset = 0.0;
            Func<UIElement, double> itemLengthSelector = null;

            var orientation = Orientation;

            if(orientation == Orientation.Vertical) {
                itemLengthSelector = x => GetCorrectedDesiredSize(x).Height;
            }
            else if(orientation == Orientation.Horizontal) {
                itemLengthSelector = x => GetCorrectedDesiredSize(x).Width;
            }

            // The Count check matters because Max throws on an empty sequence of doubles.
            if(Children.Count > 0) {
                offset = Children.OfType<UIElement>().Select(x => itemLengthSelector(x)).Max();
            }

            double panelParallelLength = 0.0;
            double panelPerpendicularLength = 0.0;

            if(orientation == Orientation.Vertical) {
                panelParallelLength = Math.Max(DesiredSize.Width, ActualWidth);
                panelPerpendicularLength = DesiredSize.Height;
            }
            else if(orientation == Orientation.Horizontal) {
                panelParallelLength = Math.Max(DesiredSize.Height, ActualHeight);
                panelPerpendicularLength = DesiredSize.Width;
            }

            ArrangeChildren(alternate, rotate, offset, panelParallelLength, panelPerpendicularLength);
        }

        /// <summary>
        /// Places children in Children order. The parallel offset starts as the child's start edge.
        /// The perpendicular offset comes from alternation for collidable children in alternate
        /// mode and from alignment otherwise. Both are then rounded and nudged and converted for
        /// inside labels and the secondary location. The child is then arranged with x and y
        /// swapped for Horizontal, or made transparent.
        /// </summary>
        private void ArrangeChildren(bool alternate, bool rotate,
                                     double maxElementPerpendicularLength,
                                     double panelParallelLength, double panelPerpendicularLength) {

            // Number of collidable elements.
            int collidableElementsCounter = 0;

            var orientation = Orientation;
            var avoidCollision = AvoidChildCollision;
            var location = Location;

            // Each child is cast to FrameworkElement because the alignment helpers read
            // HorizontalAlignment and VerticalAlignment.
            foreach(FrameworkElement element in Children) {
                bool isCollisionDetection = GetCheckForCollision(element);
                double parallelOffset = GetCenterCoordinate(this, element);
                double perpendicularOffset = 0.0;
                double perpendicularLength = 0.0;
                double parallelLength = 0.0;
                Size correctedSize = GetCorrectedDesiredSize(element);

                if (orientation == Orientation.Vertical) {
                    parallelLength = correctedSize.Width;
                    perpendicularLength = correctedSize.Height;
                }
                else if(orientation == Orientation.Horizontal) {
                    parallelLength = correctedSize.Height;
                    perpendicularLength = correctedSize.Width;
                }

                // Only collidable children advance the counter, so alternation skips over
                // non-collidable children between them. In rotate mode every collidable child's
                // RenderTransform is replaced on each arrange.
                if(avoidCollision && isCollisionDetection) {
                    if(alternate) {
                        perpendicularOffset = GetAlternatingPerpendicularOffset(maxElementPerpendicularLength, collidableElementsCounter);
                    }

                    if(rotate) {
                        RotateElementBy90Degrees(element, parallelLength, perpendicularLength);
                    }

                    collidableElementsCounter++;
                }

                // Collidable children in alternate mode keep their row offset; every other child
                // is positioned by its alignment, and Stretch leaves the offset at 0.
                if(!isCollisionDetection || !alternate) {
                    perpendicularOffset = GetAlignedPerpendicularOffset(perpendicularOffset, element, panelPerpendicularLength, perpendicularLength);
                }

                parallelOffset = GetAdjustedParallelOffset(element, parallelOffset, panelParallelLength, isCollisionDetection);
                // onOutside is true for alternate-mode children whose offset is still 0 here, such
                // as first-row collidable children; for Horizontal with Left or Right alignment it
                // halves the panel length used.
                perpendicularOffset = GetAdjustedPerpendicularOffset(element, perpendicularOffset, perpendicularLength, panelPerpendicularLength, alternate && (perpendicularOffset == 0));

                if(isCollisionDetection && GetPosition(element) == AxisLabelPosition.Inside) {
                    // The inside transform discards the adjusted perpendicular offset and sets a
                    // fresh one; the secondary shift below is still applied after it.
                    perpendicularOffset = TransformOutsideToInsidePerpendicularOffset(perpendicularOffset, perpendicularLength, rotate, parallelLength);
                    if(GetShiftIfInside(element)) {
                        parallelOffset = TransformOutsideToInsideParallelOffset(parallelOffset, parallelLength);
                    }
                }

                if(location == AxisLocation.Secondary) {
                    perpendicularOffset = TransformFromPrimaryToSecondaryPerpendicularOffset(perpendicularOffset);
                }

                // Rotate mode changes this length for every child, collidable or not. Example:
                // Vertical, 40x10 child, rotate → 10 / 2 = 5 instead of 40.
                double correctionForRotatedItems = parallelLength;
                if(rotate) {
                    // Label has been rotated 90 degrees, so its height is its width and and conversely.
                    correctionForRotatedItems = perpendicularLength / 2.0;
                }

                // Hidden or out-of-range children are not arranged in this pass; opacity goes back
                // to 1 once they qualify again.
                if(GetIsElementHidden(element) || !CanDisplayElement(parallelOffset, correctionForRotatedItems, panelParallelLength)) {
                    element.Opacity = 0;
                }
                else {
                    element.Opacity = 1;
                    if(Orientation == Orientation.Vertical) {
                        element.Arrange(new Rect(parallelOffset, perpendicularOffset, parallelLength, perpendicularLength));
                    }
                    else if(Orientation == Orientation.Horizontal) {
                        element.Arrange(new Rect(perpendicularOffset, parallelOffset, perpendicularLength, parallelLength));
                    }
                }
            }
        }

        /// <summary>
        /// Math.Round uses its default midpoint rule, rounding to even (2.5 → 2). The child is then
        /// moved off the panel's ends by a pixel or two, and collidable children move back one
        /// pixel. Example, Horizontal and collidable: 0 → 2 → 1. Vertical with panel length 200 and
        /// offset 200: → 198 → 197.
        /// </summary>
        private double GetAdjustedParallelOffset(FrameworkElement element, double parallelOffset, double panelParallelLength, bool isCollisionDetection) {
            parallelOffset = Math.Round(parallelOffset);
            if(Orientation == Orientation.Horizontal) {
                if(parallelOffset == 0) {
                    parallelOffset += 2;
                }
                if(parallelOffset == panelParallelLength) {
                    parallelOffset -= 1;
                }
                if(isCollisionDetection && parallelOffset > 0) {
                    parallelOffset -= 1;
                }
            }
            else {
                if(parallelOffset == 0) {
                    parallelOffset += 1;
                }
                if(parallelOffset == panelParallelLength) {
                    parallelOffset -= 2;
                }
                if(isCollisionDetection && parallelOffset > 0) {
                    parallelOffset -= 1;
                }
            }

            return parallelOffset;
        }

        /// <summary>
        /// Vertical only moves a secondary-location child from 0 to 1. Horizontal re-derives the
        /// offset from HorizontalAlignment. Left on the primary side and Right on either side go to
        /// panel minus length, or half the panel minus length when onOutside; Left then gains one
        /// pixel. Example: panel 60, length 20, Right → 40, or 10 with onOutside.
        /// </summary>
        private double GetAdjustedPerpendicularOffset(FrameworkElement element, double perpendicularOffset, 
            double elementPerpendicularLength, double panelPerpendicularLength, bool onOutside) {

            perpendicularOffset = Math.Round(perpendicularOffset);

            if (Orientation == Orientation.Vertical) {
                if (perpendicularOffset == 0) {
                    if(Location == AxisLocation.Secondary) {
                        perpendicularOffset += 1;
                    }
                }
            }
            else {
                if(element.HorizontalAlignment == HorizontalAlignment.Left) {
                    if (Location == AxisLocation.Primary) {
                        if(onOutside) {
                            perpendicularOffset = panelPerpendicularLength / 2.0 - elementPerpendicularLength;
                        }
                        else {
                            perpendicularOffset = panelPerpendicularLength - elementPerpendicularLength;
                        }
                    }
                    perpendicularOffset += 1;
                }
                else if(element.HorizontalAlignment == HorizontalAlignment.Right) {
                    if(onOutside) {
                        perpendicularOffset = panelPerpendicularLength / 2.0 - elementPerpendicularLength;
                    }
                    else {
                        perpendicularOffset = panelPerpendicularLength - elementPerpendicularLength;
                    }
                }

                // The ceiling matters for values computed after the earlier Math.Round, such as 61
                // / 2 - 20 = 10.5 → 11. A result of 0 then becomes 2 on the primary side and -1 on
                // the secondary side.
                perpendicularOffset = RoundPerpendicularOffsetForVerticalAxes( perpendicularOffset );

                if(perpendicularOffset == 0) {
                    if (Location == AxisLocation.Primary) {
                        perpendicularOffset += 2;
                    }
                    else {
                        perpendicularOffset -= 1;
                    }
                }
            }

            return perpendicularOffset;
        }

        private double RoundPerpendicularOffsetForVerticalAxes(double perpendicularOffset) {
            return Math.Ceiling(perpendicularOffset);
        }

        /// <summary>
        /// Accepts any offset when overflow is allowed and labels are Outside. Otherwise the child
        /// must fit completely: 0 ≤ offset ≤ panel length minus its length. Example: panel 100,
        /// length 30 → offsets 0..70 are shown and 71 is hidden. Both orientation branches apply
        /// the same two tests.
        /// </summary>
        private bool CanDisplayElement(double parallelOffset, double parallelLength, double panelParallelLength) {
            if (!LabelOverflowAllowed || LabelsPosition == AxisLabelPosition.Inside) {
                if (Orientation == Orientation.Vertical) {
                    if (parallelOffset < 0) return false;
                    if (parallelOffset > panelParallelLength - parallelLength) return false;
                }
                else if (Orientation == Orientation.Horizontal) {
                    if (parallelOffset > panelParallelLength - parallelLength) return false;
                    if (parallelOffset < 0) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Vertical reads VerticalAlignment and Horizontal reads HorizontalAlignment. The far end
        /// (Bottom or Right) gets panel minus length rounded up, Center gets half of that
        /// unrounded, the near end gets 0, and Stretch keeps the incoming offset. Example: panel
        /// 25, length 12 → Bottom 13, Center 6.5.
        /// </summary>
        private double GetAlignedPerpendicularOffset(double perpendicularOffset, FrameworkElement element, double panelPerpendicularLength, double perpendicularLength) {
            if (Orientation == Orientation.Horizontal) {
                if(element.HorizontalAlignment == HorizontalAlignment.Right) {
                    perpendicularOffset = Math.Ceiling( panelPerpendicularLength - perpendicularLength );
                }
                else if(element.HorizontalAlignment == HorizontalAlignment.Center) {
                    perpendicularOffset = (panelPerpendicularLength - perpendicularLength) / 2;
                }
                else if(element.HorizontalAlignment == HorizontalAlignment.Left) {
                    perpendicularOffset = 0;
                }
            }
            else {
                if(element.VerticalAlignment == VerticalAlignment.Bottom) {
                    perpendicularOffset = Math.Ceiling( panelPerpendicularLength - perpendicularLength );
                }
                else if(element.VerticalAlignment == VerticalAlignment.Center) {
                    perpendicularOffset = (panelPerpendicularLength - perpendicularLength) / 2;
                }
                else if(element.VerticalAlignment == VerticalAlignment.Top) {
                    perpendicularOffset = 0;
                }
            }

            return perpendicularOffset;
        }

        /// <summary>
        /// Called only when ShiftIfInside is true for a collidable Inside child.
        /// </summary>
        private double TransformOutsideToInsideParallelOffset(double parallelOffset, double parallelLength) {
            if (Orientation == Orientation.Vertical) {
                parallelOffset += parallelLength / 2.0;
            }
            else if (Orientation == Orientation.Horizontal) {
                parallelOffset -= parallelLength / 2.0;
            }

            return parallelOffset;
        }

        /// <summary>
        /// Replaces the offset rather than adjusting it. Primary Vertical puts the child a full
        /// perpendicular length before the origin, or its parallel length when rotated since
        /// rotation swaps the dimensions. Secondary Vertical and Primary Horizontal use 0, and
        /// Secondary Horizontal uses minus the perpendicular length. Example: a 40x12 Vertical
        /// primary label → -12, or -40 when rotated.
        /// </summary>
        private double TransformOutsideToInsidePerpendicularOffset(double perpendicularOffset, double perpendicularLength, bool rotate, double parallelLength) {
            if(Orientation == Orientation.Vertical) {
                if(Location == AxisLocation.Primary) {
                    if (!rotate) {
                        perpendicularOffset = -1 * perpendicularLength;
                    }
                    else {
                        perpendicularOffset = -1 * parallelLength;
                    }
                }
                else {
                    perpendicularOffset = 0;
                }
            }
            else {
                if(Location == AxisLocation.Primary) {
                    perpendicularOffset = 0;
                }
                else {
                    perpendicularOffset = -1 * perpendicularLength;
                }
            }

            return perpendicularOffset;
        }

        /// <summary>
        /// Vertical offsets pass through unchanged.
        /// </summary>
        private double TransformFromPrimaryToSecondaryPerpendicularOffset(double perpendicularOffset) {
            if (Orientation == Orientation.Horizontal) {
                perpendicularOffset -= 1;
            }

            return perpendicularOffset;
        }

        /// <summary>
        /// Even counters (0, 2, ...) are not positive. On the primary side they stay at 0 and odd
        /// ones move out by offset, and the secondary side reverses this. Example with offset 20:
        /// primary 0, 20, 0, 20; secondary 20, 0, 20, 0.
        /// </summary>
        private double GetAlternatingPerpendicularOffset(double offset, int collidableElementsCounter) {
            bool positive = collidableElementsCounter % 2 == 1;
            if(Location == AxisLocation.Primary) {
                if(positive) {
                    return offset;
                }
                else {
                    return 0;
                }
            }
            else {
                if(positive) {
                    return 0;
                }
                else {
                    return offset;
                }
            }
        }

        /// <summary>
        /// Vertical rotates 90 degrees about the top-left corner, then shifts. With outside labels
        /// the shift centers the rotated box over the original one and moves it 2 pixels down, or
        /// up for Secondary. Example: 40x10 → rotated x -10..0, shifted by 25 → 15..25, centered on
        /// 20. Inside labels shift only by half the height, here 5, centering on the original left
        /// edge. Horizontal rotates about the box's center and shifts right by half its width.
        /// </summary>
        private void RotateElementBy90Degrees(UIElement element, double parallelLength, double perpendicularLength) {
            var transformGroup = new TransformGroup();

            if(Orientation == Orientation.Vertical) {
                transformGroup.Children.Add(new RotateTransform { Angle = 90.0 });

                if(LabelsPosition == AxisLabelPosition.Outside) {
                    double outsideLabelOffset = 2.0;
                    if(Location == AxisLocation.Secondary) {
                        outsideLabelOffset = -2.0;
                    }
                    transformGroup.Children.Add(new TranslateTransform { X = parallelLength / 2.0 + perpendicularLength / 2.0, Y = outsideLabelOffset });
                }
                else {
                    transformGroup.Children.Add(new TranslateTransform { X = perpendicularLength / 2.0 });
                }
            }
            else if(Orientation == Orientation.Horizontal) {
                transformGroup.Children.Add(new RotateTransform { Angle = 90.0, CenterX = perpendicularLength / 2.0, CenterY = parallelLength / 2.0 });
                transformGroup.Children.Add(new TranslateTransform { X = perpendicularLength / 2.0 });
            }

            // Any earlier RenderTransform is replaced and nothing in this class clears it, so for
            // Grid children MeasurePanelSize and ElementsCollide see the rotation on later passes.
            element.RenderTransform = transformGroup;

            SetCorrectedAlignment(element);
        }

        /// <summary>
        /// Only Grid children in Vertical orientation with Outside labels change; Top overrides the
        /// Bottom that MeasurePanelSize gives for angles of 180 or more.
        /// </summary>
        private void SetCorrectedAlignment(UIElement element) {
            Grid grid = element as Grid;
            if(null == grid || Orientation == Orientation.Horizontal) {
                return;
            }

            // The conversion from standard to inverted MAY have switched the alignment
            if(LabelsPosition == AxisLabelPosition.Outside) {
                grid.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        /// <summary>
        /// Compares each collidable child only with the next one in Children order, not sorted by
        /// coordinate; fewer than two collidable children returns false.
        /// </summary>
        private bool IsCollision() {
            var collidablesList = Children.OfType<UIElement>().Where(x => GetCheckForCollision(x)).ToList();

            for(int i = 0; i < collidablesList.Count - 1; i++) {
                if(ElementsCollide(collidablesList[i], collidablesList[i + 1])) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares each collidable child with the one two places later, the pair that would share
        /// a row when alternating; fewer than three collidable children returns false.
        /// </summary>
        private bool IsCollisionWithAlternation() {
            var collidablesList = Children.OfType<UIElement>().Where(x => GetCheckForCollision(x)).ToList();

            for(int i = 0; i < collidablesList.Count - 2; i++) {
                if(ElementsCollide(collidablesList[i], collidablesList[i + 2])) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The C# % operator keeps the dividend's sign, so angles below -360 still come out
        /// negative and are folded up. Examples: 450 → 90, -30 → 330, -450 → -90 → 270.
        /// </summary>
        private double ConvertAngleToStandardRange(double angle) {
            double convertedAngle = (angle + 360.0) % 360.0;
            if(convertedAngle < 0.0) {
                convertedAngle = 360.0 - Math.Abs(convertedAngle);
            }

            return convertedAngle;
        }

        /// <summary>
        /// Returns the angle of the first RotateTransform in a Grid's TransformGroup; any other
        /// child or transform, including a lone RotateTransform, gives 0.
        /// </summary>
        private double GetRotationAngle(UIElement element) {
            Grid grid = element as Grid;
            if(null != grid) {
                TransformGroup transformGroup = grid.RenderTransform as TransformGroup;
                if(null != transformGroup) {
                    foreach(Transform transform in transformGroup.Children) {
                        RotateTransform rotateTransform = transform as RotateTransform;
                        if(null != rotateTransform) return rotateTransform.Angle;
                    }
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Works on start-edge coordinates from the private GetCenterCoordinate overload, then adds
        /// and subtracts half a size again. Vertical compares widths and reports overlap when the
        /// lower child's end passes the higher child's start. It returns false whenever element1 is
        /// a rotated Grid. Example: coordinates 10 and 30, both 30 wide: 10 + 15 = 25 &gt; 30 - 15
        /// = 15, so they collide.
        /// </summary>
        private bool ElementsCollide(UIElement element1, UIElement element2) {
            double element1Center = GetCenterCoordinate(this, element1);
            double element2Center = GetCenterCoordinate(this, element2);

            if(Orientation == Orientation.Vertical) {
                // The overlap test uses each element's own size.
                var lowerElement = (element1Center < element2Center) ? element1 : element2;
                var higherElement = (lowerElement == element1) ? element2 : element1;

                var lowerSize = GetCorrectedDesiredSize(lowerElement);
                var higherSize = GetCorrectedDesiredSize(higherElement);

                double lowerCoordinate = (lowerElement == element1) ? element1Center : element2Center;
                double higherCoordinate = (higherElement == element1) ? element1Center : element2Center;

                double lower = lowerCoordinate + lowerSize.Width / 2.0;
                double higher = higherCoordinate - higherSize.Width / 2.0;

                double angle = GetRotationAngle(element1);
                if(angle != 0.0) {
                    // rotated elements (rotated 90 on either direction by default)
                    return false;
                }

                if(lower > higher) {
                    return true;
                }
            }
            else if(Orientation == Orientation.Horizontal) {
                // Horizontal runs the same overlap test with heights, taking the child with the
                // larger coordinate as the lower one.
                var lowerElement = (element1Center > element2Center) ? element1 : element2;
                var higherElement = (lowerElement == element1) ? element2 : element1;

                var lowerSize = GetCorrectedDesiredSize(lowerElement);
                var higherSize = GetCorrectedDesiredSize(higherElement);

                double lowerCoordinate = (lowerElement == element1) ? element1Center : element2Center;
                double higherCoordinate = (higherElement == element1) ? element1Center : element2Center;

                double lower = lowerCoordinate - lowerSize.Height / 2.0;
                double higher = higherCoordinate + higherSize.Height / 2.0;

                if(lower < higher) {
                    return true;
                }
            }

            return false;
        }

        // This is a workaround for some WPF issues regarding element sizing,
        // and handles the raw shapes we're using as well as the base UI elements.
        private static Size GetCorrectedDesiredSize(UIElement element) {
            // A Line's size comes from its endpoints with the stroke thickness as a floor, so a
            // straight line still gets some thickness, and reversed endpoints give thickness
            // instead of a negative size. Example: X1 = X2 = 0, Y1 = 0, Y2 = 8, thickness 1 → 1x8.
            Line line = element as Line;
            if(null != line) {
                double thickness = line.StrokeThickness;
                double width = Math.Max(thickness, line.X2 - line.X1);
                double height = Math.Max(thickness, line.Y2 - line.Y1);
                return new Size(width, height);
            }

            // Each call measures the element again and takes the largest of DesiredSize, explicit
            // Width or Height, and Actual size in each dimension; layout calls this many times per
            // child.
            FrameworkElement frameworkElement = element as FrameworkElement;
            if(null != frameworkElement) {
                frameworkElement.Measure(new Size(double.MaxValue, double.MaxValue));

                double width;
                double height;

                width = frameworkElement.DesiredSize.Width;

                if(!double.IsNaN(frameworkElement.Width)) {
                    width = Math.Max(width, frameworkElement.Width);
                }
                if(!double.IsNaN(frameworkElement.ActualWidth)) {
                    width = Math.Max(width, frameworkElement.ActualWidth);
                }

                height = frameworkElement.DesiredSize.Height;

                if(!double.IsNaN(frameworkElement.Height)) {
                    height = Math.Max(height, frameworkElement.Height);
                }
                if(!double.IsNaN(frameworkElement.ActualHeight)) {
                    height = Math.Max(height, frameworkElement.ActualHeight);
                }

                return new Size(width, height);
            }

            // no magic necessary, this is the base behavior
            element.Measure(new Size(double.MaxValue, double.MaxValue));
            return element.DesiredSize;
        }

        /// <summary>
        /// Turns the attached center into the start edge along the axis, using Width for Vertical
        /// and Height for Horizontal; only the panel's orientation is read. Example: center 50,
        /// width 20 → 40.
        /// </summary>
        private double GetCenterCoordinate(AxisPanel panel, UIElement element) {
            double coordinate = GetCenterCoordinate(element);

            // a label consisting of a grid might be rotated.
            // we want to normalize that - regardless of rotation, Width == "parallel size", and Height == "perpendicular size"
            Size size = GetCorrectedDesiredSize(element);
            double length = size.Width;

            if(panel.Orientation == Orientation.Horizontal) {
                length = size.Height;
            }

            coordinate -= length / 2.0;
            return coordinate;
        }
    }

}
