using System.Windows.Controls;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlStatedGoalPanel.xaml
    /// </summary>
    public partial class CtrlStatedGoalPanel : UserControl
    {
        /// <summary>
        /// Its controls are public fields so the owning window can wire their events.
        /// </summary>
        public CtrlStatedGoalPanel()
        {
            InitializeComponent();
        }
    }
}
