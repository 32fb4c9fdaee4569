using System.Windows;
using Dalravia.Charts.GestureAttributes;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// An abstract implementation of gesture behaviour for customising gesture responses on the chart, with relevant axes attached.
    /// </summary>
    [SilverlightProperty("XAxis", "IAxis", null,
    "Gets or sets the X axis for this behaviour. This will default to the first non-null horizontal axis located on the chart.")]
    [SilverlightProperty("YAxis", "IAxis", null,
    "Gets or sets the Y axis for this behaviour. This will default to the first non-null vertical axis located on the chart.")]
    [NotExposable]
    public abstract class GestureBehaviourWithAxesBase
            : GestureBehaviourBase, IAxisAware
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the XAxis Dependency Property
        /// </summary>
        public static readonly DependencyProperty XAxisProperty =
            DependencyProperty.Register("XAxis",
                                        typeof(IAxis),
                                        typeof(GestureBehaviourWithAxesBase),
                                        new PropertyMetadata(null, OnXAxisChanged));

        /// <summary>
        /// Identifies the YAxis Dependency Property
        /// </summary>
        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register("YAxis", typeof(IAxis),
                                        typeof(GestureBehaviourWithAxesBase),
                                        new PropertyMetadata(null, OnYAxisChanged));

        #endregion
        #region Private Fields

        /// <summary>
        /// Created in Init and released in DeInit; it stays null while the behaviour is not
        /// attached, and DeInit relies on that to skip teardown.
        /// </summary>
        ChartAxesEventRelay _axisEventRelay;

		#endregion

		#region Constructor
        /// <summary>
        /// Initializes a new instance of the GestureBehaviourWithAxesBase class.
        /// </summary>
        protected GestureBehaviourWithAxesBase(string name) :
			base(name)
        {
        }

		#endregion
        #region Dependency property accessors

        /// <summary>
        /// Both callbacks first let the subclass react through XAxisChanged or YAxisChanged and
        /// only then raise PropertyChanged, matching the order used for IsEnabled.
        /// </summary>
        static void OnXAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GestureBehaviourWithAxesBase control = d as GestureBehaviourWithAxesBase;
            control.OnXAxisChanged(e);
            control.OnPropertyChanged("XAxis");
        }

        static void OnYAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GestureBehaviourWithAxesBase control = d as GestureBehaviourWithAxesBase;
            control.OnYAxisChanged(e);
            control.OnPropertyChanged("YAxis");
        }
        /// <summary>
        /// Gets or sets the X axis for this behaviour.
        /// </summary>
        public IAxis XAxis
        {
            get { return (IAxis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        private void OnXAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            // The new value is read back from the property instead of e.NewValue; inside the
            // change callback the two refer to the same value.
            XAxisChanged(e.OldValue as IAxis, XAxis);
        }

        /// <summary>
        /// Gets or sets the Y axis for this behaviour.
        /// </summary>
        public IAxis YAxis
        {
            get { return (IAxis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        private void OnYAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            YAxisChanged(e.OldValue as IAxis, YAxis);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Init()
        {
            // Defaults are filled before the relay subscribes, so axis events never reach
            // subclasses while both axes are still unset unless the chart has no axes.
            SetDefaultAxes();
            // The relay is subscribed for both axis replacement and zoom changes on the chart.
            _axisEventRelay = new ChartAxesEventRelay(Chart, AxisEventEnumeration.AxisChanged | AxisEventEnumeration.ZoomChanged);
            _axisEventRelay.AxisEvent += AxisEventRaised;
        }

        /// <summary>
        /// Indicates that the behaviour should revert any visual aspects of its operation back to their normal state as necessary.
        /// </summary>
        public override void DeInit()
        {
            // Because of this guard, DeInit can be called before Init or more than once without
            // error.
            if (_axisEventRelay != null)
            {
                _axisEventRelay.UnSubscribe();
                _axisEventRelay.AxisEvent -= AxisEventRaised;
                _axisEventRelay = null;
            }
        }

        void AxisEventRaised(object sender, AxisEventRelayEventArgs e)
        {
            // Every axis event first re-applies the defaults, so an axis that was cleared, or one
            // the chart added later, is picked up before subclasses are notified.
            SetDefaultAxes();
            // sender is passed on as IAxis, so a sender that is not an axis reaches the virtual
            // handler as null.
            AxisEventRaised(sender as IAxis, e);
        }

        /// <summary>
        /// Internal handler for axis event relay.
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="e"></param>
        protected virtual void AxisEventRaised(IAxis axis, AxisEventRelayEventArgs e)
        {
        }

        /// <summary>
        /// Handler for x axis changes
        /// </summary>
        /// <param name="oldAxis"></param>
        /// <param name="newAxis"></param>
        protected virtual void XAxisChanged(IAxis oldAxis, IAxis newAxis)
        {
        }

        /// <summary>
        /// Handler for y axis changes
        /// </summary>
        /// <param name="oldAxis"></param>
        /// <param name="newAxis"></param>
        protected virtual void YAxisChanged(IAxis oldAxis, IAxis newAxis)
        {
        }

        /// <summary>
        /// Only null axes are filled in, so axes set explicitly, for example from XAML, are never
        /// overwritten; with no chart, both axes stay null.
        /// </summary>
        void SetDefaultAxes()
        {
            if (YAxis == null)
            {
                if (Chart != null)
                    YAxis = Chart.YAxis ?? Chart.SecondaryYAxis;
            }
            if (XAxis == null)
            {
                if (Chart != null)
                    XAxis = Chart.XAxis;
            }
        }

		#endregion
    }
}
