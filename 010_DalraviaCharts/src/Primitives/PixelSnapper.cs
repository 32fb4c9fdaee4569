using System;
using System.Windows.Shapes;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Puts coordinates on the middle of a device pixel, so that one-pixel lines are drawn sharp
    /// rather than blurred over two pixels.
    /// </summary>
    internal static class PixelSnapper
    {
        internal static double SnapValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            return Math.Floor(value) + 0.5;
        }

        internal static Line SnapLine(Line line)
        {
            line.X1 = SnapValue(line.X1);
            line.Y1 = SnapValue(line.Y1);
            line.X2 = SnapValue(line.X2);
            line.Y2 = SnapValue(line.Y2);
            return line;
        }
    }
}
