using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RALRALIO.Apps.Sandman.Client.GUI;
using RALRALIO.Apps.Sandman.Client.LocalSandman;
using RALRALIO.Controllers.PowerScheme.Worktime;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class SchedulerTests
    {
        [Fact]
        public void SavedEditReachesPersistenceAndComesBack()
        {
            LocalPersistence.InitLocal();
            var saved = File.ReadAllText(LocalPersistence.LocalPersistFile);
            try
            {
                var gui = new GUI(LocalPersistence.LoadScheduleOrDefault(), "RALRALIO PC Scheduler", false);
                Assert.Equal("RALRALIO PC Scheduler (non-commercial version)", gui.Text);
                Schedule ready = null;
                gui.NewScheduleReady += s => { ready = s; LocalPersistence.SaveSchedule(s); };
                var testPressed = false;
                gui.TestStartPressed += () => testPressed = true;
                gui.Show();

                Dialogs.Find<CheckBox>(gui, "SaturdayActive").Checked = true;
                Dialogs.Find<ComboBox>(gui, "TuesdayOffHour").SelectedItem = 18;
                Dialogs.Find<ComboBox>(gui, "TuesdayOnHour").SelectedItem = 17;
                // power-on may not pass power-off: 17:00 to 18:30 leaves no power-off hour before 17
                Assert.Equal(17, Dialogs.Find<ComboBox>(gui, "TuesdayOffHour").Items.Cast<int>().Min());
                Assert.Equal(18, Dialogs.Find<ComboBox>(gui, "TuesdayOnHour").Items.Cast<int>().Max());
                Dialogs.Click(gui, "Save");
                Dialogs.Click(gui, "Test");
                gui.Close();

                Assert.True(testPressed);
                var loaded = LocalPersistence.LoadScheduleOrDefault();
                Assert.True(loaded.Weekly.Active[DayOfWeek.Saturday]);
                Assert.Equal(new DailyInterval(TimeSpan.FromHours(17), TimeSpan.FromHours(18.5)), loaded.Weekly.Uptimes[DayOfWeek.Tuesday]);
                Assert.Equal(ready.Weekly.Uptimes[DayOfWeek.Monday], loaded.Weekly.Uptimes[DayOfWeek.Monday]);
            }
            finally
            {
                File.WriteAllText(LocalPersistence.LocalPersistFile, saved);
            }
        }

        [Fact]
        public void WindowShowsTheScheduleItIsHanded()
        {
            var gui = new GUI(Schedule.DefaultSchedule(), "RALRALIO PC Scheduler", true);
            Assert.Equal("RALRALIO PC Scheduler", gui.Text);
            var json = Schedule.DefaultSchedule().ToJSON();
            json["weekly"]["wedactive"] = false;
            json["weekly"]["wedpoweron"] = "07:35:00";
            gui.ShowNewSchedule(Schedule.FromJSON(json));
            Assert.False(Dialogs.Find<CheckBox>(gui, "WednesdayActive").Checked);
            Assert.Equal(7, Dialogs.Find<ComboBox>(gui, "WednesdayOnHour").SelectedItem);
            Assert.Equal(35, Dialogs.Find<ComboBox>(gui, "WednesdayOnMinute").SelectedItem);
            Assert.Equal(new DailyInterval(new TimeSpan(7, 35, 0), new TimeSpan(16, 30, 0)), gui.EditedSchedule().Weekly.Uptimes[DayOfWeek.Wednesday]);
            gui.Dispose();
        }

        [Fact]
        public void BrokenScheduleFileLoadsTheDefault()
        {
            LocalPersistence.InitLocal();
            var saved = File.ReadAllText(LocalPersistence.LocalPersistFile);
            try
            {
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
