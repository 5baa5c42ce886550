/*
 * Drives the Scheduler program as its executable runs. RunScheduler invokes the entry point on an
 * STA thread and answers each window in turn. The tests check that a saved edit rearms the wake
 * timer, seen through the recorded power calls. They also check that a licensed copy starts only
 * when the licence server does not refuse it, that the window shows a schedule it is handed, and
 * that an unreadable schedule file falls back to the default. Tests that change the persisted
 * schedule, the licence files or the web proxy put them back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using RALRALIO.Apps.Sandman.Client.GUI;
using RALRALIO.Apps.Sandman.Client.LocalSandman;
using RALRALIO.Controllers.PowerScheme.Worktime;
using RALRALIO.Utils.Licensing;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class SchedulerTests
    {
        /// <summary>
        /// Runs the Scheduler's Main as its exe does, on an STA thread, answering its windows.
        /// </summary>
        static void RunScheduler(params Action<Form>[] steps)
        {
            // An exception on the worker thread would not reach xUnit, so it is kept here and
            // rethrown, wrapped, after Join.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Dialogs.Answer(() => typeof(GUI).Assembly.EntryPoint.Invoke(null, null), steps);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // Windows Forms needs a single-threaded apartment, and that must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception("The Scheduler failed", failure);
        }

        [Fact]
        public void SchedulerSavesAnEditAndRearmsTheWakeTimer()
        {
            // InitLocal comes first so that the schedule file exists to be saved aside.
            LocalPersistence.InitLocal();
            var saved = File.ReadAllText(LocalPersistence.LocalPersistFile);
            // Without a licence file, the window carries the non-commercial title checked below.
            File.Delete(LicenseChecker.licenseFile);
            // now is uptime, so no sleep prompt; every day is active
            var uptime = ControllerTests.ScheduleWhereNowIs(false);
            LocalPersistence.SaveSchedule(uptime);
            var tomorrow = DateTime.Today.AddDays(1);
            try
            {
                var calls = Dialogs.PowerCalls(() => RunScheduler(gui =>
                {
                    Assert.Equal("RALRALIO PC Scheduler (non-commercial version)", gui.Text);
                    // Each day's checkbox is named after its DayOfWeek plus Active, for example
                    // TuesdayActive.
                    Dialogs.Find<CheckBox>(gui, tomorrow.DayOfWeek + "Active").Checked = false;
                    Dialogs.Click(gui, "Save");
                    gui.Close();
                }));

                var loaded = LocalPersistence.LoadScheduleOrDefault();
                Assert.False(loaded.Weekly.Active[tomorrow.DayOfWeek]);
                Assert.True(loaded.Weekly.Active[DateTime.Today.DayOfWeek]);
                // armed for tomorrow's power-on, then re-armed for the day after's, then cancelled at the close
                var wakes = calls.Where(line => line.StartsWith("SetWaitableTimer")).ToList();
                Assert.Equal(2, wakes.Count);
                Assert.Contains("wake=" + (tomorrow + uptime.Weekly.Uptimes[tomorrow.DayOfWeek].Start).ToString("yyyy-MM-dd HH:mm:ss"), wakes[0]);
                Assert.Contains("wake=" + (tomorrow.AddDays(1) + uptime.Weekly.Uptimes[tomorrow.DayOfWeek].Start).ToString("yyyy-MM-dd HH:mm:ss"), wakes[1]);
                // The handle is the second space-separated field with its timer= prefix removed.
                // For example, the field timer=7 yields 7.
                var timer = wakes[1].Split(' ')[1].Substring("timer=".Length);
                // The last two calls cancel and close that same rearmed handle.
                Assert.Equal(new[] { "CancelWaitableTimer timer=" + timer, "CloseHandle handle=" + timer }, calls.Skip(calls.Length - 2));
            }
            finally
            {
                File.WriteAllText(LocalPersistence.LocalPersistFile, saved);
            }
        }

        [Fact]
        public void LicensedCopyStartsUnlessTheServerRefuses()
        {
            LicenseChecker.InitPersistDir();
            // A licence file is written with the hash of a well-formed key and the uid "uid".
            LicenseChecker.InitFiles(new License(true, LicenseUtils.ConvertToLicenseHash("0102030405060708092D"), "uid"));
            var proxy = WebRequest.DefaultWebProxy;
            try
            {
                string message = null;
                // The server answers and refuses the key. Only the failure box appears, and the
                // program ends after its OK.
                RunScheduler(box => { Assert.Equal("License Check failed", box.Text); message = Dialogs.MessageText(box); Dialogs.Click(box, "OK"); });
                Assert.Contains("not valid", message);

                // the licence server cannot be reached: a warning, then the licensed window
                WebRequest.DefaultWebProxy = new WebProxy("http://localhost:9");
                RunScheduler(box => { Assert.Equal("License warning", box.Text); message = Dialogs.MessageText(box); Dialogs.Click(box, "OK"); },
                    gui => { Assert.Equal("RALRALIO PC Scheduler", gui.Text); gui.Close(); });
                // ConnectFailure is the WebExceptionStatus name for a connection that could not be
                // made.
                Assert.Contains("ConnectFailure", message);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                LicenseChecker.RemovePersistence();
            }
        }

        [Fact]
        public void WindowShowsTheScheduleItIsHanded()
        {
            var gui = new GUI(Schedule.DefaultSchedule(), "RALRALIO PC Scheduler", true);
            Assert.Equal("RALRALIO PC Scheduler", gui.Text);
            var json = Schedule.DefaultSchedule().ToJSON();
            // Wednesday is switched off and its power-on moves to 7:35, while power-off keeps the
            // default 16:30.
            json["weekly"]["wedactive"] = false;
            json["weekly"]["wedpoweron"] = "07:35:00";
            gui.ShowNewSchedule(Schedule.FromJSON(json));
            Assert.False(Dialogs.Find<CheckBox>(gui, "WednesdayActive").Checked);
            // The combo boxes hold integers, so the hour and the minute compare as 7 and 35.
            Assert.Equal(7, Dialogs.Find<ComboBox>(gui, "WednesdayOnHour").SelectedItem);
            Assert.Equal(35, Dialogs.Find<ComboBox>(gui, "WednesdayOnMinute").SelectedItem);
            // EditedSchedule reads the controls back, so this checks the round trip from schedule
            // to window to schedule.
            Assert.Equal(new DailyInterval(new TimeSpan(7, 35, 0), new TimeSpan(16, 30, 0)), gui.EditedSchedule().Weekly.Uptimes[DayOfWeek.Wednesday]);
            // The window is never shown or closed, so it is disposed here.
            gui.Dispose();
        }

        [Fact]
        public void BrokenScheduleFileLoadsTheDefault()
        {
            LocalPersistence.InitLocal();
            var saved = File.ReadAllText(LocalPersistence.LocalPersistFile);
            try
            {
                // Version 7 is unknown, so loading must fall back to the default schedule, with
                // Sunday off and Monday on.
                File.WriteAllText(LocalPersistence.LocalPersistFile, "{ \"version\": 7 }");
                Assert.False(LocalPersistence.LoadScheduleOrDefault().Weekly.Active[DayOfWeek.Sunday]);
                Assert.True(LocalPersistence.LoadScheduleOrDefault().Weekly.Active[DayOfWeek.Monday]);
            }
            finally
            {
                File.WriteAllText(LocalPersistence.LocalPersistFile, saved);
            }
        }
    }
}
