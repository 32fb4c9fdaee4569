using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.Dialogs
{
    /// <summary>
    /// The about box: the program's title and version.
    /// </summary>
    public sealed class About : Window
    {
        public About(Window owner)
        {
            DialogManager.CenterOver(this, owner);
            Title = "About " + AssemblyInfoRetriever.Title;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            var close = new Button { Content = "OK", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true, IsCancel = true };
            close.Click += (s, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = AssemblyInfoRetriever.Title, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version, Margin = new Thickness(0, 4, 0, 12) });
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
