using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic; // for IEnumerable
using System.IO;   // for Path, stream, etc

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlChartConfigPanel.xaml
    /// </summary>
    public partial class CtrlChartConfigPanel : UserControl
    {
        public CtrlChartConfigPanel()
        {
            InitializeComponent();
            // bind the category checkbox list to the items
            this.checkedLBCategories.ItemsSource = WpfGlobals.CLBCategories;
        }
    }


}
