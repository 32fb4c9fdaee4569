using System;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// What series and the chart ask of any axis: its range, its zoom, and where a data value is
    /// drawn.
    /// </summary>
    public interface IAxisCommon : IInvalidatable, IRenderElementOwner, IRangeProvider
    {
        Zoom Zoom { get; set; }

        /// <summary>
        /// Pixel position of a value along the axis in the plot area, with the zoom left out.
        /// </summary>
        double GetDataValueAsRenderPositionWithoutZoom(IComparable dataValue);

        bool IsDataValueRenderable(IComparable dataValue);
    }

    /// <summary>
    /// A cartesian (X or Y) axis.
    /// </summary>
    public interface IAxis : IAxisCommon
    {
        event EventHandler ActualRangeLimitsChanged;

        event ValueConversionChangedHandler ValueConversionChanged;
    }
}
