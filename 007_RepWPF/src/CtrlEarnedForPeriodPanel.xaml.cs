/*
 * Binds the earned-points list view to the shared WpfGlobals.EarnedPoints collection once
 * InitializeComponent has built the control.
 */
using System.Windows;
using System.Windows.Controls;
using ReputationLib;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlEarnedForPeriodPanel.xaml
    /// </summary>
    public partial class CtrlEarnedForPeriodPanel : UserControl
    {
       
        public CtrlEarnedForPeriodPanel()
        {
            InitializeComponent();
            listviewEarnedPoints.ItemsSource = WpfGlobals.EarnedPoints;
        }

       
    }
}
