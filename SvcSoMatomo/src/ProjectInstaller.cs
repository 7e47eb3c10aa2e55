/*
 * Installer found by InstallUtil through the RunInstaller attribute; it registers the service as
 * SvcSoMatomo, displayed as SoMatomo, running under LocalSystem and starting automatically.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace SvcSoMatomo
{
    // Run installation utility
    // InstallUtil.exe c:\data\applications\SoMatomo\SvcSoMatomo.exe
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// The process installer sets the account and the service installer sets the names and
        /// start mode; InitializeComponent adds both to Installers.
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ComponentModel.IContainer components = null;

        public ProjectInstaller()
        {
            // Must run in the constructor so both child installers are in Installers before
            // InstallUtil reads them.
            InitializeComponent();
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        // Required method for Designer support - do not modify the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // serviceProcessInstaller1
            //
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // serviceInstaller1
            //
            this.serviceInstaller1.DisplayName = "SoMatomo";
            this.serviceInstaller1.ServiceName = "SvcSoMatomo";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            //
            // ProjectInstaller
            //
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }

        #endregion Component Designer generated code
    }
}
