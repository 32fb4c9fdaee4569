using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Chooses which points of a data series a FilteredDataSeries hands to its chart series: it is
    /// initialised with the series' axes and the original data, hears of changes to both, and
    /// enumerates the filtered points (raising CollectionChanged when they change).
    /// </summary>
    public interface IFilterStrategy : IEnumerable, INotifyCollectionChanged, INotifyPropertyChangedRelayer
    {
        bool IsInitialised { get; }

        /// <summary>
        /// The axes may be null while the series is not yet on a chart.
        /// </summary>
        void Init(IAxis xAxis, IAxis yAxis, IDataSeries initialData);

        void OnOriginalCollectionChanged(IDataSeries sender, NotifyCollectionChangedEventArgs e);

        void OnXAxisEvent(IAxis sender, AxisEventTypes eventType);

        void OnYAxisEvent(IAxis sender, AxisEventTypes eventType);

        /// <summary>
        /// The filtered points sorted for searching, or null when the strategy has none to offer.
        /// </summary>
        ISearchableSeries GetSearchableSeries();
    }

    /// <summary>
    /// A property change of a point (the original sender and arguments), handed on by a filter.
    /// </summary>
    public class PropertyChangedRelayerEventArgs : System.EventArgs
    {
        public PropertyChangedRelayerEventArgs(object originalSender, PropertyChangedEventArgs originalEventArgs)
        {
            OriginalSender = originalSender;
            OriginalEventArgs = originalEventArgs;
        }

        public object OriginalSender { get; private set; }

        public PropertyChangedEventArgs OriginalEventArgs { get; private set; }
    }
}
