/*
 * Exposes a WPF FrameworkElement through a read-only Element property.
 */
using System.Windows;

namespace Dalravia.Charts.Primitives
{
    public interface IRenderElementOwner
    {
        FrameworkElement Element { get; }
    }
}
