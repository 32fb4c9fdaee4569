namespace Seldanor.View.Domain.ExcelConnection
{
    /// <summary>
    /// The layout of exported rows: X2 (one row per measurement, a unit column beside each value),
    /// XiView (one row per value) or Custom (the chosen columns).
    /// </summary>
    public enum ExcelExportFormat
    {
        X2,
        XiView,
        Custom
    }

    /// <summary>
    /// Where the Custom format puts the units: nowhere, in a column beside each value (the default)
    /// or in the value's header.
    /// </summary>
    public enum UnitsExcelExport
    {
        None,
        Defaults,
        InHeader
    }
}
