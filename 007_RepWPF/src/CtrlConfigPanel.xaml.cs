using System.Windows;
using System.Windows.Controls;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlConfigPanel.xaml
    /// </summary>
    public partial class CtrlConfigPanel : UserControl
    {
        /// <summary>
        /// Its controls are public fields so the owning window can wire their events.
        /// </summary>
        public CtrlConfigPanel()
        {
            InitializeComponent();
        }
    }
}
