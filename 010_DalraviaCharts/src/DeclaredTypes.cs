using System;
using System.ComponentModel;
using System.Windows;

// Types that the interfaces of Dalravia.Charts.cs name for parts of the library left out of this
// build (gesture behaviours, annotations, data labels, radial axes, XAML string converters). They
// carry only what those declarations need; nothing in the build creates them.

namespace Dalravia.Charts
{
    /// <summary>
    /// Context of a pointer, key or gesture event handed to an IBehaviour.
    /// </summary>
    public class PointerEventContext : IEventContext
    {
        public PointerEventContext AsPointerEventContext() { return this; }
        public KeyEventContext AsKeyEventContext() { return null; }
        public GestureEventContext AsGestureEventContext() { return null; }
    }

    public class KeyEventContext : IEventContext
    {
        public PointerEventContext AsPointerEventContext() { return null; }
        public KeyEventContext AsKeyEventContext() { return this; }
        public GestureEventContext AsGestureEventContext() { return null; }
    }

    public class GestureEventContext : IEventContext
    {
        public PointerEventContext AsPointerEventContext() { return null; }
        public KeyEventContext AsKeyEventContext() { return null; }
        public GestureEventContext AsGestureEventContext() { return this; }
    }

    public interface IAnnotation
    {
    }

    public interface IRadialAxis : IAxisCommon
    {
    }

    /// <summary>
    /// Settings of the ticks, labels and line of an IAxisElementContainer.
    /// </summary>
    public class TickProperties
    {
    }

    public class LabelProperties
    {
    }

    public class AxisProperties
    {
    }

    public class DataLabel : System.Windows.Controls.ContentControl
    {
    }

    public class PointRenderedEventArgs<T> : EventArgs where T : FrameworkElement
    {
        public PointRenderedEventArgs(T element, IDataPoint dataPoint)
        {
            Element = element;
            DataPoint = dataPoint;
        }

        public T Element { get; private set; }

        public IDataPoint DataPoint { get; private set; }
    }

    internal class ToggleDraggingArgs : EventArgs
    {
    }
}

namespace Dalravia.Charts.Primitives
{
    public class StringToDataSeriesConverter : TypeConverter
    {
    }

    public class StringToChartSeriesProviderConverter : TypeConverter
    {
    }
}
