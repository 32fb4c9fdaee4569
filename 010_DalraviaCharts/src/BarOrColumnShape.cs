using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;
using System.Windows.Shapes;

namespace Dalravia.Charts
{
    /// <summary>
    /// Class used to wrap up the shape to be used as a Bar or Column in the chart
    /// </summary>
    class BarOrColumnShape : FrameworkElement
    {
        #region Public Properties

        /// <summary>
        /// One path for the whole shape and one per side; each stays null until it is assigned.
        /// </summary>
        public Path NormalPath { get; set; }
        public Path TopPath { get; set; }
        public Path RightPath { get; set; }
        public Path BottomPath { get; set; }
        public Path LeftPath { get; set; }

        #endregion
    }
}
