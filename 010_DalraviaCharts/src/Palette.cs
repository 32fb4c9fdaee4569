using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace Dalravia.Charts
{
    /// <summary>
    /// Styles taken in turn by the parts of a chart: part i takes style i (modulo the count).
    /// </summary>
    public interface IPalette : IList<Style>, INotifyCollectionChanged
    {
    }

    public class Palette : ObservableCollection<Style>, IPalette
    {
    }
}
