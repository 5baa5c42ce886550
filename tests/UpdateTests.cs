/*
 * Exercises the update path. TryDownloadUpdates copies only the highest-versioned zip from the
 * updates folder into UpdatesFolder. The Restarter waits for a process to end, has the in-process
 * service apply the update, and starts the program again. A Scheduler started elsewhere also
 * restarts itself with its arguments after an update. Each zip holds only which-version.txt, so
 * the applied version is read from AppFolder. Clean empties the folders before and after, and
 * /proc is scanned to find the relaunched process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using RALRALIO.Apps.Sandman.Client.Restarter;
using RALRALIO.Utils.Updater;
using RALRALIO.Utils.UpdateUtils;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class UpdateTests
    {
        // The updater service, in this process: it registers RemoteUpdater on tcp://localhost:8085.
        static readonly UpdaterService service = new UpdaterService();

        /// <summary>
        /// Clean empties the remote update folder and recreates an empty UpdatesFolder. It also
        /// removes the version file and the marker copied into AppFolder, so no earlier update
        /// remains.
        /// </summary>
        static void Clean()
        {
            var site = StandIns.Folder("ftp", "updates");
            foreach (var f in Directory.GetFiles(site))
                File.Delete(f);
            if (Directory.Exists(UpdateDownloader.UpdatesFolder))
                Directory.Delete(UpdateDownloader.UpdatesFolder, true);
            Directory.CreateDirectory(UpdateDownloader.UpdatesFolder);
            File.Delete(UpdateDownloader.VersionFile);
            File.Delete(Path.Combine(UpdateDownloader.AppFolder, "which-version.txt"));
        }

        /// <summary>
        /// /proc/&lt;pid&gt;/cmdline lists the arguments separated by NUL characters, ending in a
        /// NUL. A process that has ended gives an IOException, so this returns empty and the search
        /// goes on.
        /// </summary>
        static string CommandLine(string proc)
        {
            try
            {
                return File.ReadAllText(Path.Combine(proc, "cmdline"));
            }
            catch (IOException)
            {
                return "";
            }
        }

        /// <summary>
        /// The zip is named version.zip and holds only which-version.txt, whose text is that
        /// version.
        /// </summary>
        static void PutUpdate(string folder, string version)
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry("which-version.txt", version);
                zip.Save(Path.Combine(folder, version + ".zip"));
            }
        }

        [Fact]
        public void ServiceDownloadsANewerUpdateAndTheRestarterAppliesIt()
        {
            string again = null;
            Clean();
            try
            {
                PutUpdate(StandIns.Folder("ftp", "updates"), "1.0.0.7");
                PutUpdate(StandIns.Folder("ftp", "updates"), "3.0.0.1");
                // A file that is not a zip must be skipped by the download.
                File.WriteAllText(Path.Combine(StandIns.Folder("ftp", "updates"), "notes.txt"), "not an update");
                string error = null;
                UpdateeUtils.TryDownloadUpdates(s => true, e => error = e.ToString(), "localupdateuser", "localupdateuserpassword");
                Assert.Null(error);
                Assert.Equal(new[] { Path.Combine(UpdateDownloader.UpdatesFolder, "3.0.0.1.zip") }, Directory.GetFiles(UpdateDownloader.UpdatesFolder));
                Assert.True(UpdateeUtils.ShouldUpdate());

                // The restarter waits for the program to end, has the service apply the update and starts the program again.
                var program = Process.Start("sleep", "1");
                var restarted = Path.GetTempFileName();
                // GetTempFileName creates the file, so it is deleted here so that its reappearance
                // proves touch ran.
                File.Delete(restarted);
                // The arguments are the pid to wait for, the program to start again, and that
                // program's argument.
                Assert.Equal(0, Restarter.Main(new[] { program.Id.ToString(), "/bin/touch", restarted }));
                Assert.True(program.HasExited);
                Assert.Equal("3.0.0.1", File.ReadAllText(Path.Combine(UpdateDownloader.AppFolder, "which-version.txt")));
                Assert.Equal(new Version("3.0.0.1"), UpdateDownloader.RunningVersion());
                // The running version now matches the only download, so there is nothing newer.
                Assert.False(UpdateeUtils.ShouldUpdate());
                // The restart is not awaited, so the loop polls for up to five seconds.
                for (int i = 0; i < 50 && !File.Exists(restarted); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(restarted));
                File.Delete(restarted);

                // The Scheduler, started from another folder with an argument, restarts through the restarter with it.
                PutUpdate(UpdateDownloader.UpdatesFolder, "3.0.0.2");
                var schedulerExe = Path.Combine(UpdateDownloader.AppFolder, "RALRALIO.Apps.Sandman.Client.LocalSandman.exe");
                // The working directory is the temp folder, so the restart must locate the
                // executable by its full path.
                var scheduler = Process.Start(new ProcessStartInfo("mono", "\"" + schedulerExe + "\" --from-elsewhere")
                    { WorkingDirectory = Path.GetTempPath(), UseShellExecute = false });
                var exited = scheduler.WaitForExit(30000);
                // The process is killed before the assert so that a hang leaves nothing running.
                if (!exited)
                    scheduler.Kill();
                Assert.True(exited);
                for (int i = 0; i < 100 && again == null; i++)
                {
                    Thread.Sleep(100);
                    // Skip(1) drops the runtime's name. The trailing empty string comes from the
                    // final NUL, and the first Scheduler's own pid is excluded.
                    again = Directory.GetDirectories("/proc").FirstOrDefault(p => p != "/proc/" + scheduler.Id &&
                        CommandLine(p).Split('\0').Skip(1).SequenceEqual(new[] { schedulerExe, "--from-elsewhere", "" }));
                }
                Assert.NotNull(again);
                Assert.Equal("3.0.0.2", File.ReadAllText(Path.Combine(UpdateDownloader.AppFolder, "which-version.txt")));
            }
            finally
            {
                if (again != null)
                    Process.GetProcessById(int.Parse(Path.GetFileName(again))).Kill();
                Clean();
            }
        }

        [Fact]
        public void FailedUpdateCheckIsReportedAndAnnounced()
        {
            // Program is reached by reflection through its name, from the assembly that holds
            // LocalPersistence.
            var program = typeof(RALRALIO.Apps.Sandman.Client.LocalSandman.LocalPersistence).Assembly
                .GetType("RALRALIO.Apps.Sandman.Client.LocalSandman.Program");
            var showUpdateError = Path.Combine(RALRALIO.Apps.Sandman.Client.LocalSandman.LocalPersistence.LocalPersistDir, "show_update_error.txt");
            var site = StandIns.Folder("ftp", "updates");
            var away = site + "-away";
            RALRALIO.Apps.Sandman.Client.LocalSandman.LocalPersistence.InitLocal();
            File.WriteAllText(showUpdateError, "");
            // Dating the file four days back lets the assertion at 671 show that the failure
            // rewrote it.
            File.SetLastWriteTime(showUpdateError, DateTime.Now.AddDays(-4));
            // Old reports are cleared so that FileWith finds only this run's report.
            foreach (var report in Directory.GetFiles(StandIns.Folder("ftp", "errors-reporter")))
                File.Delete(report);
            // Moving the update folder away makes the update check fail, and the finally block
            // moves it back.
            Directory.Move(site, away);
            try
            {
                var gui = new RALRALIO.Apps.Sandman.Client.GUI.GUI(RALRALIO.Controllers.PowerScheme.Worktime.Schedule.DefaultSchedule(), "Scheduler", false);
                string caption = null;
                Dialogs.Answer(() => program.GetMethod("SafeDownloadUpdates").Invoke(null, new object[] { gui }),
                    form => { caption = form.Text; Dialogs.Click(form, "OK"); });
                gui.Dispose();
                Assert.Equal("Updating failed", caption);
                // The report carries the NonVisible header and mentions Unlicensed Scheduler.
                Assert.Contains("NonVisible exception", StandIns.FileWith(StandIns.Folder("ftp", "errors-reporter"), "Unlicensed Scheduler"));
                Assert.True(File.GetLastWriteTime(showUpdateError) > DateTime.Now.AddMinutes(-1));
            }
            finally
            {
                Directory.Move(away, site);
                File.Delete(showUpdateError);
            }
        }

        [Fact]
        public void HighestVersionedUpdateFileIsChosen()
        {
            var highest = UpdateDownloader.HighestVersionedUpdateFile(new[] { "1.0.0.9.zip", "notes.txt", "1.0.0.10.zip", "0.9.zip" }, s => { });
            Assert.Equal("1.0.0.10.zip", highest.Name);
            Assert.Equal(new Version("0.0.0.0"), UpdateDownloader.HighestVersionedUpdateFile(new[] { "readme" }, s => { }).Version);
        }
    }
}
