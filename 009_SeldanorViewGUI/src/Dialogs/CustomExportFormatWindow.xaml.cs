using System.Windows;
using Seldanor.View.GUI.ViewModels;

namespace Seldanor.View.GUI.Dialogs
{
    /// <summary>
    /// Picks the columns of the custom spreadsheet export format; OK gives DialogResult true.
    /// </summary>
    public partial class CustomExportFormatWindow : Window
    {
        public CustomExportFormatWindow(CustomExportFormatViewModel viewModel, Window owner)
        {
            InitializeComponent();
            DataContext = viewModel;
            if (owner != null && owner.IsVisible)
                Owner = owner;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
