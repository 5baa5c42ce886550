/*
 * Runs the installers for the local scheduler, the update utilities and the updater service as an
 * installer host would, then checks what they leave on the machine: the licence and persistence
 * files, event sources, logged power calls, mail files and the updates folder. Run raises the
 * protected Before and After events by reflection around Install or Uninstall and passes one state
 * dictionary to all three steps. Dialogs.Answer answers the dialogs the installers open. These
 * tests share the "machine state" collection with ControllerTests, so none of them run in
 * parallel.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RALRALIO.Apps.Sandman.Client.LocalSandman;
using RALRALIO.Utils.Licensing;
using RALRALIO.Utils.Updater;
using RALRALIO.Utils.UpdateUtils;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class InstallerTests
    {
        /// <summary>
        /// Event source name used by the updater-side installers below.
        /// </summary>
        const string source = "RALRALIO Updater Service";

        /// <summary>
        /// As an installer host runs an installer: the Before event, the step itself, the After event.
        /// </summary>
        static void Run(Installer installer, bool install)
        {
            // One dictionary goes to every step, as a host passes the same saved state to Install
            // and to the events around it.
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
                // The event methods are protected, so they are looked up on the Installer base
                // type and invoked through reflection.
                typeof(Installer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { state });
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets Assert.Throws see the installer's own
                // exception type rather than TargetInvocationException.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Ends the Scheduler that the install started; false when none was seen within ten seconds.
        /// Mono names every Mono program's process mono-sgen, so it is found by its command line.
        /// </summary>
        static bool EndStartedScheduler()
        {
            for (int i = 0; i < 100; i++)
            {
                using (var pkill = Process.Start("pkill", "-f RALRALIO.Apps.Sandman.Client.LocalSandman.exe"))
                {
                    pkill.WaitForExit();
                    // pkill exits with 0 only when it matched and signalled at least one process.
                    if (pkill.ExitCode == 0)
                        return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void SchedulerInstallerAsksTheLicenceAndUninstallerTheReason()
        {
            var mail = StandIns.Folder("mail");
            foreach (var f in Directory.GetFiles(mail))
                File.Delete(f);
            // The mail folder and the licence file are cleared first, so the assertions see only
            // what this install writes.
            File.Delete(LicenseChecker.licenseFile);
            var calls = Dialogs.PowerCalls(() =>
            {
                Dialogs.Answer(() => Run(new LocalSandmanInstaller(), true), form =>
                {
                    // Choosing radioButton2 in the licence dialog must lead to UseLicense false in
                    // the licence file.
                    Dialogs.Find<RadioButton>(form, "radioButton2").Checked = true;
                    Dialogs.Click(form, "OK");
                });
                Assert.True(EndStartedScheduler());
            });
            Assert.Equal("False", (string)JObject.Parse(File.ReadAllText(LicenseChecker.licenseFile))["UseLicense"]);
            Assert.True(File.Exists(LocalPersistence.LocalPersistFile));
            Assert.True(EventLog.SourceExists("RALRALIO Restarter") && EventLog.SourceExists(source));
            Assert.Contains("CallNtPowerInformation level=10 input=1", calls);
            Assert.Contains("PowerWriteACValueIndex value=1", calls);
            Assert.Contains("PowerWriteDCValueIndex value=1", calls);
            // A mail file containing the install notice must have been written.
            Assert.NotNull(StandIns.FileWith(mail, "RALRALIO PC Scheduler install from"));

            // A fresh GUID makes the reason text unique, so the mail file carrying it can be
            // found.
            var comment = Guid.NewGuid().ToString();
            Dialogs.Answer(() => Run(new LocalSandmanInstaller(), false), form =>
            {
                Dialogs.Find<RadioButton>(form, "annoyButton").Checked = true;
                Dialogs.Find<TextBox>(form, "reasonBox").Text = comment;
                Dialogs.Click(form, "Submit");
            });
            // The mail must carry both the chosen radio reason and the typed comment.
            Assert.Contains("Radio reason: Annoying program", StandIns.FileWith(mail, comment));
            Assert.False(File.Exists(LocalPersistence.LocalPersistFile));
            Assert.False(File.Exists(LicenseChecker.licenseFile));
            // Uninstall must remove both event sources that the install created.
            Assert.False(EventLog.SourceExists("RALRALIO Restarter"));
            Assert.False(EventLog.SourceExists(source));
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
            // The folder is deleted first, so its presence afterwards shows that the installer
            // created it.
            if (Directory.Exists(UpdateDownloader.UpdatesFolder))
                Directory.Delete(UpdateDownloader.UpdatesFolder, true);
            // No Windows service manager here: Mono's ServiceController.Start throws, and installutil rolls back.
            Assert.Throws<NotImplementedException>(() => Run(new UpdaterServiceInstaller(), true));
            // Run does no rollback, so what the installer made before the throw is still there to
            // check.
            Assert.True(Directory.Exists(UpdateDownloader.UpdatesFolder));
            Assert.True(EventLog.SourceExists(source));

            // A version file is written first, so the uninstall can be seen to remove it.
            UpdateDownloader.SetRunningVersion(new Version("1.2.3.4"));
            Run(new UpdaterServiceInstaller(), false);
            Assert.False(Directory.Exists(UpdateDownloader.UpdatesFolder));
            Assert.False(File.Exists(UpdateDownloader.VersionFile));
            Assert.False(EventLog.SourceExists(source));
        }
    }
}
