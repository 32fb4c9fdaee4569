/*
 * Provides a read-only, random-access list base for chart filter strategies that are set up from
 * two axes and a data series, then react to axis and collection events. Subclasses supply
 * initialisation, the event handlers, enumeration, Count and the indexer. This base raises
 * CollectionChanged and PropertyChangedRelay for them, answers IndexOf and Contains by scanning
 * the enumeration, and throws NotSupportedException from Add, Clear, Insert, Remove, RemoveAt and
 * CopyTo.
 */
using System.Collections;
using System.Linq;

namespace Dalravia.Charts
{
  public abstract class RandomAccessFilterStrategyBase : IFilterStrategy, System.Collections.Specialized.INotifyCollectionChanged, INotifyPropertyChangedRelayer, IEnumerable, IList, ICollection
  {
    /// <summary>
    /// Returns null unless a subclass overrides it, so callers must handle a strategy that offers
    /// no searchable series.
    /// </summary>
    public virtual Dalravia.Charts.Primitives.ISearchableSeries GetSearchableSeries()
    {
      return null;
    }

    public abstract bool IsInitialised { get; }

    public abstract void Init(IAxis xAxis, IAxis yAxis, IDataSeries initialData);

    public abstract void OnOriginalCollectionChanged(IDataSeries sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e);

    public abstract void OnXAxisEvent(IAxis sender, AxisEventTypes eventType);

    public abstract void OnYAxisEvent(IAxis sender, AxisEventTypes eventType);

    #region INotifyCollectionChanged Members

    public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// Checks for subscribers first, so raising with no handlers attached does nothing instead of
    /// throwing.
    /// </summary>
    protected void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
      if (CollectionChanged != null)
        CollectionChanged(this, args);
    }

    #endregion INotifyCollectionChanged Members

    #region INotifyPropertyChangedRelayer Members

    public event PropertyChangedRelayerEventHandler PropertyChangedRelay;

    protected void OnPropertyChangedRelay(PropertyChangedRelayerEventArgs args)
    {
      if (PropertyChangedRelay != null)
        PropertyChangedRelay(this, args);
    }

    #endregion INotifyPropertyChangedRelayer Members

    #region IEnumerable Members

    public abstract IEnumerator GetEnumerator();

    #endregion IEnumerable Members

    #region IList Members

    public virtual int IndexOf(object value)
    {
      // Goes through GetEnumerator rather than the indexer, so the lookup visits items in
      // enumeration order; override where a subclass can find the index faster.
      return this.Cast<object>().IndexOf(value);
    }

    public virtual bool Contains(object value)
    {
      // Enumerable.Contains scans every item with default equality until a match, so the cost
      // grows with Count.
      return this.Cast<object>().Contains(value);
    }

    int IList.Add(object value)
    {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// Reports read-only, matching the mutators below that throw, so callers that check this flag
    /// avoid them.
    /// </summary>
    bool IList.IsReadOnly
    {
      get { return true; }
    }

    void System.Collections.IList.Clear()
    {
      throw new System.NotSupportedException();
    }

    void System.Collections.IList.Insert(int index, object value)
    {
      throw new System.NotSupportedException();
    }

    bool System.Collections.IList.IsFixedSize
    {
      get { return true; }
    }

    void System.Collections.IList.Remove(object value)
    {
      throw new System.NotSupportedException();
    }

    void System.Collections.IList.RemoveAt(int index)
    {
      throw new System.NotSupportedException();
    }

    #endregion IList Members

    #region ICollection Members

    void System.Collections.ICollection.CopyTo(System.Array array, int index)
    {
      throw new System.NotSupportedException();
    }

    public abstract int Count { get; }

    /// <summary>
    /// Both synchronisation members throw, so code that locks on SyncRoot fails with
    /// NotSupportedException.
    /// </summary>
    bool System.Collections.ICollection.IsSynchronized
    {
      get { throw new System.NotSupportedException(); }
    }

    object System.Collections.ICollection.SyncRoot
    {
      get { throw new System.NotSupportedException(); }
    }

    #endregion ICollection Members

    #region IList Members

    /// <summary>
    /// The setter is abstract as well, so each subclass decides whether writing through the indexer
    /// is allowed.
    /// </summary>
    public abstract object this[int index] { get; set; }

    #endregion IList Members
  }
}
