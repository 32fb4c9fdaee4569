using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// The series of a chart: no nulls, no duplicates; on Clear its shadow list still holds the
    /// removed series while CollectionChanged is raised.
    /// </summary>
    public class SeriesCollection<T> : UniqueAndNotNullShadowedObservableCollection<T>
    {
    }
}
