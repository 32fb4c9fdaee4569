using System;

namespace Dalravia.Charts
{
    /// <summary>
    /// A point with a third value Z. Two of them are equal when X, Y and Z are.
    /// </summary>
    public class DataPoint3D<TX, TY, TZ> : DataPoint<TX, TY>, IDataPoint3D
        where TX : IComparable
        where TY : IComparable
        where TZ : IComparable
    {
        public DataPoint3D(TX x, TY y, TZ z)
            : base(x, y)
        {
            Z = z;
        }

        public TZ Z { get; set; }

        IComparable IDataPoint3D.Z
        {
            get { return Z; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as IDataPoint3D;
            return other != null && Equals(((IDataPoint)this).X, other.X) && Equals(((IDataPoint)this).Y, other.Y) && Equals(Z, other.Z);
        }

        public override int GetHashCode()
        {
            int hash = X == null ? 0 : X.GetHashCode();
            hash = hash * 31 + (Y == null ? 0 : Y.GetHashCode());
            return hash * 31 + (Z == null ? 0 : Z.GetHashCode());
        }
    }
}
