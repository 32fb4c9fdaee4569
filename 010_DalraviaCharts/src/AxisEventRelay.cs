/*
 * Subscribes to the axis events chosen by an AxisEventTypes flag set and raises each again through
 * the single AxisEvent, carrying which kind occurred.
 */
using System;

namespace Dalravia.Charts
{
    /// <summary>
    /// Carries the single event kind that was relayed.
    /// </summary>
    public class AxisEventRelayEventArgs : EventArgs
    {
        public AxisEventRelayEventArgs(AxisEventTypes axisEvent)
        {
            AxisEvent = axisEvent;
        }

        public AxisEventTypes AxisEvent { get; private set; }
    }

    /// <summary>
    /// Listens to the chosen events of one axis and hands each on as AxisEvent, until UnSubscribe.
    /// </summary>
    public class AxisEventRelay
    {
        private readonly IAxis _axis;
        private readonly AxisEventTypes _events;

        public AxisEventRelay(IAxis axis, AxisEventTypes events)
        {
            _axis = axis;
            _events = events;

            // Each flag is tested on its own, so one instance can relay both events.
            if ((_events & AxisEventTypes.ValueConversion) != 0)
            {
                _axis.ValueConversionChanged += Axis_ValueConversionChanged;
            }
            if ((_events & AxisEventTypes.ActualRangeLimitsChanged) != 0)
            {
                _axis.ActualRangeLimitsChanged += Axis_ActualRangeLimitsChanged;
            }
        }

        public event EventHandler<AxisEventRelayEventArgs> AxisEvent;

        /// <summary>
        /// Both handlers are removed, whichever flags were given.
        /// </summary>
        public void UnSubscribe()
        {
            _axis.ValueConversionChanged -= Axis_ValueConversionChanged;
            _axis.ActualRangeLimitsChanged -= Axis_ActualRangeLimitsChanged;
        }

        private void Axis_ValueConversionChanged(object sender, EventArgs e)
        {
            Relay(AxisEventTypes.ValueConversion);
        }

        private void Axis_ActualRangeLimitsChanged(object sender, EventArgs e)
        {
            Relay(AxisEventTypes.ActualRangeLimitsChanged);
        }

        private void Relay(AxisEventTypes axisEvent)
        {
            if (AxisEvent != null)
            {
                // The sender is the axis, not the relay, so a listener attached to several relays
                // can tell the axes apart.
                AxisEvent(_axis, new AxisEventRelayEventArgs(axisEvent));
            }
        }
    }
}
