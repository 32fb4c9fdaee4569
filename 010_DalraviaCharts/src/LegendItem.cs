using System.Windows;
using System.Windows.Controls;

namespace Dalravia.Charts
{
    /// <summary>
    /// Dalravia.Charts.LegendItem allows customisation of legend items
    /// </summary>
    public class LegendItem : Control
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LegendItem()
        {
            // Points WPF at the default style keyed to this type, so the theme template applies
            // unless overridden.
            DefaultStyleKey = typeof(LegendItem);
        }
    }
}
