using System.Windows;
using System.Windows.Media.Effects;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Attached property that applies an effect to the element it is set on,
    /// or clears the element's effect when the value is null.
    /// </summary>
    public static class SafeEffect
    {
        /// <summary>
        /// Default is null, so unset elements keep their own Effect untouched.
        /// </summary>
        public static readonly DependencyProperty EffectProperty =
            DependencyProperty.RegisterAttached("Effect", typeof(EffectType), typeof(SafeEffect),
            new PropertyMetadata(null, OnEffectChanged));

        public static EffectType GetEffect(DependencyObject obj)
        {
            return (EffectType)obj.GetValue(EffectProperty);
        }

        public static void SetEffect(DependencyObject obj, EffectType value)
        {
            obj.SetValue(EffectProperty, value);
        }

        private static void OnEffectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reads the value back through GetEffect rather than from the change arguments; a null
            // result clears the element's effect.
            var effect = GetEffect(d);

            // Only UIElement carries an Effect, so other dependency objects accept the value but
            // nothing is applied.
            var uiElement = d as UIElement;
            if (uiElement != null)
            {
                if (effect != null)
                    effect.Apply(uiElement);
                else uiElement.Effect = null;
            }
        }
    }
}
