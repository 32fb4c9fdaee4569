using System;
using System.ComponentModel;
using System.Windows;
using Seldanor.View.GUI.ViewModels;

namespace Seldanor.View.GUI
{
    /// <summary>
    /// The main window: the menu, the welcome screen and the session tabs, all bound to VmMainWindow.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            VmMainWindow = new MainWindowViewModel(Dispatcher);
            VmMainWindow.LeavingWelcomeScreen += () => ShowWelcomeScreen(false);
            VmMainWindow.EnteringWelcomeScreen += () => ShowWelcomeScreen(true);
            DataContext = VmMainWindow;
        }

        public MainWindowViewModel VmMainWindow { get; }

        private void ShowWelcomeScreen(bool show)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => ShowWelcomeScreen(show)));
                return;
            }

            welcomeScreen.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            sessionTabs.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// A dropped file is opened through the view model's FileNameDragDrop.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            if (!(e.Data.GetData(DataFormats.FileDrop) is string[] files) || files.Length == 0)
                return;

            VmMainWindow.FileNameDragDrop = files[0];
        }

        private void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            VmMainWindow.MenuOpened = true;
        }

        private void OnSubmenuClosed(object sender, RoutedEventArgs e)
        {
            VmMainWindow.MenuOpened = false;
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unsaved sessions are offered for saving; Cancel keeps the window open.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!VmMainWindow.PerformSaveCheck())
                e.Cancel = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            VmMainWindow.Dispose();
        }
    }
}
