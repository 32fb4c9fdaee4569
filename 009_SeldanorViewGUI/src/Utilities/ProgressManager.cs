using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Seldanor.View.GUI.Utilities
{
    /// <summary>
    /// The one progress window of the program. Show opens it (modeless, over its owner), SetProgress
    /// moves its bar and Close shuts it; all three may be called from any thread.
    /// </summary>
    public static class ProgressManager
    {
        private static Window window;
        private static ProgressBar bar;
        private static bool closingAllowed = true;

        /// <param name="owner">The window the progress window stays over.</param>
        /// <param name="message">What is being done.</param>
        /// <param name="showProgress">False shows a running bar without a percentage.</param>
        /// <param name="preventClosing">True keeps the user from closing the window (firmware update).</param>
        /// <param name="renderNow">True draws the window at once, for work that then blocks the UI thread.</param>
        public static void Show(Window owner, string message, bool showProgress = true, bool preventClosing = false, bool renderNow = false)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action(() => Show(owner, message, showProgress, preventClosing, renderNow)));
                return;
            }

            Close();

            bar = new ProgressBar { Height = 18, Minimum = 0, Maximum = 100, IsIndeterminate = !showProgress, Margin = new Thickness(0, 8, 0, 0) };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(bar);

            closingAllowed = !preventClosing;
            window = new Window
            {
                Title = message,
                Content = panel,
                Width = 360,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Owner = owner != null && owner.IsVisible ? owner : null
            };
            window.Closing += (s, e) => e.Cancel = !closingAllowed;
            window.Show();

            if (renderNow)
                dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        public static void SetProgress(int progress)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(() => SetProgress(progress)));
                return;
            }

            if (bar == null)
                return;
            bar.IsIndeterminate = false;
            bar.Value = Math.Max(0, Math.Min(100, progress));
        }

        public static void Close()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action(Close));
                return;
            }

            if (window == null)
                return;
            closingAllowed = true;
            window.Close();
            window = null;
            bar = null;
        }
    }
}
