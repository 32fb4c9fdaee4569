namespace Dalravia.Charts
{
    /// <summary>
    /// Defines a ColumnSeries (upright columns) in a Chart.
    /// </summary>
    public class ColumnSeries : BarOrColumnSeriesBase
    {
        public ColumnSeries()
            : base(BarSeriesType.ColumnSeries)
        {
            DefaultStyleKey = typeof(ColumnSeries);
        }
    }
}
