using System.Windows;
using Seldanor.View.GUI.ViewModels;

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
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
