using System;
using System.ComponentModel;
using System.Windows;

// Types that Dalravia.Charts.cs names and no file of this build defines (the gesture behaviours,
// annotations, data labels and radial axes are left out; the XAML string converters are missing).
// They are declared only, with nothing but what those declarations need; nothing creates them.

namespace Dalravia.Charts
{
    public class PointerEventContext
    {
    }

    public class KeyEventContext
    {
    }

    public class GestureEventContext
    {
    }

    public interface IAnnotation
    {
    }

    public interface IRadialAxis
    {
    }

    public class TickProperties
    {
    }

    public class LabelProperties
    {
    }

    public class AxisProperties
    {
    }

    public class DataLabel
    {
    }

    public class PointRenderedEventArgs<T> : EventArgs where T : FrameworkElement
    {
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
