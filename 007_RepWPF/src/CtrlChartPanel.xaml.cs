/*
 * Shows one shared chart in this panel: looks it up by title, sets its trend-line option, fills it
 * for the period and categories, then swaps it in as the panel's only child.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dalravia.Charts;
using System.Windows.Threading;
using ReputationLib;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlChartPanel.xaml
    /// </summary>
    public partial class CtrlChartPanel : UserControl
    {
        public CtrlChartPanel()
        {
            InitializeComponent();
        }

        public void ShowChart(string title, string comboTimePeriod, DateTime dateFrom, DateTime dateTo, DisplayCategories categories, bool showtrendLine)
        {
            var chart = WpfGlobals.Charts.GetChartByTitle(title);
            chart.ShowTrendLine = showtrendLine;
            
            chart.PopulateChart(comboTimePeriod, dateFrom, dateTo, categories);

            // Clearing first leaves one chart; the line chart wins when present, else the pie
            // chart.
            ChartPanelLayout.Children.Clear();
            if (chart.ChartObj != null)
                ChartPanelLayout.Children.Add(chart.ChartObj);
            else
                ChartPanelLayout.Children.Add(chart.PieChartObj);
        }
    }
}
