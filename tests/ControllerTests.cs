/*
 * Tests of the power controllers: the sleep popup's countdown and postponement,
 * CrispSleepController's check and prompt, WakeController's wake timer, and FuzzySleepController's
 * idle watch. Power functions are observed through the log lines that Dialogs.PowerCalls collects,
 * and each dialog a call opens is answered by a step passed to Dialogs.Answer. ScheduleWhereNowIs
 * builds a schedule that puts the current moment in uptime or in downtime, so the outcome does not
 * depend on when the tests run. The controllers keep static fields such as postponement and
 * checksIdle, so the tests reset them before and after use.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RALRALIO.Controllers.PowerScheme;
using RALRALIO.Controllers.PowerScheme.Controllers;
using RALRALIO.Controllers.PowerScheme.Worktime;
using Xunit;

namespace RALRALIO.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel; these tests change static controller
    /// fields and a process-wide environment variable.
    /// </summary>
    [Collection("machine state")]
    public class ControllerTests
    {
        /// <summary>
        /// The default schedule with every day's uptime moved so that now is (or is not) downtime.
        /// </summary>
        internal static Schedule ScheduleWhereNowIs(bool downtime)
        {
            var now = DateTime.Now.TimeOfDay;
            TimeSpan on, off;
            if (downtime)
            {
                // Downtime example: at 14:07 uptime becomes 00:00 to 00:30, and at 00:20 it
                // becomes 23:00 to 23:30, so in both cases the current moment falls outside it.
                on = now > TimeSpan.FromHours(1) ? TimeSpan.Zero : TimeSpan.FromHours(23);
                off = on + TimeSpan.FromMinutes(30);
            }
            else
            {
                // Uptime example: at 14:07 (847 minutes) on is floor(847/5)*5 − 60 = 785 minutes
                // (13:05) and off is ceil(847/5)*5 + 60 = 910 minutes (15:10), clamped to 00:00
                // and 23:55.
                on = TimeSpan.FromMinutes(Math.Max(0, Math.Floor(now.TotalMinutes / 5) * 5 - 60));
                off = TimeSpan.FromMinutes(Math.Min(23 * 60 + 55, Math.Ceiling(now.TotalMinutes / 5) * 5 + 60));
            }
            // Going through the JSON form changes only the weekly keys, such as "monpoweron"; each
            // day is set active with the same times, written as TimeSpan strings like "13:05:00".
            var json = Schedule.DefaultSchedule().ToJSON();
            foreach (var day in new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" })
            {
                json["weekly"][day + "active"] = true;
                json["weekly"][day + "poweron"] = on.ToString();
                json["weekly"][day + "poweroff"] = off.ToString();
            }
            return Schedule.FromJSON(json);
        }

        [Fact]
        public void SleepPopupCountsDownAndPostpones()
        {
            var popup = new SleepPopup("headline");
            var result = Dialogs.Answer(() => popup.ShowDialog(), form =>
            {
                var timeLabel = Dialogs.Find<Label>(form, "timeLabel");
                Assert.Equal("5:00", timeLabel.Text);
                Dialogs.Find<ComboBox>(form, "postponeBox").SelectedIndex = 1;
                // A timer on the dialog's own thread lets the countdown run for about one and a
                // half seconds, then checks that it went down by one second and presses Postpone.
                var ticks = new System.Windows.Forms.Timer { Interval = 1500 };
                ticks.Tick += (s, e) =>
                {
                    ticks.Dispose();
                    Assert.Equal("4:59", timeLabel.Text);
                    Dialogs.Click(form, "Postpone by:");
                };
                ticks.Start();
            });
            // Postponing closes the popup with Cancel, and index 1 of the postpone box must give
            // one hour.
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal(TimeSpan.FromHours(1), popup.selectedPostponement);
        }

        static void CheckInUptime()
        {
            CrispSleepController.CheckState("Test", new VariableWeeklyWorktimeSuggester(ScheduleWhereNowIs(false)));
        }

        [Fact]
        public void CrispSleepPromptHibernatesOnlyInDowntime()
        {
            // the first check, where no controller has run yet, enables hibernation
            var fresh = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            // A new AppDomain has its own static fields, so there the controller has never run.
            // The log variable belongs to the whole process, so calls made in that domain still
            // reach the same file.
            var calls = Dialogs.PowerCalls(() => fresh.DoCallBack(CheckInUptime));
            AppDomain.Unload(fresh);
            Assert.Equal(new[] { "CallNtPowerInformation level=10 input=1" }, calls);

            // here (once this line has started the controller) a check in uptime calls nothing
            CrispSleepController.postponement = TimeSpan.Zero;
            calls = Dialogs.PowerCalls(CheckInUptime);
            Assert.Empty(calls);

            // In downtime the check opens a prompt, and answering "Shut down now" must lead to a
            // hibernating SetSuspendState call.
            calls = Dialogs.PowerCalls(() => Dialogs.Answer(
                () => CrispSleepController.CheckState("Test", new VariableWeeklyWorktimeSuggester(ScheduleWhereNowIs(true))),
                form => Dialogs.Click(form, "Shut down now")));
            Assert.Contains("SetSuspendState hibernate=1 forceCritical=0 disableWakeEvent=0", calls);

            // postponed again by 15 minutes, after an earlier postponement ran out: not asked again at once
            CrispSleepController.postponement = TimeSpan.FromMinutes(1);
            // Held in a variable so the assertion below reads the start of the same suggestion the
            // controller used.
            var downtime = new VariableWeeklyWorktimeSuggester(ScheduleWhereNowIs(true));
            calls = Dialogs.PowerCalls(() => Dialogs.Answer(() => CrispSleepController.CheckState("Test", downtime),
                form => Dialogs.Click(form, "Postpone by:")));
            Assert.Empty(calls);
            var start = downtime.Suggestions(DateTime.Now).First().Start;
            // The new postponement must be the time already spent in downtime plus the chosen 15
            // minutes, with one minute of slack. Example: if downtime began ten minutes ago, it
            // lies between 24 and 25 minutes.
            Assert.InRange(CrispSleepController.postponement, DateTime.Now - start + TimeSpan.FromMinutes(14), DateTime.Now - start + TimeSpan.FromMinutes(15));
            // With no steps, Answer fails if any titled window appears, so this check must open no
            // prompt right after postponing.
            Dialogs.Answer(() => CrispSleepController.CheckState("Test", downtime));
            // Cleared so later tests start without a postponement.
            CrispSleepController.postponement = TimeSpan.Zero;
        }

        [Fact]
        public void WakeTimerArmsAtTheNextPowerOnAndIsCancelled()
        {
            var schedule = Schedule.DefaultSchedule();
            // The End of the first suggestion is the expected wake time; the log line must contain
            // it to the second.
            var next = new VariableWeeklyWorktimeSuggester(schedule).Suggestions(DateTime.Now).First().End;
            var calls = Dialogs.PowerCalls(() =>
            {
                WakeController.SetWakeTime(new VariableWeeklyWorktimeSuggester(schedule));
                WakeController.SetWakeTime(new VariableWeeklyWorktimeSuggester(schedule));
                WakeController.DisableWake();
            });
            // Setting the same wake time twice must arm the timer only once.
            Assert.Single(calls, line => line.StartsWith("SetWaitableTimer"));
            Assert.Contains(calls, line => line.Contains("wake=" + next.ToString("yyyy-MM-dd HH:mm:ss")));
            Assert.StartsWith("CancelWaitableTimer timer=", calls.Last(line => line.StartsWith("Cancel")));
            // The last cancel must not log timer=0; it has to refer to the timer armed above.
            Assert.NotEqual("CancelWaitableTimer timer=0", calls.Last(line => line.StartsWith("Cancel")));
        }

        [Fact]
        public void TestWakesInAMinuteHibernatesAndRestoresTheWakeTime()
        {
            var schedule = Schedule.DefaultSchedule();
            var calls = Dialogs.PowerCalls(() =>
            {
                WakeController.SetWakeTime(new VariableWeeklyWorktimeSuggester(schedule));
                WakeController.StartTest();
                WakeController.DisableWake();
            });
            var wakes = calls.Where(line => line.StartsWith("SetWaitableTimer")).ToList();
            // Three arm calls are expected: the schedule's wake, the test wake, then the
            // schedule's wake again, which the assertion below compares with the first.
            Assert.Equal(3, wakes.Count);
            // The 19 characters after "wake=" hold the time in yyyy-MM-dd HH:mm:ss.
            var testWake = DateTime.ParseExact(wakes[1].Substring(wakes[1].IndexOf("wake=") + 5, 19), "yyyy-MM-dd HH:mm:ss", null);
            // The window of 50 to 61 seconds allows for the time the test took and for the wake
            // time being logged only to the second.
            Assert.InRange(testWake, DateTime.Now.AddSeconds(50), DateTime.Now.AddSeconds(61));
            Assert.Equal(wakes[0].Substring(wakes[0].IndexOf("wake=")), wakes[2].Substring(wakes[2].IndexOf("wake=")));
            // Hibernation must be requested after the test wake is armed.
            Assert.True(calls.ToList().FindIndex(l => l.StartsWith("SetSuspendState hibernate=1")) > calls.ToList().IndexOf(wakes[1]));
        }

        [Fact]
        public void SleepResponseIsTheButtonPressed()
        {
            // Both controllers read the same kind of box: Cancel gives false and Ok gives true.
            Assert.False(Dialogs.Answer(() => CrispSleepController.GetSleepResponse(), form => Dialogs.Click(form, "Cancel")));
            Assert.True(Dialogs.Answer(() => FuzzySleepController.GetSleepResponse(), form => Dialogs.Click(form, "Ok")));
        }

        [Fact]
        public void FuzzySleepWatchesIdleTimeInDowntime()
        {
            TimeSpan started = TimeSpan.Zero;
            FuzzySleepController.IdleCheckStart += t => started = t;
            // Reset first because the field is static and may still be set from an earlier check.
            FuzzySleepController.checksIdle = false;
            FuzzySleepController.CheckState(new VariableWeeklyWorktimeSuggester(ScheduleWhereNowIs(false)));
            // In uptime the check must not start the idle watch.
            Assert.False(FuzzySleepController.checksIdle);

            FuzzySleepController.CheckState(new VariableWeeklyWorktimeSuggester(ScheduleWhereNowIs(true)));
            Assert.True(FuzzySleepController.checksIdle);
            // The event must report initialIdleTime as the value the watch starts from.
            Assert.Equal(FuzzySleepController.initialIdleTime, started);

            long idle;
            // Only success is checked; the idle milliseconds themselves are not.
            Assert.True(FuzzySleepController.MillisSinceInput(out idle));
            FuzzySleepController.checksIdle = false;
        }
    }
}
