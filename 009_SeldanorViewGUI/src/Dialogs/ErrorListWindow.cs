using System;
using System.Windows;
using System.Windows.Controls;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.Dialogs
{
    /// <summary>
    /// Lists the errors the instruments reported, newest last; stays open beside the main window.
    /// </summary>
    public sealed class ErrorListWindow : Window
    {
        private readonly ListBox list = new ListBox();

        public ErrorListWindow(Window owner)
        {
            Title = "Errors";
            Width = 460;
            Height = 260;
            ShowInTaskbar = false;
            DialogManager.CenterOver(this, owner);

            var close = new Button { Content = "Close", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            close.Click += (s, e) => Close();
            var panel = new DockPanel { Margin = new Thickness(12) };
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            panel.Children.Add(list);
            Content = panel;
        }

        public string CurrentText { get; private set; } = string.Empty;

        public void Add(string source, string text)
        {
            CurrentText = text ?? string.Empty;
            list.Items.Add($"{DateTime.Now:T}  {source}: {text}");
            list.ScrollIntoView(list.Items[list.Items.Count - 1]);
        }
    }
}
