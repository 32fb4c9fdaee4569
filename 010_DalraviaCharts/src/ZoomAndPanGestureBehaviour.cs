namespace Dalravia.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Dalravia.Charts.GestureAttributes;
    using Dalravia.Charts.Primitives;
    using System.Windows.Threading;

	/// <summary>
	/// Represents a zoom/pan chart gesture behaviour that can be performed upon the target chart
	/// </summary>
	[SilverlightProperty("YZoomInScaleLimit", "double", 0.0,
   "Gets or sets the maximum zoom in scale level on the X axis. In Silverlight, zooming beyond a certain level is not allowed due to framework restrictions.")]
	[NotExposable]
	[SilverlightProperty("XZoomOutScaleLimit", "double", 1.0,
   "Gets or sets the maximum zoom out scale level on the X axis.")]
	[SilverlightProperty("YPanEnabled", "bool", true,
   "Gets or sets whether panning in the Y direction is enabled.")]
	[SilverlightProperty("ZoomOutAnimationDuration", "double", 0.3,
   "Gets or sets the duration of the zooming animation when zooming out in seconds")]
	[SilverlightProperty("XZoomInScaleLimit", "double", 0.0,
   "Gets or sets the maximum zoom in scale level on the X axis. In Silverlight, zooming beyond a certain level is not allowed due to framework restrictions.")]
	[SilverlightProperty("YZoomEnabled", "bool", true,
   "Gets or sets whether zooming in the Y direction is enabled.")]
	[SilverlightProperty("XPanEnabled", "bool", true,
   "Gets or sets whether panning in the X direction is enabled.")]
	[SilverlightProperty("YZoomOutScaleLimit", "double", 1.0,
   "Gets or sets the maximum zoom out scale level on the X axis.")]
	[SilverlightProperty("XZoomEnabled", "bool", true,
   "Gets or sets whether zooming in the X direction is enabled.")]
    public class ZoomAndPanGestureBehaviour : GestureBehaviourWithAxesBase
    {
        /// <summary>
        /// True from the time a zoom or pan is applied until the next rendered frame; while it is
        /// set, newer requests are held and replayed by the timers, so at most one change is
        /// applied per frame.
        /// </summary>
        private bool _animating;
        private Point _originalDragPoint;
        private Point _holdPoint;
        private Zoom _originalXAxisZoom;
        private Zoom _originalYAxisZoom;
        private Zoom _holdXZoom;
        private Zoom _holdYZoom;
        private double _originalX1;
        private double _originalX2;
        private double _originalY1;
        private double _originalY2;
        /// <summary>
        /// Both timers run on the UI thread at 10 ms; each replays the most recent held request
        /// once a frame has rendered and _animating has been cleared.
        /// </summary>
        private DispatcherTimer _dragTimer = new DispatcherTimer();
        private DispatcherTimer _zoomTimer = new DispatcherTimer();

		/// <summary>
        /// Initializes a new instance of the ZoomAndPanGestureBehaviour class.
        /// </summary>
        public ZoomAndPanGestureBehaviour() : base("PanAndZoom")
        {
            _zoomTimer.Tick += OnZoomTimerTick;
            _zoomTimer.Interval = TimeSpan.FromMilliseconds(10);
            _dragTimer.Tick += OnDragTimerTick;
            _dragTimer.Interval = TimeSpan.FromMilliseconds(10);
        }

		/// <summary>
        /// Helper property for the chart viewport width.
        /// </summary>
        private double ViewportWidth
        {
            get
            {
                if (Chart != null && Chart.ViewPort != null)
                    return Chart.ViewPort.ActualWidth;
                // These fallbacks are used only while there is no chart or viewport; the pinch
                // calculation reads the viewport directly and does not use them.
                return 300;
            }
        }

        /// <summary>
        /// Helper property for the chart viewport height.
        /// </summary>
        private double ViewportHeight
        {
            get
            {
                if (Chart != null && Chart.ViewPort != null)
                    return Chart.ViewPort.ActualHeight;
                return 200;
            }
        }

        /// <summary>
        /// Helper property for the zoom animation duration in milliseconds.
        /// </summary>
        private int ZoomOutAnimationDurationMs
        {
            get
            {
                return (int)Math.Round(ZoomOutAnimationDuration*1000f);
            }
        }

		#region Dependency properties

        /// <summary>
        /// Identifies the XPanEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty XPanEnabledProperty =
            DependencyProperty.Register(
                "XPanEnabled",
                typeof(bool),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(true, OnXPanEnabledPropertyChanged));
        
		/// <summary>
        /// Identifies the YPanEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty YPanEnabledProperty =
            DependencyProperty.Register(
                "YPanEnabled",
                typeof(bool),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(true, OnYPanEnabledPropertyChanged));
        
		/// <summary>
        /// Identifies the XZoomEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty XZoomEnabledProperty =
            DependencyProperty.Register(
                "XZoomEnabled",
                typeof(bool),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(true, OnXZoomEnabledPropertyChanged));
        
		/// <summary>
        /// Identifies the YZoomEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty YZoomEnabledProperty =
            DependencyProperty.Register(
                "YZoomEnabled",
                typeof(bool),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(true, OnYZoomEnabledPropertyChanged));
        
		/// <summary>
        /// Identifies the XZoomOutScaleLimit dependency property.
        /// </summary>
        public static readonly DependencyProperty XZoomOutScaleLimitProperty =
            DependencyProperty.Register(
                "XZoomOutScaleLimit",
                typeof(double),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(1.0, OnXZoomOutScaleLimitPropertyChanged));
        
		/// <summary>
        /// Identifies the YZoomOutScaleLimit dependency property.
        /// </summary>
        public static readonly DependencyProperty YZoomOutScaleLimitProperty =
            DependencyProperty.Register(
                "YZoomOutScaleLimit",
                typeof(double),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(1.0, OnYZoomOutScaleLimitPropertyChanged));
        
		/// <summary>
        /// Identifies the XZoomInScaleLimit dependency property.
        /// </summary>
        public static readonly DependencyProperty XZoomInScaleLimitProperty =
            DependencyProperty.Register(
                "XZoomInScaleLimit",
                typeof(double),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(0.0, OnXZoomInScaleLimitPropertyChanged));
        
		/// <summary>
        /// Identifies the YZoomInScaleLimit dependency property.
        /// </summary>
        public static readonly DependencyProperty YZoomInScaleLimitProperty =
            DependencyProperty.Register(
                "YZoomInScaleLimit",
                typeof(double),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(0.0, OnYZoomInScaleLimitPropertyChanged));
        
		/// <summary>
        /// Identifies the ZoomOutAnimationDuration dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomOutAnimationDurationProperty =
            DependencyProperty.Register(
                "ZoomOutAnimationDuration",
                typeof(double),
                typeof(ZoomAndPanGestureBehaviour),
                new PropertyMetadata(0.3, OnZoomOutAnimationDurationPropertyChanged));
        #endregion

        #region Dependency property accessors

        /// <summary>
        /// Gets or sets whether panning in the X direction is enabled.
        /// </summary>
        public bool XPanEnabled
        {
            get { return Convert.ToBoolean(GetValue(XPanEnabledProperty)); }
            set { SetValue(XPanEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether panning in the Y direction is enabled.
        /// </summary>
        public bool YPanEnabled
        {
            get { return Convert.ToBoolean(GetValue(YPanEnabledProperty)); }
            set { SetValue(YPanEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether zooming in the X direction is enabled.
        /// </summary>
        public bool XZoomEnabled
        {
            get { return Convert.ToBoolean(GetValue(XZoomEnabledProperty)); }
            set { SetValue(XZoomEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether zooming in the Y direction is enabled.
        /// </summary>
        public bool YZoomEnabled
        {
            get { return Convert.ToBoolean(GetValue(YZoomEnabledProperty)); }
            set { SetValue(YZoomEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum zoom out scale level on the X axis.
        /// </summary>
        public double XZoomOutScaleLimit
        {
            get { return (double)GetValue(XZoomOutScaleLimitProperty); }
            set { SetValue(XZoomOutScaleLimitProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum zoom out scale level on the Y axis.
        /// </summary>
        public double YZoomOutScaleLimit
        {
            get { return (double)GetValue(YZoomOutScaleLimitProperty); }
            set { SetValue(YZoomOutScaleLimitProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum zoom in scale level on the X axis.
        /// </summary>
        public double XZoomInScaleLimit
        {
            get { return (double)GetValue(XZoomInScaleLimitProperty); }
            set { SetValue(XZoomInScaleLimitProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum zoom in scale level on the Y axis.
        /// </summary>
        public double YZoomInScaleLimit
        {
            get { return (double)GetValue(YZoomInScaleLimitProperty); }
            set { SetValue(YZoomInScaleLimitProperty, value); }
        }

        /// <summary>
        /// Gets or sets the duration of the zooming animation when zooming out in seconds.
        /// </summary>
        public double ZoomOutAnimationDuration
        {
            get { return (double)GetValue(ZoomOutAnimationDurationProperty); }
            set { SetValue(ZoomOutAnimationDurationProperty, value); }
        }
        #endregion

        #region Property change handlers

        ///<summary>
        /// Called when [y zoom in scale limit property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnYZoomInScaleLimitPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("YZoomInScaleLimit");
        }

        /// <summary>
        /// Called when [x zoom in scale limit property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnXZoomInScaleLimitPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("XZoomInScaleLimit");
        }

        /// <summary>
        /// Called when [y zoom out scale limit property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnYZoomOutScaleLimitPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("YZoomOutScaleLimit");
        }

        /// <summary>
        /// Called when [x zoom out scale limit property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnXZoomOutScaleLimitPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("XZoomOutScaleLimit");
        }

        /// <summary>
        /// Called when [y zoom enabled property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnYZoomEnabledPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("YZoomEnabled");
        }

        /// <summary>
        /// Called when [x zoom enabled property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnXZoomEnabledPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("XZoomEnabled");
        }

        /// <summary>
        /// Called when [y pan enabled property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnYPanEnabledPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("YPanEnabled");
        }

        /// <summary>
        /// Called when [x pan enabled property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnXPanEnabledPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("XPanEnabled");
        }

        /// <summary>
        /// Called when [zoom out animation duration property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnZoomOutAnimationDurationPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as ZoomAndPanGestureBehaviour;
            control.OnPropertyChanged("ZoomOutAnimationDuration");
        }
        #endregion

        /// <summary>
        /// Performs operations at the start of a drag
        /// </summary>
        /// <param name="startPoint">The point at which the drag started.</param>
        public override void DragStarted(Point startPoint)
        {
            	// Pan offsets are measured from this point, and ChangeRequiredZoomOffsetOnDrag
            	// moves it forward after every applied step.
            	_originalDragPoint=startPoint;
				// Axis rendering is switched off for the length of the gesture and switched back
				// on in DragEnded; a drag that never ends leaves it off.
				Chart.SetAxisRenderingEnabledState(false);
        }

        /// <summary>
        /// Performs operations during a drag
        /// </summary>
        /// <param name="startPoint">The point as which the drag started</param>
        /// <param name="horizontalChange">The horizontal position change from the drag start point.</param>
        /// <param name="verticalChange">The vertical position change from the drag start point.</param>
        public override void Dragging(Point startPoint, double horizontalChange,
                                   double verticalChange)
        {
            // The point is built from startPoint plus the total change reported since the drag
            // started; the saved drag point is the last one applied, so only the rest is panned.
            var newPoint = new Point(startPoint.X + horizontalChange, startPoint.Y + verticalChange);
            ChangeZoomOffsetOnDrag(newPoint);
        }

        /// <summary>
        /// Performs operations at the end of a drag
        /// </summary>
        /// <param name="startPoint">The point at which the drag started.</param>
        /// <param name="horizontalChange">The horizontal position change at the end of the drag.</param>
        /// <param name="verticalChange">The vertical position change at the end of the drag.</param>
        public override void DragEnded(Point startPoint, double horizontalChange,
                                       double verticalChange)
        {
				Chart.SetAxisRenderingEnabledState(true);
        }

        /// <summary>
        /// Performs operations at the start of a pinch
        /// </summary>
        /// <param name="startPoint1">The point of the first touch.</param>
        /// <param name="startPoint2">The point of the second touch.</param>
        /// <param name="distance">The initial horizontal distance between both touches on the X axis.</param>
        /// <param name="angle">The angle of counterclockwise rotation between both touches in degrees.</param>
        public override void PinchStarted(Point startPoint1, Point startPoint2, double distance, double angle)
        {
            // Copies the scale and offset instead of keeping a reference, because Pinching scales
            // from the values at the start while the live zoom changes. XAxis and YAxis must be
            // non-null here.
            _originalXAxisZoom = new Zoom { Scale = XAxis.Zoom.Scale, Offset = XAxis.Zoom.Offset };
            _originalYAxisZoom = new Zoom { Scale = YAxis.Zoom.Scale, Offset = YAxis.Zoom.Offset };

            // The pair is ordered by coordinate, so it does not matter which finger was reported
            // first.
            _originalX1 = Math.Min(startPoint1.X, startPoint2.X);
            _originalX2 = Math.Max(startPoint1.X, startPoint2.X);
            _originalY1 = Math.Min(startPoint1.Y, startPoint2.Y);
            _originalY2 = Math.Max(startPoint1.Y, startPoint2.Y);
			Chart.SetAxisRenderingEnabledState(false);
        }

        /// <summary>
        /// Performs operations during a pinch
        /// </summary>
        /// <param name="startPoint1">The point of the first touch.</param>
        /// <param name="startPoint2">The point of the second touch.</param>
        /// <param name="distanceRatio">The ratio of increase in this the horizontal distance during the gesture.</param>
        /// <param name="totalAngleChange">The angle of increase of counterclockwise rotation in degrees.</param>
        public override void Pinching(Point startPoint1, Point startPoint2,
                                   double distanceRatio,
                                   double totalAngleChange)
        {
            var newX1 = Math.Min(startPoint1.X, startPoint2.X);
            var newX2 = Math.Max(startPoint1.X, startPoint2.X);
            var newY1 = Math.Min(startPoint1.Y, startPoint2.Y);
            var newY2 = Math.Max(startPoint1.Y, startPoint2.Y);
            // This is the old span divided by the new span: spreading the fingers from 100 to 200
            // px gives 0.5, so a scale of 1.0 becomes 0.5 and the view zooms in. If the fingers
            // line up on one axis the span is 0 and the ratio becomes infinite or NaN, which the
            // scale limit check then rejects.
            var xAxisDistanceRatio = (_originalX2 - _originalX1) / (newX2 - newX1);
            var xAxisZoomScale = _originalXAxisZoom.Scale * xAxisDistanceRatio;
            var yAxisDistanceRatio = (_originalY2 - _originalY1) / (newY2 - newY1);
            var yAxisZoomScale = _originalYAxisZoom.Scale * yAxisDistanceRatio;
            // This is where the original right edge lands after the scale is applied, and the
            // shift is how far the live right finger has moved from it. It is converted to axis
            // units by scale divided by viewport width, so with width 400, scale 0.5 and a shift
            // of -40 px the offset drops by 0.05.
            var scaledX2 = _originalX2 * (1 / xAxisDistanceRatio);
            var xOffsetChange = scaledX2 - newX2;
            var xAxisOffsetChange = (xAxisZoomScale) * (xOffsetChange / Chart.ViewPort.ActualWidth);
            var xAxisNewZoomOffset = _originalXAxisZoom.Offset + xAxisOffsetChange;
            // Y is anchored on the gap between the lower finger and the bottom of the viewport, so
            // the point below the fingers stays fixed while the scale changes.
            var y2Height = Chart.ViewPort.ActualHeight - _originalY2;
            var y2HeightChange = _originalY2 + ((1 - (1/yAxisDistanceRatio))*y2Height);
            var yOffsetChange = newY2 - y2HeightChange;
            var yAxisOffsetChange = (yAxisZoomScale) * (yOffsetChange / Chart.ViewPort.ActualHeight);
            var yAxisNewZoomOffset = _originalYAxisZoom.Offset + yAxisOffsetChange;
            AnimateZoomLevels(new Zoom { Scale = xAxisZoomScale, Offset = xAxisNewZoomOffset },
                           new Zoom { Scale = yAxisZoomScale, Offset = yAxisNewZoomOffset });
        }

        /// <summary>
        /// Performs operations at the end of a pinch
        /// </summary>
        /// <param name="startPoint1">The original point of the first touch.</param>
        /// <param name="startPoint2">The original point of the second touch.</param>
        /// <param name="distanceRatio">The ratio of increase in this the horizontal distance during the gesture.</param>
        /// <param name="totalAngleChange">The angle of increase of counterclockwise rotation in degrees.</param>
        public override void PinchEnded(Point startPoint1, Point startPoint2,
                                     double distanceRatio,
                                     double totalAngleChange)
        {
            Chart.SetAxisRenderingEnabledState(true);
        }

        /// <summary>
        /// Performs operations when a double tap occurs
        /// </summary>
        /// <param name="startPoint">The location of the point that was tapped</param>
        public override void DoubleTap(Point startPoint)
        {
            // If neither axis direction may zoom, the tap does nothing; this repeats the check in
            // ZoomTo so the axis dictionaries are not built.
            if (XZoomEnabled==false && YZoomEnabled==false)
                return;
            var yAxisZooms = new Dictionary<IAxis, Zoom>();
            var xAxisZooms= new Dictionary<IAxis, Zoom>();
			// Each axis that has a range gets a default Zoom, which is treated here as the reset
			// level; axes without a range are skipped.
			foreach (var axis in Chart.AllAxes)
            {
                if (axis != null && axis.ActualRange != null)
                {
                    if (axis.Orientation == Orientation.Horizontal)
                        xAxisZooms.Add(axis,new Zoom());
                    else if (axis.Orientation == Orientation.Vertical)
                        yAxisZooms.Add(axis,new Zoom());
                }
            }
            ZoomTo(xAxisZooms, yAxisZooms, ZoomOutAnimationDurationMs);
        }

        /// <summary>
        /// Animates the chart to a given zoom level.
        /// </summary>
        /// <param name="xAxisZooms">X axis zoom to animate to.</param>
        /// <param name="yAxisZooms">Y axis zoom to animate to.</param>
        /// <param name="animationDuration">duration of the animation in milliseconds</param>
        /// <returns>True if the zoom was successful, false if zoom was not enabled or could not zoom out any further.</returns>
        public bool ZoomTo(IDictionary<IAxis, Zoom> xAxisZooms, IDictionary<IAxis, Zoom> yAxisZooms, int animationDuration)
        {
			if (XZoomEnabled == false && YZoomEnabled == false)
				return false;
			// The zoom is all-or-nothing: if either dictionary cannot be applied, no axis moves,
			// even when the other direction is valid.
			if (!ZoomHelper.CanZoomTo(Chart, xAxisZooms) ||
				!ZoomHelper.CanZoomTo(Chart, yAxisZooms))
            	return false;
			// Once both checks pass, a direction that is disabled is skipped silently, yet the
			// method still returns true.
			if(XZoomEnabled)
				ZoomHelper.AnimateZoomTo(xAxisZooms, animationDuration);
			if(YZoomEnabled)
				ZoomHelper.AnimateZoomTo(yAxisZooms, animationDuration);
			return true;
        }

        private void OnCompositionTargetRendering(object sender, EventArgs e)
        {
            // Clearing the flag once a frame has rendered lets the next request through, and
            // unsubscribing keeps this a one-shot handler.
            _animating = false;
            CompositionTarget.Rendering -= OnCompositionTargetRendering;
        }

        private void OnDragTimerTick(object sender, EventArgs e)
        {
        	ChangeZoomOffsetOnDrag(_holdPoint);
        }

        private void OnZoomTimerTick(object sender, EventArgs e)
        {
            AnimateZoomLevels(_holdXZoom, _holdYZoom);
        }

        private void ChangeZoomOffsetOnDrag(Point moveTo)
        {
            // NaN marks that no drag is held; if the timer fires without a newer held point, the
            // drag helper returns early without changing anything.
            _holdPoint = new Point(double.NaN, double.NaN);

            if (_animating == false)
            {
                _dragTimer.Stop();
                ChangeRequiredZoomOffsetOnDrag(moveTo);
                _animating = true;
                CompositionTarget.Rendering += OnCompositionTargetRendering;
            }
            else
            {
                // Only the most recent point is kept; restarting the timer postpones the replay
                // until 10 ms after the last move arrived.
                _holdPoint = moveTo;
                _dragTimer.Stop();
                _dragTimer.Start();
            }
        }

        private void AnimateZoomLevels(Zoom xAxisZoom, Zoom yAxisZoom)
        {
			// The values are stored before the busy check so that the zoom timer always replays
			// the latest request, including one that is applied at once.
			_holdXZoom = xAxisZoom;
			_holdYZoom = yAxisZoom;
            if (_animating == false)
            {
                _zoomTimer.Stop();
                ChangeRequiredZoomsOnZoom(xAxisZoom, yAxisZoom);
                _animating = true;
                CompositionTarget.Rendering += OnCompositionTargetRendering;
            }
            else
            {
                _zoomTimer.Stop();
                _zoomTimer.Start();
            }
        }

        private void ChangeRequiredZoomOffsetOnDrag(Point moveTo)
        {
            if (double.IsNaN(moveTo.X) || double.IsNaN(moveTo.Y))
                return;

            foreach (var axis in Chart.AllAxes)
            {
                // Any orientation other than horizontal is treated as Y here, unlike the zoom
                // paths, which match Vertical explicitly. An axis is dereferenced before its null
                // check, so a null axis throws.
                if (axis.Orientation == Orientation.Horizontal)
                {
                    if (XPanEnabled)
                    {
                        if (axis != null)
                        {
                            axis.Zoom.Offset = PanHelper.GetXZoomOffset(_originalDragPoint, moveTo, axis, Chart);
                        }
                    }
                }
                else
                {
                    if (YPanEnabled)
                    {
                        if (axis != null)
                        {
                            axis.Zoom.Offset = PanHelper.GetYZoomOffset(_originalDragPoint, moveTo, axis, Chart);
                        }
                    }
                }
            }
            // The reference point moves forward after each step, so the next offset is computed
            // from the point just applied and pans do not build up more than once.
            _originalDragPoint = moveTo;
        }

        private void ChangeRequiredZoomsOnZoom(Zoom xAxisZoom, Zoom yAxisZoom)
        {
            if (XZoomEnabled==false && YZoomEnabled == false)
                return;
			var yAxisZooms = new Dictionary<IAxis, Zoom>();
			var xAxisZooms= new Dictionary<IAxis, Zoom>();
			foreach (var axis in Chart.AllAxes)
			{
				if (axis != null && axis.ActualRange != null)
				{
					if (axis.Orientation == Orientation.Horizontal)
					{
						// Both limits are exclusive: a scale exactly at XZoomOutScaleLimit
						// (default 1.0) or at the in limit is dropped. Pinching can therefore
						// never reach the full-range scale of 1; only a double tap resets it.
						if (xAxisZoom.Scale<XZoomOutScaleLimit && xAxisZoom.Scale>XZoomInScaleLimit)
							xAxisZooms.Add(axis, xAxisZoom);
					}
					else if (axis.Orientation == Orientation.Vertical)
					{
						if (yAxisZoom.Scale<YZoomOutScaleLimit && yAxisZoom.Scale>YZoomInScaleLimit)
							yAxisZooms.Add(axis, yAxisZoom);
					}
				}
			}
			// A duration of 0 applies the zoom straight away during a pinch. If the limits leave a
			// dictionary empty, whether that direction still applies depends on ZoomHelper.
			ZoomTo(xAxisZooms, yAxisZooms, 0);
        }
    }
}
