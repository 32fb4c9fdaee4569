using System.Windows;
using System.Windows.Controls;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for CtrlYouVsLeaderPanel.xaml
    /// </summary>
    public partial class CtrlYouVsLeaderPanel : UserControl
    {
        /// <summary>
        /// Has no logic of its own; MainWindow writes the overtake text into labelOvertake.
        /// </summary>
        public CtrlYouVsLeaderPanel()
        {
            InitializeComponent();
        }
    }
}
