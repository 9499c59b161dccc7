using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;


namespace TSWebCamConnectionService
{
    /// <summary>
    /// What -install and -uninstall register through ManagedInstallerClass.InstallHelper: the service,
    /// run as LocalSystem and started automatically.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            processInstaller.Account = ServiceAccount.LocalSystem;
            ServiceInstaller serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = "TSWebCam Connection Service";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
