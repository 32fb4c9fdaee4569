using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;
using System.ComponentModel.Design.Serialization;

namespace Dalravia.Charts
{
    /// <summary>
    /// Class used to define the position and size of a Bar or Column in the chart
    /// </summary>
    class BarOrColumnBounds
    {

        #region Public Properties

        /// <summary>
        /// Public mutable fields with no checks, so any combination of values is accepted exactly
        /// as set.
        /// </summary>
        public double BasePos;
        public double TopPos;
        public double LocationPos;
        public double Width;
        public Sign Sign;

        #endregion
    }
}
