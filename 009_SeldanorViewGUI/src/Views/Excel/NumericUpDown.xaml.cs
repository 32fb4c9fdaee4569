/*
 * Provides code-behind that only loads the up-down control's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seldanor.View.GUI.Views.Excel
{
    public partial class NumericUpDown : UserControl
    {
        public NumericUpDown()
        {
            InitializeComponent();
        }
    }
}
