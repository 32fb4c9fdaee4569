namespace Dalravia.Charts
{
    /// <summary>
    /// A filter strategy of a DynamicFilterStrategy and the zoom scale from which it is used
    /// (1 shows the whole range, 0.5 half of it).
    /// </summary>
    public class FilterStrategyZoomScale
    {
        public IFilterStrategy FilterStrategy { get; set; }

        public double ZoomScale { get; set; }
    }
}
