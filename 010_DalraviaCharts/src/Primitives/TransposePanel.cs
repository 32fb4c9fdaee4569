/*
 * Lays out all its children in the same slot at their own desired sizes, so they overlap rather
 * than flow. When Rotate is set, the measured size has its width and height swapped and each child
 * is moved down. Measure passes the full available size to every child and takes the largest
 * desired width and height among them. Rotate is a dependency property that defaults to false.
 */
namespace Dalravia.Charts.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A panel that can rotate UIElements.
    /// </summary>
    public sealed class TransposePanel : Panel
    {
        public static readonly DependencyProperty RotateProperty = DependencyProperty.Register(
            "Rotate",
            typeof(bool),
            typeof(TransposePanel),
            new PropertyMetadata(false));

        public bool Rotate
        {
            get { return (bool)GetValue(RotateProperty); }
            set { SetValue(RotateProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }

            // With no children, both maxima fall back to 0, so an empty panel asks for a 0 by 0
            // size.
            var width = MaxOrDefault(GetChildren(this), child => child.DesiredSize.Width, 0.0);
            var height = MaxOrDefault(GetChildren(this), child => child.DesiredSize.Height, 0.0);

            if (Rotate == false)
            {
                return new Size(width, height);
            }
            return new Size(height, width);
        }

        internal static IEnumerable<UIElement> GetChildren(Panel element)
        {
            foreach (UIElement child in element.Children)
            {
                yield return child;
            }
        }

        /// <summary>
        /// Any is checked first because Enumerable.Max throws on an empty sequence of doubles.
        /// </summary>
        internal static double MaxOrDefault<TSource>(IEnumerable<TSource> source, Func<TSource, double> selector, double defaultValue)
        {
            if (source.Any())
            {
                return source.Max(selector);
            }
            return defaultValue;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                var width = child.DesiredSize.Width;
                var height = child.DesiredSize.Height;

                if (Rotate)
                {
                    // Example: a final height of 100 and a child 40 wide put the child's top edge
                    // at 50 + 20 = 70.
                    child.Arrange(new Rect(0, finalSize.Height / 2 + width / 2, width, height));
                }
                else
                {
                    child.Arrange(new Rect(0, 0, width, height));
                }
            }

            return finalSize;
        }
    }
}
