using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Series that take part in selection and highlighting; SelectedItem and SelectedItems describe
    /// the same selection and are expected to stay consistent, with SelectionChanged raised
    /// whenever either changes.
    /// </summary>
    public interface ISelectableChartSeries
    {
        /// <summary>
        /// Whether the series is selected
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Whether the series is highlighted
        /// </summary>
        bool IsHighlighted { get; set; }

        /// <summary>
        /// Gets or sets whether the series can be highlighted
        /// </summary>
        /// <remarks>
        /// By convention, the trackball will respect the highlight settings
        /// on the series and will not cause the Highlighted visual state
        /// to be used either. 
        /// </remarks>
        bool HighlightingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the selection mode to use with this series
        /// </summary>
        SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// Gets or sets the selected item
        /// </summary>
        /// <remarks>
        /// By convention, this still returns an object even if 
        /// SelectionChanged allows it to be null. It will be null if
        /// the selection was cleared (on a single select series).
        /// This behaviour was deemed to be the most intuitive.
        /// </remarks>
        object SelectedItem { get; set; }

        /// <summary>
        /// Gets or sets the selected items
        /// </summary>
        ObservableCollection<object> SelectedItems { get; }

        /// <summary>
        /// Raised when the selection changes
        /// </summary>
        event SelectionChangedEventHandler SelectionChanged;
    }
}
