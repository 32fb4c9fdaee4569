using System.Windows;
using Seldanor.View.GUI.ViewModels;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.Dialogs
{
    /// <summary>
    /// Tells whether the program and the connected instruments are up to date, and offers each update.
    /// </summary>
    public partial class UpdateNotificationWindow : Window
    {
        public UpdateNotificationWindow(UpdateNotificationViewModel viewModel, Window owner)
        {
            InitializeComponent();
            DataContext = viewModel;
            DialogManager.CenterOver(this, owner);
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
