using System.Collections.Generic;

namespace Dalravia.Charts
{
    /// <summary>
    /// Defines an interface for chart series that generate datalabels
    /// </summary>
    public interface IChartSeriesWithDataLabels : System.ComponentModel.INotifyPropertyChanged, IChartSeriesCommon, Dalravia.Charts.Primitives.IInvalidatable, Dalravia.Charts.Primitives.IRenderElementOwner
    {
        #region IChartSeriesWithDataLabels
        /// <summary>
        /// Whether to render a label for this series
        /// </summary>
        bool LabelRenderingEnabled
        {
            // When false, implementations are expected to skip label creation for this series.
            get;
            set;
        }

        /// <summary>
        /// Whether we are waiting for a zoom/pan action to complete before drawing data labels
        /// </summary>
        bool ZoomPending
        {
            // While true, label drawing is deferred until the zoom or pan completes, so
            // implementations should clear it once that happens.
            get;
            set;
        }

        /// <summary>
        /// The string to use when formatting side-by-side DataLabels for this ChartSeries
        /// </summary>
        string LabelFormatString
        {
            // A plain composite format such as "{0:0.00}", applied to side-by-side labels.
            get;
            set;
        }

        /// <summary>
        /// Gets a collection of DataLabel's for a dataPoint, creating a new collection if one does not already exist
        /// </summary>
        /// <param name="dataPoint">
        /// The dataPoint to query
        /// </param>
        /// <returns>
        /// Collection of DataLabels for a dataPoint
        /// </returns>
        IList<DataLabel> GetOrAddDataLabels(IDataPoint dataPoint);

        /// <summary>
        /// Initializes the DataLabels for a DataPoint, removing any labels already existing for that datapoint
        /// </summary>
        /// <param name="dataPoint">
        /// The dataPoint to query
        /// </param>
        /// <returns>
        /// Collection of DataLabels for a dataPoint
        /// </returns>
        IList<DataLabel> InitializeDataLabels(IDataPoint dataPoint);

        /// <summary>
        /// Gets the data labels for this cartesian chart series
        /// </summary>
        /// <returns>
        /// Collection of the cartesian chart series data labels.
        /// </returns>
        IEnumerable<DataLabel> GetDataLabels();

        /// <summary>
        /// Gets a data label string from a data value and a format
        /// </summary>
        /// <param name="xAxis">
        /// X axis for the bounding chart
        /// </param>
        /// <param name="yAxis">
        /// Y axis for the bounding chart
        /// </param>
        /// <param name="dataValue">
        /// Either the Point.X or Point.Y property
        /// </param>
        /// <param name="formatString">
        /// Format string to use for the data label as a plain string e.g. "{0:0.00}" 
        /// </param>
        /// <returns>
        /// Data label string
        /// </returns>
        string GetDataLabelString(IAxisCommon xAxis, IAxisCommon yAxis, System.IComparable dataValue, string formatString);

        /// <summary>
        /// Defines the method for specializing DataLabels - used by BarSeries to align the data label a certain way
        /// </summary>
        /// <param name="dataPoint">Datapoint that is being specialized</param>
        void SpecializeLabel(IDataPoint dataPoint);


        /// <summary>
        /// Allows the seroies to style specific data labels, in addition to the LabelStyle 
        /// passed to the series. For example, this allows BubbleSeries to have lables 
        /// styled differently based on whether they are positive or negative.
        /// </summary>
        /// <param name="dataPoint">Datapoint that is being specialized</param>
        /// <param name="index">The index of the datalabel for this datapoint</param>
        void StyleDataLabel(IDataPoint dataPoint, int index);


        /// <summary>
        /// Renders (or un-renders) data labels for this data point.
        /// </summary>
        /// <param name="dataPoint">
        /// Data point the data label is attached to
        /// </param>
        void AddDataLabelToRootZoomCanvas(IDataPoint dataPoint);
        #endregion
    }
}
