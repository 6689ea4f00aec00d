/*
 * Registers the StudyServer Windows service: RunInstaller marks this class for installer tools,
 * and its constructor adds a LocalSystem process installer and an automatic-start service
 * installer.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace StudyServer
{
    [RunInstaller(true)]
    public class StudyServerInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public StudyServerInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Username and Password are left null because the LocalSystem account needs no
        /// credentials.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;
            serviceInstaller.Description = "Server for PRIDELIO Study products";
            serviceInstaller.DisplayName = "PRIDELIO Study Server";
            serviceInstaller.ServiceName = "StudyServer";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[] { serviceProcessInstaller, serviceInstaller });
        }
    }
}
