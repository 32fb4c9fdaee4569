#pragma warning disable 1591

namespace Dalravia.Charts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;

    using System.Windows;

    using Dalravia.CodeGen;

    /// <summary>
    /// A filter strategy that only provides a subset of the points in the original
    /// data series, either sampling one point every "X" or one point for each block of "X"
    /// points in the original series.
    /// </summary>
    [Dalravia.CodeGen.DependencyPropertyDecl("SampleRate", "int", 1, "Gets or sets the sample rate property.  Setting this will determine the period with which the filter strategy retains points.")]
    public class SimpleSamplingFilterStrategy : DependencyObject, IFilterStrategy
    {
        #region Properties

        /// <summary>
        /// Gets or sets the sample rate property.  Setting this will determine
        /// the period with which the filter strategy retains points.
        /// </summary>
        public static readonly DependencyProperty SampleRateProperty = DependencyProperty.Register(
            "SampleRate", 
            typeof(int), 
            typeof(SimpleSamplingFilterStrategy),
            new PropertyMetadata(1, OnSampleRatePropertyChanged));

        /// <summary>
        /// Gets or sets the sample rate property.  Setting this will determine
        /// the period with which the filter strategy retains points.
        /// </summary>
        public int SampleRate
        {
            get { return (int)GetValue(SampleRateProperty); }
            set { SetValue(SampleRateProperty, value); }
        }
        #endregion

        #region Internal Members

        /// <summary>
        /// Starts at 1 to match the property's default. The change callback does not run for the
        /// default value, so this field would otherwise never be set.
        /// </summary>
        private int _cachedSampleRate = 1;

        /// <summary>
        /// Stops a nested Init call from running while the first one is still in progress.
        /// </summary>
        private bool _initialising;

        private IDataSeries _originalSeries;

        #endregion

        #region IFilterStrategy Members

        /// <summary>
        /// Notifies the strategy that it should update its internal state based on new
        /// binded model.
        /// </summary>
        /// <param name="xAxis">The X axis.</param>
        /// <param name="yAxis">The Y axis.</param>
        /// <param name="initialData">The initial data.</param>
        public void Init(IAxis xAxis, IAxis yAxis, IDataSeries initialData)
        {
            if ((initialData != null) && !_initialising)
            {
                _initialising = true;

                // Detaching every tracked point before attaching means a repeated Init with the same
                // series does not subscribe each point twice, and one with another series leaves no
                // old point subscribed.
                RemovePropertyChangeHandlers(new List<INotifyPropertyChanged>(_inpcTargets));
                AddPropertyChangeHandlers(initialData);

                _originalSeries = initialData;
                _isInitialised = true;

                _initialising = false;
            }
        }

        /// <summary>
        /// Notifies the strategy that it should update its internal state as the original
        /// data has been changed from elsewhere.
        /// </summary>
        /// <param name="sender">The data series sending the notification.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        public void OnOriginalCollectionChanged(IDataSeries sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes that arrive before Init are ignored entirely, and no Reset is raised for
            // them.
            if (!IsInitialised)
            {
                return;
            }

            // The sender becomes the tracked series, so later index and count checks use the
            // series that raised the event.
            _originalSeries = sender;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        AddPropertyChangeHandlers(e.NewItems);
                        ModifyIndexesAndReRaise(e);

                        break;
                    }

                case NotifyCollectionChangedAction.Remove:
                    {
                        RemovePropertyChangeHandlers(e.OldItems);
                        ModifyIndexesAndReRaise(e);

                        break;
                    }

                case NotifyCollectionChangedAction.Replace:
                    {
                        RemovePropertyChangeHandlers(e.OldItems);
                        AddPropertyChangeHandlers(e.NewItems);

                        ModifyIndexesAndReRaise(e);

                        break;
                    }

                case NotifyCollectionChangedAction.Reset:
                    {
                        // Remove the old INPC monitors
                        foreach (var inpc in this._inpcTargets)
                        {
                            inpc.PropertyChanged -= DataPoint_PropertyChanged;
                        }

                        // Cleared only after every handler is detached, so no point keeps raising
                        // into this strategy.
                        this._inpcTargets.Clear();

                        // Add the new INPC monitors
                        AddPropertyChangeHandlers(this._originalSeries);

                        // Ensure the chart is redrawn
                        this.RaiseEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                        break;
                    }

                // Move and unknown actions are dropped without a Reset.
                case NotifyCollectionChangedAction.Move:
                default:
                    {
                        return; // break not required
                    }
            }
        }

        /// <summary>
        /// Notifies the strategy that it should update its internal state as an 
        /// event has occured on the XAxis of the bound series.
        /// </summary>
        /// <param name="sender">The axis which has sent the event.</param>
        /// <param name="eventType">The <see cref="Dalravia.Charts.AxisEventTypes"/> instance containing the event data.</param>
        public void OnXAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
        }

        /// <summary>
        /// Notifies the strategy that it should update its internal state as an 
        /// event has occured on the YAxis of the bound series.
        /// </summary>
        /// <param name="sender">The axis which has sent the event.</param>
        /// <param name="eventType">The <see cref="Dalravia.Charts.AxisEventTypes"/> instance containing the event data.</param>
        public void OnYAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
        }

        /// <summary>
        /// Gets a searchable view of the series; this strategy provides none.
        /// </summary>
        /// <returns>Always <c>null</c>.</returns>
        public Dalravia.Charts.Primitives.ISearchableSeries GetSearchableSeries()
        {
            return null;
        }

        void ModifyIndexesAndReRaise(NotifyCollectionChangedEventArgs e)
        {
            // Any action that is not forwarded here, or fails its test, ends in a Reset, so
            // listeners always hear about a change.
            switch (e.Action)
            {
                // Only appends at the end are forwarded one point at a time. An add anywhere else
                // shifts the sampled position of every later point, so it falls through to the
                // Reset at the end of this method.
                case NotifyCollectionChangedAction.Add:
                    {
                        // Only do something if we're adding at the end of the collection
                        if (e.NewStartingIndex == _originalSeries.Count() - 1)
                        {
                            for (int i = 0; i < e.NewItems.Count; i++)
                            {
                                // Only re-raise events for points that are included in
                                // the sampled collection
                                if ((e.NewStartingIndex + i) % this._cachedSampleRate == 0)
                                {
                                    // Work out the correct index, and proxy event.
                                    int newIndex = GetAdjustedIndex(e.NewStartingIndex + i);

                                    RaiseEvent(new NotifyCollectionChangedEventArgs(e.Action, e.NewItems[i], newIndex));
                                }
                            }

                            return;
                        }

                        break;
                    }

                // After a removal the series count equals the start index only when the removed
                // points were the tail, so no remaining point changes its sampled position.
                case NotifyCollectionChangedAction.Remove:
                    {
                        // Only do something if we're removing from the end of the collection
                        if (e.OldStartingIndex == _originalSeries.Count())
                        {
                            // Walks backwards so the highest filtered index is removed first, and
                            // each raised index is still valid when its event is handled.
                            for (int i = e.OldItems.Count - 1; i >= 0; i--)
                            {
                                // Only re-raise events for points that are included in
                                // the sampled collection
                                if ((e.OldStartingIndex + i) % this._cachedSampleRate == 0)
                                {
                                    // Work out the correct index, and proxy event.
                                    int newIndex = GetAdjustedIndex(e.OldStartingIndex + i);

                                    RaiseEvent(new NotifyCollectionChangedEventArgs(e.Action, e.OldItems[i], newIndex));
                                }
                            }

                            return;
                        }

                        break;
                    }

                case NotifyCollectionChangedAction.Replace:
                    {
                        // Only handle replacements where the item counts match
                        if (e.NewItems.Count == e.OldItems.Count)
                        {
                            for (int i = 0; i < e.NewItems.Count; i++)
                            {
                                // Only re-raise events for points that are included in
                                // the sampled collection
                                if ((e.NewStartingIndex + i) % this._cachedSampleRate == 0)
                                {
                                    // Work out the correct indexes, and proxy event.
                                    int newIndex = GetAdjustedIndex(e.NewStartingIndex + i);

                                    RaiseEvent(new NotifyCollectionChangedEventArgs(e.Action, e.NewItems[i], e.OldItems[i], newIndex));
                                }
                            }

                            return;
                        }

                        break;
                    }
            }

            // If we get here then we could not re-raise the event, so issue a reset
            RaiseEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void DataPoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var point = sender as IDataPoint;

            // Make sure there are subscribers for the event, that the sender is a point,
            // and that the point is in the sampled collection before proxying
            if (PropertyChangedRelay != null && 
                point != null &&
                _originalSeries.IndexOfDataPoint(point) % _cachedSampleRate == 0)
            {
                PropertyChangedRelay(sender, new PropertyChangedRelayerEventArgs(sender, e));
            }
        }

        int GetAdjustedIndex(double originalIndex)
        {
            // The original index maps to its position among the retained points. For example,
            // original index 9 with rate 3 gives filtered index 3. Callers pass only indexes
            // divisible by the rate, so the truncating cast drops nothing.
            return (int)(originalIndex / _cachedSampleRate);
        }
        
        void RaiseEvent(NotifyCollectionChangedEventArgs args)
        {
            // With no subscribers, the event is silently dropped.
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
        }

        void AddPropertyChangeHandlers(IEnumerable items)
        {
            // Each item is cast to IDataPoint by the foreach, so an item of any other type throws
            // InvalidCastException.
            foreach (IDataPoint item in items)
            {
                var inpc = item as INotifyPropertyChanged;

                if (inpc != null)
                {
                    inpc.PropertyChanged +=DataPoint_PropertyChanged;

                    // Points are recorded here so that a Reset can detach them, because Reset
                    // event args carry no old items.
                    this._inpcTargets.Add(inpc);
                }
            }
        }
        
        void RemovePropertyChangeHandlers(IEnumerable items)
        {
            foreach (IDataPoint item in items)
            {
                var inpc = item as INotifyPropertyChanged;

                if (inpc != null)
                {
                    inpc.PropertyChanged -= DataPoint_PropertyChanged;

                    // List.Remove drops only the first matching entry, so a point subscribed twice
                    // keeps one entry.
                    this._inpcTargets.Remove(inpc);
                }
            }
        }

        private IList<INotifyPropertyChanged> _inpcTargets = new List<INotifyPropertyChanged>();

        #endregion

        #region IAxisDataSeries Members

        /// <summary>
        /// Occurs when the collection changes by adding, removing items.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Occurs when a property changes.  This allows the underlying
        /// data series to observe changes to the individual points.
        /// </summary>
        public event PropertyChangedRelayerEventHandler PropertyChangedRelay;

        private bool _isInitialised = false;
        
        /// <summary>
        /// Gets a value indicating whether this instance is initialised.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is initialised; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialised
        {
            get { return _isInitialised; }
        }

        /// <summary>
        /// Gets an enumerator over the points in this data series.
        /// </summary>
        /// <returns>An instance of IEnumerator, that iterates over a set of point, response depends
        /// on whether binding has been performed.</returns>
        public IEnumerator GetEnumerator()
        {
            // Before Init there is no series, so enumeration yields nothing instead of failing.
            IEnumerator enumerator = _originalSeries == null ? new Dalravia.Charts.Primitives.EmptyEnumerator() : _originalSeries.GetEnumerator();

            // The cached rate is passed, so enumeration and index mapping always use the same
            // period.
            return new SimpleSamplingEnumerator(enumerator, this._cachedSampleRate);
        }

         #endregion

        #region Implementation

        /// <summary>
        /// Called when [SampleRateProperty is changed].
        /// </summary>
        /// <param name="d">The DependencyObject that has changed.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnSampleRatePropertyChanged(
            DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleSamplingFilterStrategy).OnSampleRatePropertyChanged(e);
            (d as SimpleSamplingFilterStrategy).OnPropertyChanged("SampleRate");
        }

        void OnSampleRatePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A rate below 1 is rejected because zero would make every modulo test divide by zero.
            // The new value is already stored when this runs, so throwing leaves _cachedSampleRate
            // at its previous value.
            if (SampleRate < 1)
            {
                throw new InvalidOperationException("Sample rate must be a positive integer.");
            }

            // Pre-cache the sample rate so we don't have to get the dependency property value every time
            _cachedSampleRate = SampleRate;

            // Ensure the chart is redrawn
            RaiseEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// This reports changes to the strategy's own properties, separate from the per-point
        /// relay.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #endregion

    }
}
#pragma warning restore 1591
