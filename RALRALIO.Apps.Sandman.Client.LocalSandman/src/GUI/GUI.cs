/*
 * Shows a weekly power schedule in a form and lets the user edit it. The constructor builds one
 * DayRow per weekday in table rows 1 to 7, below the header labels in row 0, then shows the
 * initial schedule. Each DayRow keeps its last accepted interval. A combo box change builds a
 * candidate interval, keeps it only if DailyIntervalUtils allows both its ends, and then refills
 * all four boxes. Save raises NewScheduleReady with EditedSchedule(), which rebuilds the weekly
 * part from the rows and keeps the maintenance part of the last shown schedule. Test raises
 * TestStartPressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RALRALIO.Controllers.PowerScheme.Worktime;
using RALRALIO.Utils;
using RALRALIO.Utils.DataStructures;

namespace RALRALIO.Apps.Sandman.Client.GUI
{
    /// <summary>
    /// The Scheduler's main window: one row a weekday with its active box and its power-on and
    /// power-off time. The times offered come from DailyIntervalUtils, so power-off stays after
    /// power-on.
    /// </summary>
    public partial class GUI : Form
    {
        /// <summary>
        /// Subscribers get the edited schedule when Save is clicked; with no subscriber the click
        /// does nothing.
        /// </summary>
        public delegate void NewScheduleReadyHandler(Schedule schedule);
        public event NewScheduleReadyHandler NewScheduleReady;
        public event Action TestStartPressed;

        /// <summary>
        /// Monday comes first; index i goes to table row i + 1 because row 0 holds the header
        /// labels.
        /// </summary>
        private static readonly DayOfWeek[] week = { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday,
            DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };

        /// <summary>
        /// Filled once in the constructor with all seven days; every other access relies on that.
        /// </summary>
        private Dictionary<DayOfWeek, DayRow> rows = new Dictionary<DayOfWeek, DayRow>();
        /// <summary>
        /// The last schedule given to ShowNewSchedule; EditedSchedule copies its Maintenance, so
        /// saving leaves that part unchanged.
        /// </summary>
        private Schedule shown;

        public GUI(Schedule initial, string title, bool licensed)
        {
            InitializeComponent();
            Text = licensed ? title : title + " (non-commercial version)";
            for (int i = 0; i < week.Length; i++)
                rows[week[i]] = new DayRow(week[i], scheduleTable, i + 1);
            // Must run after the rows exist, since ShowNewSchedule indexes rows by day.
            ShowNewSchedule(initial);
        }

        public void ShowNewSchedule(Schedule schedule)
        {
            // Needs an entry for every weekday in both Active and Uptimes.
            shown = schedule;
            foreach (var day in week)
                rows[day].Show(schedule.Weekly.Active[day], schedule.Weekly.Uptimes[day]);
        }

        /// <summary>
        /// The edited weekly schedule, with the shown schedule's maintenance part.
        /// </summary>
        public Schedule EditedSchedule()
        {
            // Insert's result is assigned back on each step, so the final maps hold all seven
            // days.
            var uptimes = new ImmutableDictionary<DayOfWeek, DailyInterval>();
            var active = new ImmutableDictionary<DayOfWeek, bool>();
            foreach (var day in week)
            {
                uptimes = uptimes.Insert(day, rows[day].Interval);
                active = active.Insert(day, rows[day].Active);
            }
            return new Schedule(new WeeklySchedule(uptimes, active), shown.Maintenance);
        }

        /// <summary>
        /// May be called from any thread.
        /// </summary>
        public void AnnounceUpdatingError(string error)
        {
            // On the UI thread the box shows at once; from another thread it is queued with
            // BeginInvoke, so the caller does not wait for the box to close.
            this.MyVoidInvoke(() => MessageBox.Show(this,
                "The RALRALIO PC Scheduler could not update itself. The error was: " + error +
                "\n\nThe Scheduler keeps running and tries again later.", "Updating failed"));
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (NewScheduleReady != null)
                NewScheduleReady(EditedSchedule());
        }

        private void testButton_Click(object sender, EventArgs e)
        {
            if (TestStartPressed != null)
                TestStartPressed();
        }

        /// <summary>
        /// One weekday's controls. After every pick the four lists are offered anew from the
        /// allowable hours and minutes of the picked interval.
        /// </summary>
        private class DayRow
        {
            /// <summary>
            /// DropDownList boxes only accept the values that Offer put in them.
            /// </summary>
            private CheckBox active = new CheckBox();
            private ComboBox onHour = NewBox(), onMinute = NewBox(), offHour = NewBox(), offMinute = NewBox();
            /// <summary>
            /// True while Offer refills the boxes, so that Pick ignores the change events this
            /// raises.
            /// </summary>
            private bool refreshing;

            /// <summary>
            /// The last accepted interval; after Offer the four boxes always show it.
            /// </summary>
            public DailyInterval Interval { get; private set; }
            public bool Active { get { return active.Checked; } }

            public DayRow(DayOfWeek day, TableLayoutPanel table, int row)
            {
                active.Text = day.ToString();
                // Names are built from the day, for example "MondayOnHour".
                active.Name = day + "Active";
                onHour.Name = day + "OnHour";
                onMinute.Name = day + "OnMinute";
                offHour.Name = day + "OffHour";
                offMinute.Name = day + "OffMinute";
                table.Controls.Add(active, 0, row);
                table.Controls.Add(onHour, 1, row);
                table.Controls.Add(onMinute, 2, row);
                table.Controls.Add(offHour, 3, row);
                table.Controls.Add(offMinute, 4, row);
                // The handler passes true for the power-on boxes and false for the power-off ones,
                // so Pick knows which end to rebuild.
                foreach (var box in new[] { onHour, onMinute, offHour, offMinute })
                    box.SelectedIndexChanged += (s, e) => Pick(s == onHour || s == onMinute);
            }

            private static ComboBox NewBox()
            {
                return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 50 };
            }

            private static int Selected(ComboBox box)
            {
                // Items are ints boxed by Fill, so this unboxes them directly.
                return (int)box.SelectedItem;
            }

            /// <summary>
            /// The interval is taken without checks; Offer then builds the choices around it.
            /// </summary>
            public void Show(bool isActive, DailyInterval interval)
            {
                active.Checked = isActive;
                Interval = interval;
                Offer();
            }

            private void Pick(bool powerOn)
            {
                // Clearing and reselecting items in Offer raises SelectedIndexChanged; without
                // this guard Pick would read boxes that are half filled.
                if (refreshing)
                    return;
                // Only the edited end comes from the boxes and the other end from Interval. For
                // example, with 08:00–17:00 and onHour set to 9, the start becomes 09:00 and the
                // end stays 17:00.
                var start = powerOn ? new TimeSpan(Selected(onHour), Selected(onMinute), 0) : Interval.Start;
                var end = powerOn ? Interval.End : new TimeSpan(Selected(offHour), Selected(offMinute), 0);
                var picked = new DailyInterval(start, end);
                // When the candidate is rejected, Interval stays as it was, and Offer puts the old
                // values back in the boxes, which undoes the pick.
                if (DailyIntervalUtils.AllowableStart(start, picked) && DailyIntervalUtils.AllowableEnd(end, picked))
                    Interval = picked;
                Offer();
            }

            /// <summary>
            /// The allowed values for each end depend on the whole interval, so all four lists are
            /// rebuilt after any change.
            /// </summary>
            private void Offer()
            {
                refreshing = true;
                Fill(onHour, DailyIntervalUtils.AllowableEarlyHours(Interval), Interval.Start.Hours);
                Fill(onMinute, DailyIntervalUtils.AllowableEarlyMinutes(Interval), Interval.Start.Minutes);
                Fill(offHour, DailyIntervalUtils.AllowableLateHours(Interval), Interval.End.Hours);
                Fill(offMinute, DailyIntervalUtils.AllowableLateMinutes(Interval), Interval.End.Minutes);
                refreshing = false;
            }

            /// <summary>
            /// The current value is selected by value equality of the boxed int.
            /// </summary>
            private static void Fill(ComboBox box, IEnumerable<int> choices, int selected)
            {
                box.Items.Clear();
                box.Items.AddRange(choices.Cast<object>().ToArray());
                box.SelectedItem = selected;
            }
        }
    }
}
