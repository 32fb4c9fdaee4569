/*
 * Pairs an Excel export format with its display text for a combo box; both values are set only by
 * the public constructor.
 */
using Seldanor.View.Domain.ExcelConnection;

namespace Seldanor.View.GUI.ViewModels
{
    public class ComboBoxItemExcelExportFormat
    {

        private ComboBoxItemExcelExportFormat() { }

        public ComboBoxItemExcelExportFormat(ExcelExportFormat excelExportFormat, string text) : this()
        {
            ExcelExportFormat = excelExportFormat;
            Text = text;
        }

        public ExcelExportFormat ExcelExportFormat { get; private set; }
        public string Text { get; private set; }
    }
}
