using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ELRALIN.Core.Component
{
    /// <summary>
    /// Lets InstallUtil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        /// <summary>
        /// The constructor of the service installer.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
            
            //Lastly, attach an event handler.
            AfterInstall += ServiceInstaller_AfterInstall;
        }

        /// <summary>
        /// This method starts the service after the install.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // The name must match Scheduler.ServiceName ("Scheduler") or starting fails because no
            // such service is found.
            using (var sc = new ServiceController(this.serviceInstaller.ServiceName))
            {
                sc.Start();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With Username and Password null, the install asks for the account to run the service
        /// under.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new ServiceProcessInstaller();
            this.serviceInstaller = new ServiceInstaller();

            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;

            this.serviceInstaller.Description = "ELRALIN Core Component to communicate with AO";
            this.serviceInstaller.DisplayName = "ELRALIN Core Component";
            this.serviceInstaller.ServiceName = "Scheduler";
            this.serviceInstaller.StartType = ServiceStartMode.Automatic;

            this.Installers.AddRange(new Installer[] {
                                                         this.serviceProcessInstaller,
                                                         this.serviceInstaller});
        }
    }
}
