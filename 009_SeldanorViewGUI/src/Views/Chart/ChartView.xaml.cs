/*
 * Hosts a chart control inside chartHost and fills it from the chart view model in DataContext.
 * Each new DataContext moves the PropertyChanged subscription and rebuilds at once; after that
 * only Loading changes trigger a rebuild.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts;
using Seldanor.View.GUI.ViewModels;

namespace Seldanor.View.GUI.Views.Chart
{
    /// <summary>
    /// Draws the chart view model's three series as lines; the chart is rebuilt each time the view
    /// model sets Loading, which it does after it replaces or clears the series.
    /// </summary>
    public partial class ChartView : UserControl
    {
        private readonly Dalravia.Charts.Chart chart = new Dalravia.Charts.Chart();

        public ChartView()
        {
            InitializeComponent();
            chartHost.Content = chart;
        }

        private ChartViewModel ViewModel => DataContext as ChartViewModel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ChartViewModel old)
                old.PropertyChanged -= ViewModelOnPropertyChanged;
            if (e.NewValue is ChartViewModel current)
                current.PropertyChanged += ViewModelOnPropertyChanged;
            UpdateSeries();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChartViewModel.Loading))
                Dispatcher.BeginInvoke(new System.Action(UpdateSeries));
        }

        private void UpdateSeries()
        {
            // Series are cleared before the null check, so losing the view model leaves an empty
            // chart.
            chart.Series.Clear();
            var viewModel = ViewModel;
            if (viewModel == null)
                return;

            foreach (var series in new[] { viewModel.PrimaryChartSerie, viewModel.SecondaryChartSerie, viewModel.ThirdChartSerie })
            {
                // A missing series, or one with no original data, is left out; the rest keep the
                // primary, secondary, third order.
                if (series?.OriginalDataSeries != null)
                    chart.Series.Add(new LineSeries { DataSeries = series });
            }
        }
    }
}
