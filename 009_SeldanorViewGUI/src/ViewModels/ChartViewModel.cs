/*
 * Turns the selected measurement's waveforms into up to three filtered chart series (primary,
 * secondary and third), grouped by waveform key. When the session's selected measurement changes,
 * the series are cleared. The measurement is then either watched until its waveforms finish
 * fetching or queued in currentMeasurement under the shared lock. A background loop started in the
 * constructor picks up the queued measurement and, after a quiet delay, calls Update. Update moves
 * to the dispatcher thread, rebuilds the significant-digit table and time-axis settings, publishes
 * the series and raises ChartUpdateFinished. Dispose stops the loop and unhooks the session
 * controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.GUI.Views.Chart;
using Seldanor.View.Language;
using Dalravia.Charts;

namespace Seldanor.View.GUI.ViewModels
{
    [NeedsRefactoring("Too long methods. The thread updating the chart is too complicated.")]
    public sealed class ChartViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Update compares waveform keys against these to pick which of the three series a waveform
        /// feeds; a key matching none of them produces no series.
        /// </summary>
        private const string kvpKey = "Kvp";
        private const string tubeCurrentKey = "TubeCurrent";
        private const string tubeVoltageKey = "TubeVoltage";
        private const string doseRateKey = "DoseRate";
        private const string doseRatePeakKey = "DoseRatePeak";
        private const string voltageKey = "Voltage";
        /// <summary>
        /// Quiet period for GraphUpdater: a queued measurement is drawn only after the loop has
        /// counted this many milliseconds, in 10 ms steps, with no newer one arriving.
        /// </summary>
        private const int delayInMilliseconds = 600;
        private readonly Dispatcher dispatcher;
        private bool loading;
        private FilteredDataSeries primaryChartSerie;
        private FilteredDataSeries secondaryChartSerie;
        private FilteredDataSeries thirdChartSerie;
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards the hand-off of
        /// currentMeasurement and the final check of internalMeasurement in Update.
        /// </summary>
        private static readonly object mutex = new object();
        /// <summary>
        /// UpdateGraphWithMeasurement writes currentMeasurement and the polling loop takes it and
        /// nulls it; internalMeasurement is the loop's pending copy while the delay counts down.
        /// </summary>
        private IMeasurement currentMeasurement;
        private IMeasurement internalMeasurement;
        /// <summary>
        /// Dispose clears this; the loop sees it at its next pass and ends.
        /// </summary>
        private bool runningGraphUpdate = true;
        private Dictionary<string, int> significantDigits;
        /// <summary>
        /// Reset to true on each Update and set false when an R1 rate waveform is found; TimeLabel
        /// reads it.
        /// </summary>
        private bool isMsScale = true;
        private bool canShowXDateTime;

        public ChartViewModel(ISpreadsheetController spreadsheetController, ISessionController sessionController, Dispatcher dispatcher)
        {
            SessionController = sessionController;
            SpreadsheetController = spreadsheetController;
            SessionController.PropertyChanged += SessionControllerOnPropertyChanged;

            PrimaryChartSerie = new FilteredDataSeries();
            SecondaryChartSerie = new FilteredDataSeries();
            ThirdChartSerie = new FilteredDataSeries();

            ExportSelectedWaveform = new RelayCommand(WaveformExportExecuted, CanExportWaveform);
            significantDigits = new Dictionary<string, int>();
            this.dispatcher = dispatcher;
            // Starts the polling loop on a pool thread; it runs until Dispose clears
            // runningGraphUpdate.
            Task.Factory.StartNew(GraphUpdater);
        }

        public ISessionController SessionController { get; private set; }
        public ISpreadsheetController SpreadsheetController { get; set; }

        public int NSamples { get; set; }

        public string TimeLabel => ChartUtilities.GetTimeLabel(isMsScale ? string.Empty : "R1DoseRate");

        public bool CanShowXDateTime => canShowXDateTime;

        public Dictionary<string, int> SignificantDigits
        {
            get { return significantDigits; }
            set { significantDigits = value; }
        }

        /// <summary>
        /// Maps series index 0, 1 or 2 to that series' title and looks it up in the digits filled
        /// by Update. Other indexes, a null series or an empty title give 0. A non-empty title must
        /// be a key Update added, because the dictionary indexer is used directly.
        /// </summary>
        public int GetSignificantDigitsForSerieByIndex(int serieIx)
        {
            string key;
            switch (serieIx)
            {
                case (0):
                    key = primaryChartSerie?.Title;
                    break;
                case (1):
                    key = secondaryChartSerie?.Title;
                    break;

                case (2):
                    key = thirdChartSerie?.Title;
                    break;

                default:
                    return 0;
            }
            if (string.IsNullOrEmpty(key)) return 0;

            return significantDigits[key];
        }

        public bool Loading
        {
            get { return loading; }
            set
            {
                loading = value;
                OnPropertyChanged("Loading");
            }
        }

        public FilteredDataSeries PrimaryChartSerie
        {
            get { return primaryChartSerie; }
            set
            {
                primaryChartSerie = value;
                OnPropertyChanged("PrimaryChartSerie");
            }
        }

        public FilteredDataSeries SecondaryChartSerie
        {
            get { return secondaryChartSerie; }
            set
            {
                secondaryChartSerie = value;
                OnPropertyChanged("SecondaryChartSerie");
            }
        }

        public FilteredDataSeries ThirdChartSerie
        {
            get { return thirdChartSerie; }
            set
            {
                thirdChartSerie = value;
                OnPropertyChanged("ThirdChartSerie");
            }
        }

        public ICommand ExportSelectedWaveform { get; set; }

        private bool CanExportWaveform(object obj)
        {
            return SpreadsheetController.Connected;
        }

        private void WaveformExportExecuted(object obj)
        {
            // Exports the selected measurement rather than the one last drawn, then shows a
            // progress dialog over the main window.
            SpreadsheetController.ExportX2GraphToSpreadsheet(SessionController.SelectedMeasurement);
            ProgressManager.Show(Application.Current.MainWindow, Strings.ProgressManager_ExportToExcelMessage, false);
        }

        public DateTime WaveFormStartTime { get; private set; }

        public int DecimalsInTime { get; private set; }

        public event EventHandler ChartUpdateFinished;

        /// <summary>
        /// Debounces selections: each new measurement resets the counter, so rapid changes draw
        /// only the last one. Example: select A, then B 300 ms later; the counter restarts at B, B
        /// is drawn about 600 ms after that, and A is never drawn.
        /// </summary>
        private void GraphUpdater()
        {
            int msSinceInput = 0;

            while (runningGraphUpdate)
            {
                // The counter adds 10 per pass and ignores time spent elsewhere, so the real delay
                // is at least 600 ms.
                Thread.Sleep(10);
                lock (mutex)
                {
                    if (currentMeasurement != null)
                    {
                        msSinceInput = 0;
                        internalMeasurement = currentMeasurement;
                    }
                    currentMeasurement = null;
                }

                if (internalMeasurement == null)
                {
                    continue;
                }

                msSinceInput += 10;
                if (msSinceInput < delayInMilliseconds)
                {
                    continue;
                }

                msSinceInput = 0;
                // Update called from here only posts itself to the dispatcher and returns, so the
                // pending copy is cleared before drawing actually runs.
                Update(internalMeasurement);
                internalMeasurement = null;
            }
        }

        private void Update(IMeasurement measurement)
        {
            // Reached first from the polling thread, so it re-posts itself to the UI thread and
            // returns; everything below runs on the dispatcher thread.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke((Action)(() => Update(measurement)));
                return;
            }
            // Scale state is reset on each update, so a measurement without R1 rate waveforms goes
            // back to the millisecond axis with one time decimal.
            significantDigits.Clear();
            isMsScale = true;
            canShowXDateTime = false;
            DecimalsInTime = 1;
            foreach (var wf in measurement.Waveforms)
            {
                // Empty waveforms are skipped and contribute no title or digits.
                if (wf.SampleCount <= 0) continue;
                // The filter is sized by XSamples.Length; see ConstructFilter for the resulting
                // window sizes.
                var strategy = ConstructFilter(wf.XSamples.Length);
                var dataSeries = ChartUtilities.CreateDataSeries(wf);

                // Ends up holding the count of the last non-empty waveform.
                NSamples = wf.SampleCount;

                // The title is the label plus the unit in brackets, e.g. label A and unit V give
                // "A [V]". It is also the key into significantDigits, so titles must be distinct
                // within one measurement, as Dictionary.Add rejects duplicates.
                var title = wf.Label + " [" + wf.Unit + "]";
                dataSeries.Title = title;
                significantDigits.Add(title, wf.SignificantDigits);

                FilteredDataSeries primarySerie = null, secondarySerie = null, tertiarySerie = null;

                var key = wf.Key;

                // R1 rate keys go to the primary series alongside kVp and voltage; a later
                // waveform in the same group replaces an earlier one when published.
                if (key.Equals(kvpKey) || key.Equals(voltageKey) || R1MeasurementParser.IsR1Rate(key))
                {
                    primarySerie = CreateSerie(strategy, dataSeries, title);
                }

                else if (key.Equals(doseRateKey) || key.Equals(doseRatePeakKey))
                {
                    secondarySerie = CreateSerie(strategy, dataSeries, title);
                }

                else if (key.Equals(tubeCurrentKey) || key.Equals(tubeVoltageKey))
                {
                    tertiarySerie = CreateSerie(strategy, dataSeries, title);
                }

                if (R1MeasurementParser.IsR1Rate(wf.Key))
                {
                    isMsScale = false;
                    canShowXDateTime = true;
                    // Treats each sample as one second ending at the measurement time, e.g. 120
                    // samples put the start 120 s before measurement.DateTime.
                    WaveFormStartTime = measurement.DateTime.AddSeconds(-wf.SampleCount);
                    DecimalsInTime = 0;
                }
                

                // Series are published only if the measurement is still the selected one, so a
                // stale request that arrives after the user moved on leaves the chart untouched.
                if (measurement == SessionController?.SelectedMeasurement)
                {
                    if (primarySerie?.OriginalDataSeries != null) PrimaryChartSerie = primarySerie;
                    if (secondarySerie?.OriginalDataSeries != null) SecondaryChartSerie = secondarySerie;
                    if (tertiarySerie?.OriginalDataSeries != null) ThirdChartSerie = tertiarySerie;
                }
            }

            lock (mutex)
            {
                // A newer request the polling thread has taken meanwhile is kept.
                if (internalMeasurement == measurement)
                    internalMeasurement = null;
            }
            // Notifications are raised once, after all waveforms are processed; TimeLabel and
            // CanShowXDateTime have no setters, so they are announced by name here.
            Loading = false;
            OnPropertyChanged("TimeLabel");
            OnPropertyChanged("CanShowXDateTime");
            ChartUpdateFinished?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Latest wins: if several measurements are queued before the loop's next pass, only the
        /// last is kept.
        /// </summary>
        private void UpdateGraphWithMeasurement(IMeasurement measurement)
        {
            lock (mutex)
            {
                currentMeasurement = measurement;
            }
        }

        /// <summary>
        /// Reacts only to selection changes. The three series objects are emptied in place, so
        /// bindings keep the same instances.
        /// </summary>
        private void SessionControllerOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "SelectedMeasurement")
            {
                return;
            }

            Loading = false;
            PrimaryChartSerie.OriginalDataSeries = null;
            PrimaryChartSerie.Title = null;
            SecondaryChartSerie.OriginalDataSeries = null;
            SecondaryChartSerie.Title = null;
            ThirdChartSerie.OriginalDataSeries = null;
            ThirdChartSerie.Title = null;

            // A measurement that is still fetching shows loading and is watched until fetching
            // changes. Null and non-radiation measurements, and ones with no waveforms, leave the
            // chart blank. Any other measurement is queued for the polling loop.
            if (SessionController.SelectedMeasurement?.IsFetchingWaveform ?? false)
            {
                Loading = true;
                SessionController.SelectedMeasurement.PropertyChanged += SelectedMeasurementOnPropertyChanged;
            }
            else if (SessionController.SelectedMeasurement == null || SessionController.SelectedMeasurement.Type != MeasurementType.RadiationMeasurement)
            {
                return;
            }
            else if (SessionController.SelectedMeasurement.Waveforms.Count == 0)
            {
                return;
            }
            else
            {
                Loading = true;
                UpdateGraphWithMeasurement(SessionController.SelectedMeasurement);
            }
        }

        private void SelectedMeasurementOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Any change of IsFetchingWaveform is taken as the end of fetching; the new value is
            // not checked.
            if (propertyChangedEventArgs.PropertyName != "IsFetchingWaveform") return;

            HandleStoppedFetchingWaveform(sender as IMeasurement);
        }

        private void HandleStoppedFetchingWaveform(IMeasurement measurement)
        {
            if (measurement == null) return;

            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke((Action)(() => HandleStoppedFetchingWaveform(measurement)));
                return;
            }

            // Setting the selection to null and back lets SessionControllerOnPropertyChanged run
            // again, when the controller reports the change, now with the fetched waveforms, so
            // the draw is queued.
            if (measurement == SessionController?.SelectedMeasurement)
            {
                Loading = false;
                SessionController.SelectedMeasurement = null;
                SessionController.SelectedMeasurement = measurement;
            }
            // Unsubscribed whether or not the measurement is still selected, so each fetch is
            // handled once.
            measurement.PropertyChanged -= SelectedMeasurementOnPropertyChanged;
        }

        /// <summary>
        /// Builds one mean/max/min window per zoom level, halving both window and zoom on each step
        /// until the window reaches 1; the start window is twice samples/500, clamped to 1..10.
        /// Example: 3000 samples give 12, so windows 6, 3 and 1 at zooms 1, 0.5 and 0.25. Under
        /// 1000 samples give a single window of 1 at zoom 1. 5000 or more give windows 10, 5, 2 and
        /// 1.
        /// </summary>
        private static DynamicFilterStrategy ConstructFilter(int samples)
        {
            var adaptiveFilter = new DynamicFilterStrategy();
            var windowSize = 2 * Math.Min(Math.Max(samples / 500, 1), 10);
            double zoom = 2;

            do
            {
                windowSize = windowSize / 2;
                zoom = zoom / 2.0;
                var statisticalFilterStrategy = new SampleStatisticsFilterStrategy
                {
                    Statistic = new StatisticalMeanMaxMinAlgorithm(),
                    SampleWindow = windowSize             
                };

                var filterStrategyZoomScale = new FilterStrategyZoomScale
                {
                    FilterStrategy = statisticalFilterStrategy,
                    ZoomScale = zoom
                };

                adaptiveFilter.FilterStrategies.Add(filterStrategyZoomScale);
            } while (windowSize > 1);

            return adaptiveFilter;
        }

        /// <summary>
        /// Wraps the raw series twice: the inner wrapper applies a windowed filter that recomputes
        /// bounds on zoom, and the outer one applies the zoom-dependent strategy on top. Both carry
        /// the title used for digit lookup.
        /// </summary>
        private static FilteredDataSeries CreateSerie(IFilterStrategy strategy, IDataSeries dataSeries, string title)
        {
            return new FilteredDataSeries
            {
                FilterStrategy = strategy,
                OriginalDataSeries = new FilteredDataSeries
                {
                    FilterStrategy = new WindowedFilterStrategy
                    {
                        RecomputeBoundsOnZoom = true
                    },
                    OriginalDataSeries = dataSeries,
                    Title = title
                },
                Title = title
            };
        }

        /// <summary>
        /// Stopping the loop takes effect at its next pass, within about 10 ms. SessionController
        /// is null afterwards, which the ?. checks in Update and HandleStoppedFetchingWaveform
        /// tolerate.
        /// </summary>
        public void Dispose()
        {
            runningGraphUpdate = false;
        
            SessionController.PropertyChanged -= SessionControllerOnPropertyChanged;
            SessionController = null;
        }
    }
}
