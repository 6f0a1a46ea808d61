namespace vApp2
{
    partial class ProjectInstaller
    {
        private System.ComponentModel.IContainer components = null;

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
            this.vApp2ServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.vApp2ServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // vApp2ServiceProcessInstaller
            // 
            this.vApp2ServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.vApp2ServiceProcessInstaller.Password = null;
            this.vApp2ServiceProcessInstaller.Username = null;
            // 
            // vApp2ServiceInstaller
            // 
            this.vApp2ServiceInstaller.Description = "Example_Company vApp2 Service";
            this.vApp2ServiceInstaller.DisplayName = "vApp2Service";
            this.vApp2ServiceInstaller.ServiceName = "vApp2Service";
            this.vApp2ServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.vApp2ServiceProcessInstaller,
            this.vApp2ServiceInstaller});
        }

        private System.ServiceProcess.ServiceInstaller vApp2ServiceInstaller;
        private System.ServiceProcess.ServiceProcessInstaller vApp2ServiceProcessInstaller;
    }
}
