using System.ServiceProcess;
using System;
using System.Configuration.Install;
using System.ComponentModel;
using ReputationLib;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Configuration;

namespace ReputationScraper
{
    static class Program
    {
        static int Main(string[] args)
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new RepScraperService() };
            ServiceBase.Run(ServicesToRun);

            return 0;
        }
    }

    [RunInstaller(true)]
    public class RepSvcInstaller : Installer
    {
        ServiceInstallerBase m_serviceInstaller;
        RepSvcProcessInstaller m_processInstaller;
        private System.ComponentModel.IContainer components;

        public RepSvcInstaller()	// Constructor
        {
            InitializeComponent();
            try
            {
#pragma warning disable 1030
                m_serviceInstaller = new ServiceInstallerBase();
                m_serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
                m_serviceInstaller.DisplayName = "Reputationator_Service";
                m_serviceInstaller.ServiceName = "Reputationator_Service";
                m_serviceInstaller.Description = "Scrapes reputation scores from CodeProject website once per day at the specified time";

                m_processInstaller = new RepSvcProcessInstaller();
                m_processInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;

                Installers.Add(m_serviceInstaller);
                Installers.Add(m_processInstaller);
#pragma warning restore 1030
            }
            catch (IndexOutOfRangeException ex)
            {
                Console.WriteLine(ex.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        void ThrowInstallerException(string key)
        {
            throw new System.IndexOutOfRangeException("Settings collection does not contain the requested key: " + key);
        }

#pragma warning disable 1591

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
#pragma warning restore 1591
    }
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class RepSettings : System.Configuration.ApplicationSettingsBase
    {
        private static RepSettings defaultInstance = ((RepSettings)(System.Configuration.ApplicationSettingsBase.Synchronized(new RepSettings())));

        public static RepSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("15:30:00")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.TimeSpan ScrapeTime
        {
            get
            {
                return ((global::System.TimeSpan)(this["ScrapeTime"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Server=.\\SQLEXPRESS;Database=Reputationator;Trusted_Connection=True;")]
        public string ConnectionString
        {
            get
            {
                return ((string)(this["ConnectionString"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("System.Data.SqlClient")]
        public string ProviderName
        {
            get
            {
                return ((string)(this["ProviderName"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.codeproject.com/")]
        public string SiteUrl
        {
            get
            {
                return ((string)(this["SiteUrl"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7741")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public int UserID
        {
            get
            {
                return ((int)(this["UserID"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int Interval
        {
            get
            {
                return ((int)(this["Interval"]));
            }
        }
        public RepSettings()
        {
        }
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
