/*
 * Registers the assembly's Windows service with the installer tooling, so that it runs under the
 * LocalSystem account, starts automatically with a delay, and has its description passed through
 * resource-string replacement.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DTSDownloadSRV
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so it overwrites the literal description that
            // the designer code set.
            serviceInstaller1.Description = lorrevia.com.Bridge.Common.INIResource.ReplaceResourceString(serviceInstaller1.Description);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DelayedAutoStart = true;
            this.serviceInstaller1.Description = "App Bridge Transporter Download Service";
            this.serviceInstaller1.DisplayName = "DTS Download Service";
            this.serviceInstaller1.ServiceName = "DTS Download Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }

        #endregion
    }
}
