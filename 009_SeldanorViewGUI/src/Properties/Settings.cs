using System.Configuration;

namespace Seldanor.View.GUI.Properties
{
    /// <summary>
    /// The user's settings of the program, kept by the .NET settings provider between runs.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>Uses the test address of the web service and marks the window title.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TestMode
        {
            get => (bool)this[nameof(TestMode)];
            set => this[nameof(TestMode)] = value;
        }

        /// <summary>Hides what only the X2 instruments use (the spreadsheet templates).</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisableX2
        {
            get => (bool)this[nameof(DisableX2)];
            set => this[nameof(DisableX2)] = value;
        }

        /// <summary>Where the spreadsheet templates are found (a web address).</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UrlExcelTemplates
        {
            get => (string)this[nameof(UrlExcelTemplates)];
            set => this[nameof(UrlExcelTemplates)] = value;
        }

        /// <summary>The spreadsheet export format chosen last (an ExcelExportFormat value).</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ExportFormat
        {
            get => (int)this[nameof(ExportFormat)];
            set => this[nameof(ExportFormat)] = value;
        }

        /// <summary>The columns of the custom export format, keys separated by ';'.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ColumnsToExport
        {
            get => (string)this[nameof(ColumnsToExport)];
            set => this[nameof(ColumnsToExport)] = value;
        }

        /// <summary>The units of the custom export format (a UnitsExcelExport value).</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int UnitsExcelExport
        {
            get => (int)this[nameof(UnitsExcelExport)];
            set => this[nameof(UnitsExcelExport)] = value;
        }

        /// <summary>Beeps when a measurement arrives.</summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool BeepOnMeasurement
        {
            get => (bool)this[nameof(BeepOnMeasurement)];
            set => this[nameof(BeepOnMeasurement)] = value;
        }
    }
}
