/*
 * Runs an updater as a Windows service and installs it. Main hands one UpdaterService to the
 * service control manager, and the service's constructor publishes RemoteUpdater through .NET
 * Remoting under RemoteUpdater.SERVERNAME. The installer registers the service under LocalSystem
 * with automatic start, then creates the log and updates folder and starts the service. Uninstall
 * removes the updates folder, version file and log if present, then lets the base installer remove
 * the service.
 */
using RALRALIO.Utils.UpdateUtils;

namespace RALRALIO.Utils.Updater
{
    using System;
    using System.Collections;
    using System.ServiceProcess;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.IO;
    using System.Runtime.Remoting;



    internal static class Program
    {
        private static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new UpdaterService() };
            ServiceBase.Run(ServicesToRun);
        }
    }

    [RunInstaller(true)]
    public class UpdaterServiceInstaller : Installer
    {
        private IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller serviceInstaller;

        public UpdaterServiceInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            UpdateLogger.CreateLog();
            Directory.CreateDirectory(RALRALIO.Utils.UpdateUtils.UpdateDownloader.UpdatesFolder);
            UpdateLogger.Log("about to instantiate service " + serviceInstaller.ServiceName, EventLogEntryType.Information);
            // The name comes from InitializeComponent and matches UpdaterService.ServiceName, so
            // the controller addresses the service just registered by base.Install.
            ServiceController controller = new ServiceController(serviceInstaller.ServiceName);
            try
            {
                UpdateLogger.Log("about to start service", EventLogEntryType.Information);
                controller.Start();
                UpdateLogger.Log("started service", EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                UpdateLogger.Log("RemoteUpdater trying to start after installation, got: " +
                    e.ToString(), EventLogEntryType.Error);
                // Rethrowing makes the installer see a failed start instead of a silent success.
                throw;
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            // Runs before base.Uninstall; the recursive delete also removes any downloaded
            // contents of the folder.
            if (Directory.Exists(RALRALIO.Utils.UpdateUtils.UpdateDownloader.UpdatesFolder))
                Directory.Delete(RALRALIO.Utils.UpdateUtils.UpdateDownloader.UpdatesFolder, true);
            if (File.Exists(RALRALIO.Utils.UpdateUtils.UpdateDownloader.VersionFile))
                File.Delete(RALRALIO.Utils.UpdateUtils.UpdateDownloader.VersionFile);
            UpdateLogger.RemoveLog();
            base.Uninstall(savedState);
        }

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
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // serviceInstaller
            // 
            this.serviceInstaller.ServiceName = "RALRALIO Updater Service";
            this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // UpdaterServiceInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});

        }
    }

    public class UpdaterService : ServiceBase
    {
        private IContainer components = null;

        public UpdaterService()
        {
            InitializeComponent();
            // Remoting is set up in the constructor, so a failure here stops the service object
            // from being created at all.
            InitRemoting();
        }

        private void InitRemoting()
        {
            // The channel is registered before the type so the published object has a channel to
            // be reached on.
            RemoteUpdater.RegisterChannelToUpdateService();

            // Use the RemotingConfiguration class to register a 
            // well-known service type.
            try
            {
                // SingleCall makes each remote call run on a new RemoteUpdater instance, so no
                // instance state carries over between calls.
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(RemoteUpdater),
                    RemoteUpdater.SERVERNAME,
                    WellKnownObjectMode.SingleCall);
            }
            catch (Exception e)
            {
                UpdateLogger.Log(e.ToString(), EventLogEntryType.Error);
                throw;
            }
        }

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
            // 
            // UpdaterService
            // 
            this.ServiceName = "RALRALIO Updater Service";
        }
    }
}
