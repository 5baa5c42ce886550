/*
 * Installer component run by the .NET install tooling, wiring four install events to set up and
 * tear down the scheduler's local state. Before install it creates the update and restarter logs,
 * the schedule file and a license record, and turns on hibernation and wake timers, so these exist
 * when the program is started right after install. Before uninstall it prepares a clean removal
 * keyed on the Program type; after uninstall it deletes the license, schedule, restarter log and
 * update log.
 */
using System;
using System.Configuration.Install;
using System.ComponentModel;
using RALRALIO.Utils.UpdateUtils;
using RALRALIO.Utils.InstallUtils;
using RALRALIO.Utils.Licensing;
using RALRALIO.Utils.PowerScheme;
using RALRALIO.Apps.Sandman.Client.Restarter;

namespace RALRALIO.Apps.Sandman.Client.LocalSandman
{
    /// <summary>
    /// RunInstaller(true) is what lets the install tooling find and run this class from the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
    public class LocalSandmanInstaller : Installer
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Product name passed to the install notification and to the uninstall preparation.
        /// </summary>
        private String product = "RALRALIO PC Scheduler";

        public LocalSandmanInstaller()
        {
            InitializeComponent();
            // Handlers are attached in the constructor so they are in place before the framework
            // raises any install or uninstall event.
            this.BeforeInstall += LocalSandmanInstaller_BeforeInstall;

            this.AfterInstall += LocalSandmanInstaller_AfterInstall;

            this.AfterUninstall += LocalSandmanInstaller_AfterUninstall;

            this.BeforeUninstall += LocalSandmanInstaller_BeforeUninstall;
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

        void LocalSandmanInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // Starts the program right after install, relying on BeforeInstall having created its
            // schedule file and logs.
            InstallUtils.StartInstalledProduct();
            InstallUtils.NotifyInstall(product);
        }

        void LocalSandmanInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            InstallUtils.PrepareCleanUninstall(product, typeof(Program));
            
        }

        void LocalSandmanInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
            LicenseChecker.RemovePersistence();
            // Deletes the schedule file, then the shared folder only if no other file remains in
            // it.
            LocalPersistence.RemovePersistence();
            Restarter.Restarter.RemoveLog();
            UpdateLogger.RemoveLog();
            
        }

        void LocalSandmanInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            UpdateLogger.CreateLog();
            Restarter.Restarter.CreateLog();
            // Done at install time so the shared folder and schedule file, with their write
            // grants, already exist when the program first runs.
            LocalPersistence.InitLocal();
            LicenseChecker.AddLicense(false);
            Power.EnableHibernate();
            Power.EnableWakeTimers();
        }



        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        

      
    }
}
