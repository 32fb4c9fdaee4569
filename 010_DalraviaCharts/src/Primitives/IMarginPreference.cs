/*
 * Exposes read-only minimum and maximum margin switches for X and Y, plus one double margin per
 * axis.
 */
namespace Dalravia.Charts.Primitives
{
    public interface IMarginPreference
    {
        bool IsXMinimumMarginEnabled { get; }
        bool IsXMaximumMarginEnabled { get; }
        bool IsYMinimumMarginEnabled { get; }
        bool IsYMaximumMarginEnabled { get; }
        double XMargin { get; }
        double YMargin { get; }
    }
}
