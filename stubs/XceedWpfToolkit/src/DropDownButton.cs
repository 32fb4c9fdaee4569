// Stand-in for the Xceed WPF toolkit's DropDownButton (the package is not served): a toggle button
// that opens its DropDownContent in a popup below itself and raises Opened and Closed.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// The toolkit's own DropDownButton derives from ContentControl and shows its popup through a
    /// control template; this stub is a ToggleButton with a popup built in code, so IsChecked and
    /// other ToggleButton members exist only here.
    /// </summary>
    public class DropDownButton : ToggleButton
    {
        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register("DropDownContent", typeof(object), typeof(DropDownButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(DropDownButton),
                new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly RoutedEvent OpenedEvent =
            EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        public static readonly RoutedEvent ClosedEvent =
            EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        private readonly Popup popup;

        public DropDownButton()
        {
            popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding("IsOpen") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            popup.Child = new ContentPresenter();
            ((ContentPresenter)popup.Child).SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("DropDownContent") { Source = this });
            ((ContentPresenter)popup.Child).SetBinding(DataContextProperty, new System.Windows.Data.Binding("DataContext") { Source = this });
            SetBinding(IsCheckedProperty, new System.Windows.Data.Binding("IsOpen") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
        }

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public event RoutedEventHandler Opened
        {
            add => AddHandler(OpenedEvent, value);
            remove => RemoveHandler(OpenedEvent, value);
        }

        public event RoutedEventHandler Closed
        {
            add => AddHandler(ClosedEvent, value);
            remove => RemoveHandler(ClosedEvent, value);
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            button.RaiseEvent(new RoutedEventArgs((bool)e.NewValue ? OpenedEvent : ClosedEvent, button));
        }
    }
}
