/*
 * Shows a right-click popup menu over a panel, built from a live list of menu items. The
 * constructor hooks the panel's mouse buttons and starts tracking the items list, so every item
 * added later gets its selection event wired before anyone can click it. A right-button release
 * builds a fresh popup at the pointer from the current items. Selecting an item, a left click on
 * the panel, or any click on the popup border tears it down. Only one popup exists at a time;
 * `_contextMenu` and `_menuPanel` hold it and are both null while the menu is closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Dalravia.Charts.Primitives
{
    sealed class ContextMenu
    {
        public Panel RootElement { get; private set; }
        public ObservableCollection<ContextMenuItem> Items { get; private set; }

        // We need to shadow the Items collection, because we need to attach a list changed handler BEFORE the user can add items - not after.
        ObservableCollection<ContextMenuItem> _shadowedItems = new ObservableCollection<ContextMenuItem>();


        /// <summary>
        /// Throws through `ArgumentValidation` if `rootElement` is null, before any handler is
        /// attached.
        /// </summary>
        public ContextMenu(Panel rootElement)
        {
            ArgumentValidation.AssertNotNull(rootElement, "rootElement");

            Items = new ObservableCollection<ContextMenuItem>(); 
            Items.CollectionChanged += Items_CollectionChanged;
            
            RootElement = rootElement;
 
            // Marking the right press handled keeps it from reaching handlers further up the tree;
            // the menu itself opens on the release.
            RootElement.MouseRightButtonDown += MouseEventHandledMarker;  
            RootElement.MouseRightButtonUp += RootElement_MouseRightButtonUp;

            // Left presses and releases on the panel close any open menu but leave the event
            // unhandled, so the panel's other handlers still see the click.
            RootElement.MouseLeftButtonDown += RemoveContextMenu_NoHandle;
            RootElement.MouseLeftButtonUp += RemoveContextMenu_NoHandle;
        }

        /// <summary>
        /// Keeps `_shadowedItems` equal to `Items` and the `ItemSelected` wiring in step with it. A
        /// Replace both subscribes the new item and unsubscribes the old one.
        /// </summary>
        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
                AddItems(e.NewItems.Cast<ContextMenuItem>());

            if (e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Remove)
                RemoveItems(e.OldItems.Cast<ContextMenuItem>());

            // Reset carries no item lists, so the change is found by diffing. After
            // `Items.Clear()`, for example, `Items` is empty: every shadowed item is unsubscribed
            // and nothing is added.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The `ToList` calls take a snapshot, because `RemoveItems` and `AddItems` change
                // `_shadowedItems` while the query is being read.
                RemoveItems(_shadowedItems.Except(Items).ToList());
                AddItems(Items.Except(_shadowedItems).ToList());
            }
        }

        void RemoveItems(IEnumerable<ContextMenuItem> oldItems)
        {
            foreach (var item in oldItems)
            {
                _shadowedItems.Remove(item);
                item.ItemSelected -= item_ItemSelected;
            }
        }

        void AddItems(IEnumerable<ContextMenuItem> newItems)
        {
            foreach (var item in newItems)
            {
                _shadowedItems.Add(item);
                item.ItemSelected += item_ItemSelected;
            }
        }

        /// <summary>
        /// Any chosen item closes the whole menu.
        /// </summary>
        void item_ItemSelected(object item, EventArgs args)
        {
            RemoveContextMenu();
        }

        void RemoveContextMenu_NoHandle(object sender, MouseButtonEventArgs e)
        {
            RemoveContextMenu();
        }

        void RemoveContextMenu_Handle(object sender, MouseButtonEventArgs e)
        {
            RemoveContextMenu();
            e.Handled = true;
        }
        void MouseEventHandledMarker(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        Popup _contextMenu;
        StackPanel _menuPanel;

        /// <summary>
        /// Closing the old popup first means repeated right-clicks move the menu instead of
        /// stacking popups. The item elements are reused between openings, which is why
        /// `RemoveContextMenu` must detach them.
        /// </summary>
        void RootElement_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            RemoveContextMenu();

            // The pointer position is taken relative to `RootElement` and used below as the
            // popup's offsets.
            var mousePosition = e.GetPosition(RootElement);
            e.Handled = true;

            _contextMenu = new Popup();
            _contextMenu.IsOpen = true;
            _contextMenu.Placement = PlacementMode.Relative;
            _contextMenu.SnapsToDevicePixels = true;

            _menuPanel = new StackPanel { Background = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), Orientation = Orientation.Vertical };

            foreach (var item in Items)
                _menuPanel.Children.Add(item.Element);

            var outerBorder = new Border { 
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 151, 151, 151)),
                BorderThickness = new Thickness(1)
            };
            var innerBorder = new Border {
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 245, 245, 245))
            };

            innerBorder.Child = _menuPanel;
            outerBorder.Child = innerBorder;

               
            _contextMenu.Child = outerBorder;
            // The popup is added as a child of `RootElement` and removed again in
            // `RemoveContextMenu`.
            RootElement.Children.Add(_contextMenu);

            _contextMenu.HorizontalOffset = mousePosition.X;
            _contextMenu.VerticalOffset = mousePosition.Y;

            // Releases on the border close the menu and are marked handled, so they don't also
            // reach the panel's handlers.
            outerBorder.MouseLeftButtonUp += RemoveContextMenu_Handle;
            outerBorder.MouseRightButtonUp += RemoveContextMenu_Handle;

            // Presses on the menu are marked handled, so they do not travel further up the tree.
            outerBorder.MouseRightButtonDown += MouseEventHandledMarker;
            outerBorder.MouseLeftButtonDown += MouseEventHandledMarker;
        }

        /// <summary>
        /// Safe to call when nothing is open. Clearing `_menuPanel` detaches each item's `Element`,
        /// because an element can have only one parent and the next popup adds the same elements
        /// again.
        /// </summary>
        void RemoveContextMenu()
        {
            if (_contextMenu != null)
            {
                _contextMenu.IsOpen = false;
                RootElement.Children.Remove(_contextMenu);
                _menuPanel.Children.Clear();

                _menuPanel = null;
                _contextMenu = null;
            }
        }
    }
}
