namespace Dalravia.Charts
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using Dalravia.Charts.Primitives;
    using Dalravia.Charts.GestureAttributes;
    using System.Threading;
    using Dalravia.Charts.Foundation;

	/// <summary>
    /// An abstract implementation of gesture behaviour for customising gesture responses on the chart.
    /// </summary>
    [SilverlightProperty("IsEnabled", "bool", true,
    "Gets or sets the enabled state of this behaviour, raising a PropertyChanged event what the state changes")]
    [SilverlightProperty("Tag", "Object", null,
    "Gets or sets an arbitrary object value that can be used to store custom information about this element.")]
    public abstract class GestureBehaviourBase
    		: DependencyObject, INotifyPropertyChanged, IGestureBehaviour
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the IsEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(
                "IsEnabled",
                typeof(bool),
                typeof(GestureBehaviourBase),
                new PropertyMetadata(
                	true,
                	new PropertyChangedCallback(OnIsEnabledPropertyChanged)));

		/// <summary>
		/// Identifies the Tag dependency property.
		/// </summary>
		public static readonly DependencyProperty TagProperty =
			DependencyProperty.Register(
				"Tag",
				typeof(object),
				typeof(GestureBehaviourBase),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnTagPropertyChanged)));

		#endregion
        #region Private fields

        /// <summary>
        /// Set once by the constructor and never changed afterwards; Name and ToString both return
        /// it as given, so a null name yields a null ToString.
        /// </summary>
        string _name;
        /// <summary>
        /// Backing delegate for PropertyChanged, changed only through the compare-and-swap loops in
        /// the event accessors so that concurrent subscriptions are not lost.
        /// </summary>
        PropertyChangedEventHandler _propertyChangedHandler;
        /// <summary>
        /// These three fields are only assigned by the public Init overload, so they stay null
        /// until the chart calls it, and derived code that reads them earlier must expect null.
        /// </summary>
        Chart _chart;
        Grid _layoutRoot;
        Canvas _behaviourContainer;

		#endregion
        #region Constructors + destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Dalravia.Charts.GestureBehaviourBase"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected GestureBehaviourBase(string name)
        {
            // The name is the only state the constructor can rely on, because XAML-created
            // behaviours get their chart, layout root and container later through Init.
            _name = name;
        }

		#endregion
        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _name;
            }
        }

		/// <summary>
		/// Gets the chart.
		/// </summary>
		/// <value>The chart.</value>
		protected Chart Chart
		{
			get
			{
				return _chart;
			}
			private set
			{
			    _chart = value;
			}
		}

        /// <summary>
        /// Gets the layout root.
        /// </summary>
        /// <value>The layout root.</value>
        protected Grid LayoutRoot
        {
            get
            {
                return _layoutRoot;
            }
        	private set
        	{
        		_layoutRoot = value;
        	}
        }

        /// <summary>
        /// Gets the behaviour container.
        /// </summary>
        /// <value>The behaviour container.</value>
        protected Canvas BehaviourContainer
        {
            get
            {
                return _behaviourContainer;
            }
        	private set
        	{
        		_behaviourContainer = value;
        	}
        }

		#endregion
        #region Methods (13)

        // Protected methods (1) 

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected abstract void Init();

        // Public methods (8) 

        /// <summary>
        /// Indicates that the behaviour should revert any visual aspects of its operation back to their normal state as necessary.
        /// </summary>
        public abstract void DeInit();

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
        
        /// <summary>
        /// Initializes the specified chart, acting like a secondary constructor somewhat. Ideally, the constructor of the inheritor
        /// would do any required initialisation, but since the behaviour will be instantiated often from XAML, there is no guarantee
        /// the constructor will have access to this information. This method is where these missing parameters are introduced.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="layoutRoot">The layout root.</param>
        /// <param name="behaviourContainer">The behaviour container.</param>
        public void Init(Chart chart, Grid layoutRoot, Canvas behaviourContainer)
        {
            // Chart and layout root must not be null, but the behaviour container is not checked
            // and may be stored as null.
            chart.ExceptionIfNull("chart");
            layoutRoot.ExceptionIfNull("layoutRoot");
            // The properties must be assigned before the abstract Init runs, because the derived
            // initialisation reads Chart (and may read the others) straight away.
            Chart = chart;
            LayoutRoot = layoutRoot;
            BehaviourContainer = behaviourContainer;
            // Calls the derived initialisation; calling this overload twice runs that
            // initialisation twice, so any subscriptions it makes are also repeated.
            Init();
        }

        // Protected methods (1) 

        /// <summary>
        /// Raises the <see cref="E:IsEnabledPropertyChanged"/> event.
        /// </summary>
        protected virtual void OnIsEnabledPropertyChanged()
        {
        }

        // Public methods (6) 

        /// <summary>
        /// Performs operations at the start of a drag
        /// </summary>
        /// <param name="startPoint">The point at which the drag started.</param>
        public virtual void DragStarted(Point startPoint)
        {
        }

        /// <summary>
        /// Performs operations during a drag
        /// </summary>
        /// <param name="startPoint">The point as which the drag started</param>
        /// <param name="horizontalChange">The horizontal position change from the drag start point.</param>
        /// <param name="verticalChange">The vertical position change from the drag start point.</param>
        public virtual void Dragging(Point startPoint,
                                     double horizontalChange,
                                     double verticalChange)
        {
        }

        /// <summary>
        /// Performs operations at the end of a drag
        /// </summary>
        /// <param name="startPoint">The point at which the drag started.</param>
        /// <param name="horizontalChange">The horizontal position change at the end of the drag.</param>
        /// <param name="verticalChange">The vertical position change at the end of the drag.</param>
        public virtual void DragEnded(Point startPoint,
                                      double horizontalChange,
                                      double verticalChange)
        {
        }

        /// <summary>
        /// Performs operations at the start of a pinch
        /// </summary>
        /// <param name="startPoint1">The point of the first touch.</param>
        /// <param name="startPoint2">The point of the second touch.</param>
        /// <param name="distance">The initial horizontal distance between both touches on the X axis.</param>
        /// <param name="angle">The angle of counterclockwise rotation between both touches in degrees.</param>
        public virtual void PinchStarted(Point startPoint1,
                                         Point startPoint2,
                                         double distance,
                                         double angle)
        {
        }

        /// <summary>
        /// Performs operations during a pinch
        /// </summary>
        /// <param name="startPoint1">The point of the first touch.</param>
        /// <param name="startPoint2">The point of the second touch.</param>
        /// <param name="distanceRatio">The ratio of increase in this the horizontal distance during the gesture.</param>
        /// <param name="totalAngleChange">The angle of increase of counterclockwise rotation in degrees.</param>
        public virtual void Pinching(Point startPoint1,
                                     Point startPoint2,
                                     double distanceRatio,
                                     double totalAngleChange)
        {
        }

        /// <summary>
        /// Performs operations at the end of a pinch
        /// </summary>
        /// <param name="startPoint1">The original point of the first touch.</param>
        /// <param name="startPoint2">The original point of the second touch.</param>
        /// <param name="distanceRatio">The ratio of increase in this the horizontal distance during the gesture.</param>
        /// <param name="totalAngleChange">The angle of increase of counterclockwise rotation in degrees.</param>
        public virtual void PinchEnded(Point startPoint1,
                                       Point startPoint2,
                                       double distanceRatio,
                                       double totalAngleChange)
        {
        }

        /// <summary>
        /// Performs operations when a double tap occurs
        /// </summary>
        /// <param name="startPoint">The location of the point that was tapped</param>
        public virtual void DoubleTap(Point startPoint)
        {
        }

		#endregion

		#region Dependency property accessors

		/// <summary>
		/// Gets or sets a value indicating whether this instance is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
		/// </value>
		public bool IsEnabled
		{
			// Convert.ToBoolean is applied to the stored value, so the property reads the
			// registered default of true until it is set.
			get { return Convert.ToBoolean(GetValue(IsEnabledProperty)); }
			set { SetValue(IsEnabledProperty, value); }
		}

		/// <summary>
		/// Handles changes to the IsEnabled property.
		/// </summary>
		/// <param name="d">The <see cref="System.Windows.DependencyObject"/> on which the property has changed value.</param>
		/// <param name="e">
		/// Event data that is issued by any event that
		/// tracks changes to the effective value of this property.
		/// </param>
		static void OnIsEnabledPropertyChanged(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// The callback is only registered for this type, so d is always a GestureBehaviourBase
			// here; a failed cast would give null and the next line would throw.
			var control = d as GestureBehaviourBase;
			// The virtual hook runs before PropertyChanged is raised, so subclasses can update
			// their state before listeners observe the new value.
			control.OnIsEnabledPropertyChanged(e);
			control.OnPropertyChanged("IsEnabled");
		}

		/// <summary>
		/// Handles changes to the IsEnabled property on this instance.
		/// </summary>
		/// <param name="e">The event data.</param>
		void OnIsEnabledPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			OnIsEnabledPropertyChanged();
		}

		// Accessors for the Tag dependency property.
		/// <summary>
		/// Gets or sets the tag.
		/// </summary>
		/// <value>The tag.</value>
		public object Tag
		{
			get { return GetValue(TagProperty); }
			set { SetValue(TagProperty, value); }
		}

		/// <summary>
		/// Handles changes to the Tag property.
		/// </summary>
		/// <param name="d">The <see cref="System.Windows.DependencyObject"/> on which the property has changed value.</param>
		/// <param name="e">
		/// Event data that is issued by any event that
		/// tracks changes to the effective value of this property.
		/// </param>
		static void OnTagPropertyChanged(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// The same cast reasoning applies here; the Tag change only notifies listeners and has
			// no virtual hook.
			var control = d as GestureBehaviourBase;
			control.OnPropertyChanged("Tag");
		}

		#endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free subscribe: the new combined delegate is published only if no other
                // thread replaced the field in the meantime, and otherwise the loop retries using
                // the value it saw.
                PropertyChangedEventHandler oldHandler, tempHandler=_propertyChangedHandler;
                do
                {
                    oldHandler=tempHandler;
                    PropertyChangedEventHandler newHandler=(PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                    // CompareExchange returns the value that was actually in the field; when it
                    // equals oldHandler, the swap succeeded and the loop exits.
                    tempHandler=Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChangedHandler, newHandler, oldHandler);
                }
                while (tempHandler != oldHandler);
            }
            remove
            {
                // Lock-free unsubscribe built like add; removing a handler that was never added
                // leaves the list unchanged, and the loop still exits after one pass.
                PropertyChangedEventHandler oldHandler, tempHandler=_propertyChangedHandler;
                do
                {
                    oldHandler=tempHandler;
                    PropertyChangedEventHandler newHandler=(PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    tempHandler=Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChangedHandler, newHandler, oldHandler);
                }
                while (tempHandler != oldHandler);
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The field is read once, so an unsubscribe on another thread cannot leave it null at
            // the point of invocation.
            PropertyChangedEventHandler handler = _propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
