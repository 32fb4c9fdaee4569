/*
 * Builds one clickable menu row: a text label over a rounded highlight that is shown while the
 * pointer is over the row. A left or right release on the row hides the highlight, raises
 * `ItemSelected`, and marks the event handled. The visual tree is built once in the constructor
 * and exposed through `Element`, so the same element can be placed in successive menus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dalravia.Charts.Primitives
{
    sealed class ContextMenuItem : IRenderElementOwner
    {
        public delegate void ItemSelectedHandler(object sender, EventArgs e);
        public event ItemSelectedHandler ItemSelected;

        /// <summary>
        /// Skips raising when no handler is attached.
        /// </summary>
        void OnItemSelected()
        {
            if(ItemSelected != null)
                ItemSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads and writes the label's `TextBlock` directly, with no separate stored copy.
        /// </summary>
        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }
        TextBlock _text;

        public FrameworkElement Element
        {
            get { return _menuItem; }
        }
        Grid _menuItem;
        UIElement _highlightShape;

        static readonly Color _fillStartColor = Color.FromArgb(0xFF, 0xF1, 0xF3, 0xF6);
        static readonly Color _fillEndColor = Color.FromArgb(0xFF, 0xE6, 0xED, 0xF6);
        /// <summary>
        /// A 90-degree angle runs the gradient vertically, so `_fillStartColor` is at one edge and
        /// `_fillEndColor` at the other. The brush is static and shared by every item.
        /// </summary>
        static readonly Brush _fillBrush = new LinearGradientBrush(
                                                new GradientStopCollection() 
                                                { 
                                                    new GradientStop() { Color = _fillStartColor, Offset = 0 }, 
                                                    new GradientStop() { Color = _fillEndColor, Offset = 1 }, 
                                                }, 90);
        static readonly Color _strokeColor = Color.FromArgb(0xFF, 0xAE, 0xCF, 0xF7);
        static readonly Color _whiteBorderColor = Color.FromArgb(0xFF, 0xF7, 0xF7, 0xF9);


        public ContextMenuItem(string text)
        {
            _text = new TextBlock() { Text = text, Margin = new Thickness(6, 2, 6, 2) };

            // A transparent background, unlike a null one, lets the whole row receive mouse input,
            // not just the glyphs of the text.
            _menuItem = new Grid { Background = new SolidColorBrush(Colors.Transparent) };

            var highlightFillShape = new Rectangle
            {
                Fill = _fillBrush,
                Stroke = new SolidColorBrush(_whiteBorderColor),
                StrokeThickness = 1,
                RadiusX = 2,
                RadiusY = 2
            };

            _highlightShape = new Border
            {
                Visibility = Visibility.Collapsed,
                Child = highlightFillShape,
                BorderBrush = new SolidColorBrush(_strokeColor),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2)
            };

            // The highlight is added before the text so it is drawn underneath it.
            _menuItem.Children.Add(_highlightShape);
            _menuItem.Children.Add(_text);

            _menuItem.MouseEnter += (s, ea) => DisplayHighlighted();
            _menuItem.MouseLeave += (s, ea) => DisplayUnhighlighted();

            _menuItem.MouseLeftButtonUp += ItemClickedHandler;
            _menuItem.MouseRightButtonUp += ItemClickedHandler;
        }

        void DisplayUnhighlighted()
        {
            _highlightShape.Visibility = Visibility.Collapsed;
        }

        void DisplayHighlighted()
        {
            _highlightShape.Visibility = Visibility.Visible;
        }

        void ItemClickedHandler(object sender, MouseButtonEventArgs e)
        {
            // The highlight is cleared explicitly because this element is reused. Without it, the
            // row could still show as highlighted the next time the menu opens.
            DisplayUnhighlighted();
            OnItemSelected();
            // Marking the click handled stops it from bubbling further; the owning menu closes
            // itself through `ItemSelected`.
            e.Handled = true;
        }
    }
}
