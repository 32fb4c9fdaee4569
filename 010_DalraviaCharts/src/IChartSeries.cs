using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// A series drawn by a Chart against an X and a Y axis.
    /// </summary>
    public interface IChartSeries : IChartSeriesCommon, IAxisAware
    {
        IDataSeries DataSeries { get; set; }
    }

    /// <summary>
    /// A bar or column series: the chart sets those of one kind side by side.
    /// </summary>
    public interface IBarOrColumnSeries : IChartSeries
    {
        BarSeriesType BarSeriesType { get; }
    }
}
