/*
 * Entry point of the desktop scheduler: it runs only as the sole instance in the current user
 * session, then either installs a pending update or checks the license before running the GUI.
 * RunProgram loads the saved schedule and builds a reactive pipeline in which each new distinct
 * schedule from the GUI is redrawn and saved. The latest schedule is combined with periodic ticks
 * to set wake times and check sleep state while the session is active. Timers also download
 * updates every half hour and, every five minutes, restart into an update once one is ready.
 * Update errors are announced only after failures persist more than 3.5 days, tracked by a flag
 * file's write time.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

using System.Reactive;
using System.Reactive.Subjects;

using System.Reactive.Concurrency;
using System.Reactive.Linq;


using RALRALIO.Utils.PowerScheme;
using RALRALIO.Controllers.PowerScheme.Controllers;
using RALRALIO.Controllers.PowerScheme.Worktime;

using RALRALIO.Apps.Sandman.Client.GUI;

using RALRALIO.Utils.UpdateUtils;
using RALRALIO.Utils.Licensing;
using System.IO;
using RALRALIO.Utils.ErrorReporting;

namespace RALRALIO.Apps.Sandman.Client.LocalSandman
{
    static class Program
    {
        // The update site's account is a setting of this program's .config file.
        private static KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(Program).Assembly.Location).AppSettings.Settings;
        /// <summary>
        /// A missing key makes the indexer return null, which ?. turns into a null value rather
        /// than an exception.
        /// </summary>
        public static string updateUser = settings["updateUser"]?.Value;
        public static string updatePassword = settings["updatePassword"]?.Value;

        /// <summary>
        /// Flag file whose presence and last-write time drive ShouldShowUpdateError; it sits in the
        /// same folder as the schedule file.
        /// </summary>
        private static string showUpdateErrorFile = Path.Combine(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RALRALIO"),
            "show_update_error.txt");

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Counts processes with this executable's name in the current session; only when this
            // is the single one does anything run, so a second launch in the same session exits
            // silently while another session can still run its own copy.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Where(
                p => p.SessionId == Process.GetCurrentProcess().SessionId).Count() == 1){
                try
                {
                    // A pending update takes priority: the program updates and restarts instead of
                    // opening the GUI.
                    if (UpdateeUtils.ShouldUpdate())
                    {
                        UpdateeUtils.UpdateAndRestart();
                    }
                    else
                    {
                        bool usesLicense = LicenseChecker.UsesLicense();
                        // Accept and AcceptWithWarning both run licensed; any other result shows
                        // the server message and returns without starting.
                        if (usesLicense)
                        {
                            LicenseCheckResult licenseResult = LicenseChecker.LicenseChecksOut();
                            if (licenseResult.Accept == LicenseAccept.Accept)
                            {
                                RunProgram(true);
                            }
                            else if (licenseResult.Accept == LicenseAccept.AcceptWithWarning)
                            {
                                MessageBox.Show("The RALRALIO PC scheduler tried to reach the license server, but got the following error: \n\n" + licenseResult.Message + "\n\nThe RALRALIO PC Scheduler will start, but if this problem continues, please contact us at support@pcscheduler.example.", "License warning");
                                RunProgram(true);
                            }
                            else
                            {
                                MessageBox.Show("The RALRALIO PC Scheduler tried to start, but the license server returned the following message: \n\n" + licenseResult.Message + "\n\nThe RALRALIO PC Scheduler will not start. Please contact us at support@pcscheduler.example", "License Check failed");
                            }
                        }
                        else
                        {
                            RunProgram(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception escaping startup or the GUI loop lands here; the dialog text
                    // adds the logger and saver parts only when those steps succeeded.
                    string error = "The application suffered an error, and will shut down.\n\n";
                    string contact = "If the error persists, we will be happy to hear from you at support@pcscheduler.example.";
                    string logger = "";
                    string saver = "";
                    string msg = ErrorReporter.ErrorMessage(e, UpdateDownloader.RunningVersion().ToString(), true);
                    // The logger reports whether delivery worked; only then does the message say
                    // the developers were notified.
                    if (ErrorReporter.ErrorLogger()(msg))
                    {
                        logger = "The RALRALIO developers have been notified of this error, but may take some time to react.\n\n";
                    }
                    try
                    {
                        // Writes the full error text to a folder under the parent of the Personal
                        // folder; any failure here is swallowed so the dialog still appears.
                        string docDir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName;
                        string ralralioDir = Path.Combine(docDir, "RALRALIO");
                        string errFile = Path.Combine(ralralioDir, "SchedulerErrorDetails.txt");
                        if (!Directory.Exists(ralralioDir))
                        {
                            Directory.CreateDirectory(ralralioDir);
                        }
                        File.WriteAllText(errFile, msg);
                        saver = "Details of the error have been saved at " + errFile + ".\n\n";
                    }
                    catch { }
                    MessageBox.Show(error + logger + saver +  contact,
                        "RALRALIO PC Scheduler shutdown", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    
                }
            }
        }

        /// <summary>
        /// Builds the GUI and the reactive wiring around it, then blocks in the message loop until
        /// the form closes; licensed is only passed on to the GUI.
        /// </summary>
        private static void RunProgram(bool licensed)
        {
            // boilerplate
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            // Makes sure the schedule folder and file exist before the first load; it changes
            // nothing when they already exist.
            LocalPersistence.InitLocal();

            // Starts true so the timed work runs until the first session switch; afterwards it
            // holds whether that switch was a console connect or unlock, so any other reason, such
            // as a lock, pauses the checks.
            BehaviorSubject<bool> sessionActive = new BehaviorSubject<bool>(true);
            Observable.FromEventPattern<SessionSwitchEventArgs>(typeof(Microsoft.Win32.SystemEvents), "SessionSwitch").
                Select(e => (e.EventArgs.Reason == SessionSwitchReason.ConsoleConnect || e.EventArgs.Reason == SessionSwitchReason.SessionUnlock)).Subscribe(sessionActive);
       
            // The saved schedule, or the default if the file is missing or unreadable, seeds both
            // the GUI and the schedule stream.
            Schedule initial = LocalPersistence.LoadScheduleOrDefault();
                        
            GUI.GUI gui = new GUI.GUI(initial, "RALRALIO PC Scheduler", licensed);

            // DistinctUntilChanged drops a schedule equal to the previous one, so an identical
            // resubmission is neither redrawn nor rewritten; equality is whatever Schedule's
            // Equals defines.
            IObservable<Schedule> updates = Observable.FromEvent<GUI.GUI.NewScheduleReadyHandler, Schedule>(h => gui.NewScheduleReady += h, h => gui.NewScheduleReady -= h).
                DistinctUntilChanged();


            // Observable<T> that yields the original schedule, and then sequentially the items of updates, and never
            // completes. Represents a sequence of schedule states
            IObservable<Schedule> scheduleArrangement = Observable.Return<Schedule>(initial).Concat(updates);

            // ObserveOn(gui) moves the redraw onto the form's thread, while the save runs on
            // whichever thread raised the event.
            updates.ObserveOn(gui).Subscribe(gui.ShowNewSchedule);
            updates.Subscribe(LocalPersistence.SaveSchedule);

            // The leading 0 makes the first check run at once instead of after one CheckInterval;
            // CombineLatest then re-emits the latest schedule on every tick and whenever a new
            // schedule arrives.
            IObservable<Int64> intervalChecksPowerScheme = Observable.Return<Int64>(0).Concat(Observable.Interval(WakeController.CheckInterval));
            // First() reads the subject's current value synchronously, since a BehaviorSubject
            // replays its latest value to each new subscriber.
            scheduleArrangement.CombineLatest(intervalChecksPowerScheme, (s, _) => s).Where(_ => sessionActive.First()).Subscribe((Schedule s) =>
                {
                    WakeController.SetWakeTime(new VariableWeeklyWorktimeSuggester(s));
                });


            // Same pattern as the wake check on its own interval, so sleep state is rechecked both
            // periodically and on every schedule change.
            IObservable<Int64> intervalChecksCrispSleep = Observable.Return<Int64>(0).Concat(Observable.Interval(CrispSleepController.checkInterval));
            scheduleArrangement.CombineLatest(intervalChecksCrispSleep, (s, _) => s).Where(_ => sessionActive.First()).Subscribe((Schedule s) =>
                {
                    CrispSleepController.CheckState("RALRALIO PC Scheduler", new VariableWeeklyWorktimeSuggester(s));
                });


            // There is no leading tick here, so the first download attempt comes half an hour
            // after start.
            Observable.Interval(TimeSpan.FromHours(0.5)).Where(_ => sessionActive.First()).Subscribe((_) => SafeDownloadUpdates(gui));

            gui.TestStartPressed += () =>
                {
                    WakeController.StartTest();
                };


            // Take(1) stops polling after the first tick that finds an update while active; the
            // restart runs on the GUI thread so Application.Exit can end the message loop.
            Observable.Interval(TimeSpan.FromMinutes(5)).Where(_ => sessionActive.First()).
                Where(_ => UpdateeUtils.ShouldUpdate()).Take(1).ObserveOn(gui).Subscribe(_ =>
            {
                UpdateeUtils.UpdateAndRestart();
                Application.Exit();
            });
            Application.Run(gui);

            // Runs only once Application.Run returns normally; if the loop throws, the exception
            // goes to Main's catch and this is skipped.
            WakeController.DisableWake();
            }

        

        public static void SafeDownloadUpdates(GUI.GUI alerter)
        {
            // This license description is attached to every error report that errToStr builds.
            string licenseInfo = LicenseChecker.UsesLicense() ? "Licensed Scheduler : " + LicenseChecker.ReadLicense().ToJSON() + "\n" : "Unlicensed Scheduler\n";
            Func<Exception, String> errToStr = e => ErrorReporter.ErrorMessage(e, UpdateDownloader.RunningVersion().ToString(), false, licenseInfo);
            bool updatesAvailable = false;
            bool errorsEncountered = false;
            try
            {
                updatesAvailable = UpdateDownloader.RemoteUpdateAvailable(s => ErrorReporter.ErrorLogger()(s), updateUser, updatePassword);
            }
            catch (Exception e)
            {
                ErrorReporter.ErrorLogger()(errToStr(e));
                if (ShouldShowUpdateError())
                {
                    alerter.AnnounceUpdatingError(e.GetType().ToString());
                }
                errorsEncountered = true;
            }
            // Downloads are attempted only after a check that succeeded and found an update.
            if (updatesAvailable && !errorsEncountered)
            {
                // The first argument always answers true; the error callback logs, may announce
                // the error and marks the round as failed.
                UpdateeUtils.TryDownloadUpdates(_ => true, e =>
                    {
                        ErrorReporter.ErrorLogger()(errToStr(e));
                        if (ShouldShowUpdateError())
                        {
                            alerter.AnnounceUpdatingError(e.GetType().ToString());
                        }
                        errorsEncountered = true;
                        return "";
                    }, updateUser, updatePassword);
            }
            // A failed round creates the flag only if it is missing, so its write time marks the
            // start of the current run of failures; a clean round deletes it and restarts the
            // count.
            if (errorsEncountered)
            {
                SetShowUpdateError();
            }
            else
            {
                ResetShowUpdateError();
            }
        }

        


        private static void SetShowUpdateError()
        {
            try
            {
                if (!File.Exists(showUpdateErrorFile))
                {
                    // The using block closes the handle File.Create returns so the empty file is
                    // not left open before its access list is changed.
                    using (File.Create(showUpdateErrorFile))
                    {
                    }   
                    LocalPersistence.GrantFileWriteAccess(showUpdateErrorFile);
                }
            }
            catch { }
        }

        /// <summary>
        /// Example: the flag is written at hour 0 by a failed round; a failure at hour 85 sees more
        /// than 84 hours (3.5 days), returns true and deletes the flag, and the end of that round
        /// writes it again, so the next announcement waits another 3.5 days. With no flag it
        /// returns false, so the first failure of a run is never announced.
        /// </summary>
        public static bool ShouldShowUpdateError()
        {
            try
            {
                if (!File.Exists(showUpdateErrorFile))
                {
                    return false;
                }
                DateTime lastShowError = File.GetLastWriteTime(showUpdateErrorFile);
                DateTime now = DateTime.Now;
                TimeSpan elapsed = now - lastShowError;
                bool shouldShowUpdateError = elapsed > TimeSpan.FromDays(3.5);
                if (shouldShowUpdateError)
                {
                    ResetShowUpdateError();
                }
                return shouldShowUpdateError;
            }
            catch
            {
                // If the flag's timestamp cannot be read, the error is announced rather than
                // hidden.
                return true;
            }
        }

        public static void ResetShowUpdateError()
        {
            try
            {
                if (File.Exists(showUpdateErrorFile))
                {
                    File.Delete(showUpdateErrorFile);
                }
            }
            catch { }
        }
    }
}
