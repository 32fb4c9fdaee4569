/*
 * Evaluates a binding once for a given source: it copies the path and converter settings into a
 * OneTime binding on a private dependency property, reads that property and then clears the
 * binding.
 */
using System.Windows;
using System.Windows.Data;

namespace Dalravia.Charts.Util
{
    /// <summary>
    /// Reads the value a binding (path, converter) gives for one source object.
    /// </summary>
    internal class BindingEvaluator : DependencyObject
    {
        private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(object), typeof(BindingEvaluator), new PropertyMetadata(null));

        public object Evaluate(Binding binding, object source)
        {
            var oneTime = new Binding
            {
                Path = binding.Path,
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                ConverterCulture = binding.ConverterCulture,
                Source = source,
                Mode = BindingMode.OneTime
            };
            // Setting the binding makes WPF resolve the path and run the converter at once, so
            // GetValue already returns the result.
            BindingOperations.SetBinding(this, ValueProperty, oneTime);
            object value = GetValue(ValueProperty);
            BindingOperations.ClearBinding(this, ValueProperty);
            return value;
        }
    }
}
