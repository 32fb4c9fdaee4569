/*
 * Holds a replaceable IDataPoint comparison delegate alongside a parameterless Sort method.
 */
using System;

namespace Dalravia.Charts.Primitives
{
    public interface ISortable
    {
        Comparison<IDataPoint> Comparison { get; set; }
        void Sort();
    }
}
