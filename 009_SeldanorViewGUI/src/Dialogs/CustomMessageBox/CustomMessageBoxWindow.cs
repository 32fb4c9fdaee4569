using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.GUI.Utilities.CustomMessageBox;

namespace Seldanor.View.GUI.Dialogs.CustomMessageBox
{
    /// <summary>
    /// The program's message box: a text, a caption and one button per answer. Closed without one,
    /// it answers Cancel if it offers Cancel, else None (as when a SignalClose closes it from another
    /// thread).
    /// </summary>
    public class CustomMessageBoxWindow : Window
    {
        public CustomMessageBoxWindow(string message, string caption, MessageBoxButtons buttons, string[] buttonTexts, bool topmost, SignalClose signalClose)
        {
            Title = caption ?? string.Empty;
            Topmost = topmost;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            DialogManager.CenterOver(this, System.Windows.Application.Current?.MainWindow);

            var buttonPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            foreach (var pair in MessageBoxButtonSet.Create(buttons, buttonTexts))
            {
                var result = pair.Key;
                var button = new System.Windows.Controls.Button { Content = pair.Value, MinWidth = 80, Margin = new Thickness(6, 0, 0, 0) };
                if (result == CustomDialogResult.Cancel)
                {
                    // Closed with the title bar's X or Escape, a box that offers Cancel answers Cancel.
                    button.IsCancel = true;
                    Result = result;
                }
                button.Click += (s, e) =>
                {
                    Result = result;
                    Close();
                };
                buttonPanel.Children.Add(button);
            }

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(buttonPanel);
            Content = panel;

            if (signalClose != null)
            {
                Action close = () => Dispatcher.BeginInvoke(new Action(() => { if (IsVisible) Close(); }));
                signalClose.CloseRequested += close;
                Closed += (s, e) => signalClose.CloseRequested -= close;
                if (signalClose.CloseDialog)
                    Loaded += (s, e) => Close();
            }
        }

        public CustomDialogResult Result { get; private set; } = CustomDialogResult.None;
    }
}
