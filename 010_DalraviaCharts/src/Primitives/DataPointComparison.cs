using System;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Orders of data points: by X then Y (lines, columns) or by Y then X (bars). Null values come
    /// first.
    /// </summary>
    public static class DataPointComparison
    {
        public static Comparison<IDataPoint> CompareByXThenY()
        {
            return (a, b) =>
            {
                int result = CompareValues(a.X, b.X);
                return result != 0 ? result : CompareValues(a.Y, b.Y);
            };
        }

        public static Comparison<IDataPoint> CompareByYThenX()
        {
            return (a, b) =>
            {
                int result = CompareValues(a.Y, b.Y);
                return result != 0 ? result : CompareValues(a.X, b.X);
            };
        }

        private static int CompareValues(IComparable left, IComparable right)
        {
            if (left == null)
            {
                return right == null ? 0 : -1;
            }
            if (right == null)
            {
                return 1;
            }
            return left.CompareTo(right);
        }
    }
}
