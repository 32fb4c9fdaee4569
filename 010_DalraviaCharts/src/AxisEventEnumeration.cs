namespace Dalravia.Charts
{
    /// <summary>
    /// Flags denoting which axis events to conduct processing on
    /// </summary>
    [System.Flags]
    public enum AxisEventEnumeration
    {
        /// <summary>
        /// No events, e.g. render a single iteration
        /// </summary>
        None = 0,

        /// <summary>
        /// Process the value conversion event
        /// </summary>
        ValueConversion = 1,

        /// <summary>
        /// Raise the ActualRange limit change event
        /// </summary>
        ActualRangeLimitsChanged = 2,

        /// <summary>
        /// Raise the ActualRangeEffectiveLimits changed event
        /// </summary>
        ActualRangeEffectiveLimitsChanged = 4,

        /// <summary>
        /// Raise the visible points range change event
        /// </summary>
        AutoScaleToVisibleDataChanged = 8,
    }
}
