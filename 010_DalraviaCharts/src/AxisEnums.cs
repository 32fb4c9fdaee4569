namespace Dalravia.Charts
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// This class specifies the mode to be used when detecting overlaps
    /// of AxisLabels.
    /// </summary>
    public enum AxisLabelCollisionDetectionMode
    {
        /// <summary>
        /// No axis auto-layout is performed.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Hide every N-th axis label so that they do
        /// not overlap.
        /// </summary>
        [Description("Hide")]
        Hide,

        /// <summary>
        /// Offset every N-th axis label so that they do 
        /// not overlap.
        /// </summary>
        [Description("Offset")]
        Offset,

        /// <summary>
        /// Rotate axis labels so that they do not overlap.
        /// </summary>
        [Description("Rotate")]
        Rotate,

        /// <summary>
        /// Offset every N-th axis label so that they do 
        /// not overlap. If any are still overlapping then
        /// rotate the labels so they don't overlap.
        /// </summary>
        [Description("Offset Or Rotate")]
        OffsetOrRotate,

        /// <summary>
        /// Rotate axis labels and then hide every N-th 
        /// label if they still overlap.
        /// </summary>
        [Description("Rotate And Hide")]
        RotateAndHide,

        /// <summary>
        /// Axis labels will have the most sensible configuration
        /// Rotation should only happen in an axis position which
        /// is in the common <c>ChartRotation</c>. Therefore
        /// if there is a rotation of any polarity, axis labels
        /// cannot be rotated.
        /// </summary>
        [Description("Auto")]
        Auto
    }

    /// <summary>
    /// Specifies the subset of axis to target for a given method
    /// </summary>
    public enum AxisSubset
    {
        /// <summary>
        /// Target only the sender axis
        /// </summary>
        [Description("Only Sender")]
        OnlySender,

        /// <summary>
        /// Target all axes which are in the same location (primary/secondary)
        /// and are in the same plane
        /// </summary>
        [Description("All Parallel Axes in Same Location")]
        AllParallelAxesInSameLocation,

        /// <summary>
        /// Target all axes which are in the same plane, regardless of location
        /// </summary>
        [Description("All Parallel Axes")]
        AllParallelAxes,

        /// <summary>
        /// Target all axes
        /// </summary>
        [Description("All Axes")]
        AllAxes
    }

    /// <summary>
    /// Determines which side of the axis the axis labels should be drawn.
    /// No effect if the axis is set to AxisLine.Hidden
    /// </summary>
    public enum AxisLabelPosition
    {
        /// <summary>
        /// Axis labels are drawn further from the plot
        /// than the axis line
        /// </summary>
        Outside,

        /// <summary>
        /// Axis labels are drawn closer to the plot 
        /// than the axis line
        /// </summary>
        Inside
    }

    /// <summary>
    /// Determines where the axis labels should be centered
    /// </summary>
    public enum AxisLabelTickAlignment
    {
        /// <summary>
        /// The delimiter of the label is anchored at the tickmark
        /// </summary>
        OnTicks,

        /// <summary>
        /// The delimiters are positioned halfway between tickmarks,
        /// and the labels for a given value are still anchored at 
        /// the tickmark
        /// </summary>
        BetweenTicks
    }

    /// <summary>
    /// Defines where either a specific axis is located, or a set of behaviors 
    /// should take locations into account when performing an action
    /// </summary>
    public enum AxisLocation
    {
        /// <summary>
        /// Select elements with the PrimaryAxis property set to true
        /// </summary>
        Primary,

        /// <summary>
        /// Select elements with the PrimaryAxis property set to false
        /// </summary>
        Secondary
    }

    /// <summary>
    /// Axis event types which can be subscribed to
    /// </summary>
    [Flags]
    public enum AxisEventTypes
    {
        /// <summary>
        /// Flags values are powers of two, so several event types can be combined with bitwise OR.
        /// </summary>
        None = 0,
        ValueConversion = 1,
        ActualRangeLimitsChanged = 2,
        ActualRangeEffectiveLimitsChanged = 4,
        /// <summary>
        /// A new event type must take the next unused power of two, 16, so it does not overlap
        /// existing bits.
        /// </summary>
        AutoScaleToVisibleDataChanged = 8
    }

    public enum AxisEnum
    {
        /// <summary>
        /// XAxis is explicitly 0, so YAxis is 1.
        /// </summary>
        XAxis = 0,
        YAxis
    }
}
