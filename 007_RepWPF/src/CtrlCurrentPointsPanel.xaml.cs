/*
 * Binds the current-points list view to the shared WpfGlobals.CurrentPoints collection, after
 * InitializeComponent has created the list view.
 */
using System.Windows;
using System.Windows.Controls;
using ReputationLib;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlCurrentPointsPanel.xaml
    /// </summary>
    public partial class CtrlCurrentPointsPanel : UserControl
    {
       
        public CtrlCurrentPointsPanel()
        {
            InitializeComponent();
            listviewCurrentPoints.ItemsSource = WpfGlobals.CurrentPoints;
        }
    }
}
