using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using RALRALIO.Utils.Updater;
using RALRALIO.Utils.UpdateUtils;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class InstallerTests
    {
        const string source = "RALRALIO Updater Service";

        /// <summary>
        /// As an installer host runs an installer: the Before event, the step itself, the After event.
        /// </summary>
        static void Run(Installer installer, bool install)
        {
            var state = new Hashtable();
            Raise(installer, install ? "OnBeforeInstall" : "OnBeforeUninstall", state);
            if (install)
                installer.Install(state);
            else
                installer.Uninstall(state);
            Raise(installer, install ? "OnAfterInstall" : "OnAfterUninstall", state);
        }

        static void Raise(Installer installer, string name, IDictionary state)
        {
            try
            {
                typeof(Installer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { state });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void UpdateUtilsInstallerCreatesAndRemovesItsEventSource()
        {
            Run(new UpdateUtilsInstaller(), true);
            Assert.True(EventLog.SourceExists(source));
            Run(new UpdateUtilsInstaller(), false);
            Assert.False(EventLog.SourceExists(source));
        }

        [Fact]
        public void ServiceInstallerPreparesTheFolderAndUninstallRemovesUpdates()
        {
            if (Directory.Exists(UpdateDownloader.UpdatesFolder))
                Directory.Delete(UpdateDownloader.UpdatesFolder, true);
            // No Windows service manager here: starting the service throws, and installutil rolls back.
            Assert.ThrowsAny<Exception>(() => Run(new UpdaterServiceInstaller(), true));
            Assert.True(Directory.Exists(UpdateDownloader.UpdatesFolder));
            Assert.True(EventLog.SourceExists(source));

            UpdateDownloader.SetRunningVersion(new Version("1.2.3.4"));
            Run(new UpdaterServiceInstaller(), false);
            Assert.False(Directory.Exists(UpdateDownloader.UpdatesFolder));
            Assert.False(File.Exists(UpdateDownloader.VersionFile));
            Assert.False(EventLog.SourceExists(source));
        }
    }
}
