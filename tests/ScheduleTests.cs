/*
 * Tests the weekly schedule model and the downtime suggesters built on it. The tests cover how a
 * Schedule turns into an ordered stream of DowntimeSuggestion values from a given moment, and how
 * several suggesters merge into one stream. They also check LiberalSchedule's intervals and holes,
 * the JSON reading of current and older formats, the hour and minute choices that keep power-off
 * after power-on, and week-interval arithmetic, along with ImmutableDictionary and Bijection.
 * Every moment is an offset from the monday field, so AddDays(n).AddHours(h) reads as day n of the
 * week at hour h. The class carries no Collection attribute, so it needs no machine state.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using RALRALIO.Controllers.PowerScheme;
using RALRALIO.Controllers.PowerScheme.OutlookSync;
using RALRALIO.Controllers.PowerScheme.Worktime;
using RALRALIO.Utils.DataStructures;
using Xunit;

namespace RALRALIO.Tests
{
    public class ScheduleTests
    {
        // Monday 14 December 2026
        static readonly DateTime monday = new DateTime(2026, 12, 14);

        /// <summary>
        /// Seconds are always zero, so At(DayOfWeek.Monday, 8) is Monday 8:00:00.
        /// </summary>
        static TimeOfWeek At(DayOfWeek day, int hours, int minutes = 0)
        {
            return new TimeOfWeek(day, new TimeSpan(hours, minutes, 0));
        }

        /// <summary>
        /// The edits go through the JSON keys, which are a three-letter day followed by active,
        /// poweron or poweroff, so every test using this schedule also exercises FromJSON.
        /// </summary>
        static Schedule EditedSchedule()
        {
            // Tuesday 9:15 to 17:45 and Saturday switched on, 10:00 to 12:00; Monday switched off.
            var json = Schedule.DefaultSchedule().ToJSON();
            json["weekly"]["tuepoweron"] = "09:15:00";
            json["weekly"]["tuepoweroff"] = "17:45:00";
            json["weekly"]["satactive"] = true;
            json["weekly"]["satpoweron"] = "10:00:00";
            json["weekly"]["satpoweroff"] = "12:00:00";
            json["weekly"]["monactive"] = false;
            return Schedule.FromJSON(json);
        }

        [Fact]
        public void DefaultScheduleSuggestsTheNightsAndTheWeekend()
        {
            var suggester = new VariableWeeklyWorktimeSuggester(Schedule.DefaultSchedule());
            // The time is 9:30 on the Monday, inside the default uptime, so the first suggestion
            // is the coming night rather than the current one.
            var next = suggester.Suggestions(monday.AddHours(9.5)).Take(5).ToList();
            // Default weekdays run 8:00 to 16:30, so each night is 16.5 h to 8 h the next day.
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(16.5), monday.AddDays(1).AddHours(8), suggester), next[0]);
            // Entries 0 to 3 are the Monday to Thursday nights. Entry 4 starts Friday at 16:30 and
            // runs to the next Monday (day 7) at 8:00 because the weekend is inactive.
            Assert.Equal(new DowntimeSuggestion(monday.AddDays(4).AddHours(16.5), monday.AddDays(7).AddHours(8), suggester), next[4]);
            // in the night the current downtime comes first
            var night = suggester.Suggestions(monday.AddHours(3)).First();
            Assert.True(night.IsDownTime(monday.AddHours(3)));
            // At 3:00 the current night is still running, and it ends at Monday's power-on.
            Assert.Equal(monday.AddHours(8), night.End);
        }

        [Fact]
        public void EditedScheduleSuggestsItsOwnDays()
        {
            var suggester = new VariableWeeklyWorktimeSuggester(EditedSchedule());
            var next = suggester.Suggestions(monday.AddHours(9)).Take(5).ToList();
            // Monday is off: downtime from Monday 0:00 until Tuesday 9:15
            Assert.Equal(new DowntimeSuggestion(monday, monday.AddDays(1).AddHours(9.25), suggester), next[0]);
            // Tuesday's power-off was moved to 17:45, and 17.75 h is that time.
            Assert.Equal(monday.AddDays(1).AddHours(17.75), next[1].Start);
            // Saturday is now active, so Friday's downtime ends on day 5 at 10:00 instead of
            // running to Monday.
            Assert.Equal(new DowntimeSuggestion(monday.AddDays(4).AddHours(16.5), monday.AddDays(5).AddHours(10), suggester), next[4]);
            // From Saturday 13:00, the downtime began at Saturday's 12:00 power-off. It skips
            // Sunday and the switched-off Monday, and ends at Tuesday (day 8) 9:15.
            Assert.Equal(new DowntimeSuggestion(monday.AddDays(5).AddHours(12), monday.AddDays(8).AddHours(9.25), suggester), suggester.Suggestions(monday.AddDays(5).AddHours(13)).First());
        }

        [Fact]
        public void ConstantSuggestersAndTheirMerge()
        {
            // Work is 8:00 to 16:00 every day, and lunch is 12:00 to 13:00.
            var work = new ConstantWeeklyWorktimeSuggester(new DailyInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(16)));
            var lunch = new ConstantWeeklyLunchSuggester(new DailyInterval(TimeSpan.FromHours(12), TimeSpan.FromHours(13)));
            var now = monday.AddHours(10);
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(12), monday.AddHours(13), lunch), lunch.Suggestions(now).First());
            // The work suggester's downtime is the night, from 16:00 to the next day at 8:00.
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(16), monday.AddDays(1).AddHours(8), work), work.Suggestions(now).First());

            var merged = DowntimeSuggester.MergeSuggestions(new DowntimeSuggester[] { work, lunch }, now).Take(3).ToList();
            // The merge orders by start. From 10:00 that gives lunch at 12, the night at 16, then
            // Tuesday's lunch at 12. Tuesday 8:00 is an end, not a start.
            Assert.Equal(new[] { monday.AddHours(12), monday.AddHours(16), monday.AddDays(1).AddHours(12) }, merged.Select(s => s.Start));

            // a lunch that overlaps the end of work is joined into the night's downtime
            var lateLunch = new ConstantWeeklyLunchSuggester(new DailyInterval(TimeSpan.FromHours(15), TimeSpan.FromHours(17)));
            var joined = DowntimeSuggester.MergeSuggestions(new DowntimeSuggester[] { work, lateLunch }, now).First();
            // The 15:00 to 17:00 lunch and the 16:00 night overlap, so they become one downtime
            // from 15:00 to Tuesday 8:00. It is credited to lateLunch, whose piece opens it.
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(15), monday.AddDays(1).AddHours(8), lateLunch), joined);
        }

        class Appointment : Microsoft.Office.Interop.Outlook.AppointmentItem
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }

        [Fact]
        public void OutlookAppointmentsBecomeDowntimes()
        {
            // The Monday appointments are 10:00 to 11:00, which falls inside work hours, and 15:00
            // to 17:00, which straddles the 16:00 power-off.
            var outlook = new OutlookSuggester(new[]
            {
                new Appointment { Start = monday.AddHours(10), End = monday.AddHours(11) },
                new Appointment { Start = monday.AddHours(15), End = monday.AddHours(17) },
            });
            var work = new ConstantWeeklyWorktimeSuggester(new DailyInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(16)));
            var merged = DowntimeSuggester.MergeSuggestions(new DowntimeSuggester[] { work, outlook }, monday.AddHours(9)).Take(2).ToList();
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(10), monday.AddHours(11), outlook), merged[0]);
            // As with the late lunch, the 15:00 appointment joins the work night, and the joined
            // downtime keeps the outlook suggester.
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(15), monday.AddDays(1).AddHours(8), outlook), merged[1]);
            // A start of DateTime.MaxValue marks a stream that has nothing to suggest.
            Assert.Equal(DateTime.MaxValue, OutlookSuggester.MkNeverSuggester().Suggestions(monday).First().Start);
        }

        [Fact]
        public void AllDaysOffSuggestsNever()
        {
            var json = Schedule.DefaultSchedule().ToJSON();
            // The default already has the weekend off, so this leaves no active day and no
            // power-on that could end a downtime.
            foreach (var day in new[] { "mon", "tue", "wed", "thu", "fri" })
                json["weekly"][day + "active"] = false;
            var suggester = new VariableWeeklyWorktimeSuggester(Schedule.FromJSON(json));
            Assert.Equal(DateTime.MaxValue, suggester.Suggestions(monday).First().Start);
        }

        [Fact]
        public void LiberalScheduleHolesAddAndSuggestions()
        {
            var empty = new LiberalSchedule();
            // An empty schedule has a single hole from TimeOfWeek.Min to TimeOfWeek.Max.
            Assert.Equal(new[] { new WeekInterval(TimeOfWeek.Min, TimeOfWeek.Max) }, empty.Holes());
            // the empty week's hole holds Saturday too
            var saturdayMorning = new WeekInterval(At(DayOfWeek.Saturday, 10), At(DayOfWeek.Saturday, 11));
            Assert.Equal(new[] { saturdayMorning }, empty.Add(saturdayMorning).intervals);

            var night = new WeekInterval(At(DayOfWeek.Monday, 18), At(DayOfWeek.Tuesday, 7));
            var weekend = new WeekInterval(At(DayOfWeek.Friday, 18), At(DayOfWeek.Monday, 7));
            var schedule = empty.Add(night).Add(weekend);
            // Night runs Monday 18:00 to Tuesday 7:00, and the weekend runs Friday 18:00 to Monday
            // 7:00, across the week's end.
            Assert.Equal(new[] { night, weekend }, schedule.intervals);
            // The holes are Tuesday 7:00 to Friday 18:00, and Monday 7:00 to Monday 18:00.
            Assert.Equal(new[] { new WeekInterval(night.End, weekend.Start), new WeekInterval(weekend.End, night.Start) }, schedule.Holes());
            // Sunday 10:00 to 12:00 lies inside the weekend interval, not in a hole.
            Assert.False(schedule.CanAdd(new WeekInterval(At(DayOfWeek.Sunday, 10), At(DayOfWeek.Sunday, 12))));
            // Monday 17:00 to 19:00 overlaps the night's 18:00 start, so Add refuses it with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => schedule.Add(new WeekInterval(At(DayOfWeek.Monday, 17), At(DayOfWeek.Monday, 19))));
            // Wednesday 12:00 to 13:00 fits in the Tuesday to Friday hole.
            Assert.True(schedule.CanAdd(new WeekInterval(At(DayOfWeek.Wednesday, 12), At(DayOfWeek.Wednesday, 13))));

            // Its default interval shows in none of the expected times, which all come from
            // schedule. It serves as the suggester the results carry.
            var suggester = new ConstantWeeklyLunchSuggester(new DailyInterval());
            // inside the weekend: the current weekend comes first
            var saturday = monday.AddDays(5).AddHours(10);
            var next = DailyIntervalUtils.WeeklyRecurringSuggestions(saturday, suggester, schedule).Take(2).ToList();
            // Saturday 10:00 is inside the weekend, which began Friday (day 4) 18:00 and ends
            // Monday (day 7) 7:00. The next entry is the following Monday night, days 7 to 8.
            Assert.Equal(new DowntimeSuggestion(monday.AddDays(4).AddHours(18), monday.AddDays(7).AddHours(7), suggester), next[0]);
            Assert.Equal(new DowntimeSuggestion(monday.AddDays(7).AddHours(18), monday.AddDays(8).AddHours(7), suggester), next[1]);
            // before the weekend in the week: this week's weekend comes next
            var wednesday = DailyIntervalUtils.WeeklyRecurringSuggestions(monday.AddDays(2).AddHours(12), suggester, schedule).First();
            Assert.Equal(new DowntimeSuggestion(monday.AddDays(4).AddHours(18), monday.AddDays(7).AddHours(7), suggester), wednesday);
            // inside Monday's night
            var mondayNight = DailyIntervalUtils.WeeklyRecurringSuggestions(monday.AddHours(20), suggester, schedule).First();
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(18), monday.AddDays(1).AddHours(7), suggester), mondayNight);
            // after the week's only interval: next week's
            var once = new LiberalSchedule().Add(new WeekInterval(At(DayOfWeek.Monday, 8), At(DayOfWeek.Monday, 16)));
            // From Tuesday 0:00, this week's Monday 8:00 to 16:00 interval is over, so the first
            // start is day 7 at 8:00.
            Assert.Equal(monday.AddDays(7).AddHours(8), DailyIntervalUtils.WeeklyRecurringSuggestions(monday.AddDays(1), suggester, once).First().Start);
        }

        [Fact]
        public void ScheduleJson()
        {
            var edited = EditedSchedule();
            var back = Schedule.FromJSON(JObject.Parse(edited.ToJSON().ToString()));
            Assert.Equal(new DailyInterval(new TimeSpan(9, 15, 0), new TimeSpan(17, 45, 0)), back.Weekly.Uptimes[DayOfWeek.Tuesday]);
            Assert.False(back.Weekly.Active[DayOfWeek.Monday]);
            Assert.True(back.Weekly.Active[DayOfWeek.Saturday]);
            Assert.Equal(DayOfWeek.Sunday, back.Maintenance.Day);
            // Writing always stamps version 1.
            Assert.Equal(1, (int)edited.ToJSON()["version"]);

            // the older format: no version, the week at the top level or under "weekly"
            var old = (JObject)edited.ToJSON()["weekly"];
            Assert.False(Schedule.FromJSON(old).Weekly.Active[DayOfWeek.Monday]);
            // The old week object is read both on its own and nested under "weekly", and neither
            // form has a version.
            Assert.False(Schedule.FromJSON(new JObject(new JProperty("weekly", old))).Weekly.Active[DayOfWeek.Monday]);

            var unknown = edited.ToJSON();
            unknown["version"] = 2;
            // Assert.Throws demands exactly Exception, not a subclass, for a version the reader
            // does not know.
            Assert.Contains("Cannot parse JSON schedule", Assert.Throws<Exception>(() => Schedule.FromJSON(unknown)).Message);
        }

        [Fact]
        public void AllowableTimesKeepPowerOffAfterPowerOn()
        {
            // Power-on is 9:30 and power-off is 10:15.
            var i = new DailyInterval(new TimeSpan(9, 30, 0), new TimeSpan(10, 15, 0));
            // Range(10, 14) is hours 10 to 23 for power-off, and Range(0, 10) is hours 0 to 9 for
            // power-on.
            Assert.Equal(Enumerable.Range(10, 14), DailyIntervalUtils.AllowableLateHours(i));
            Assert.Equal(Enumerable.Range(0, 10), DailyIntervalUtils.AllowableEarlyHours(i));
            // Twelve is every five-minute mark, 0 to 55, because on and off fall in different
            // hours.
            Assert.Equal(12, DailyIntervalUtils.AllowableLateMinutes(i).Count());
            Assert.Equal(12, DailyIntervalUtils.AllowableEarlyMinutes(i).Count());

            var sameHour = new DailyInterval(new TimeSpan(9, 10, 0), new TimeSpan(9, 40, 0));
            // Power-off minutes start at 15, the first mark after the 9:10 power-on. Power-on
            // minutes in 264 stop at 35, the last mark before 9:40.
            Assert.Equal(new[] { 15, 20, 25, 30, 35, 40, 45, 50, 55 }, DailyIntervalUtils.AllowableLateMinutes(sameHour));
            Assert.Equal(new[] { 0, 5, 10, 15, 20, 25, 30, 35 }, DailyIntervalUtils.AllowableEarlyMinutes(sameHour));
            // Range(9, 15) is 9 to 23, so the shared hour 9 stays allowed here.
            Assert.Equal(Enumerable.Range(9, 15), DailyIntervalUtils.AllowableLateHours(sameHour));

            Assert.True(DailyIntervalUtils.AllowableStart(new TimeSpan(9, 35, 0), sameHour));
            // 9:45 is after the 9:40 power-off, and 9:33 is not on a five-minute mark.
            Assert.False(DailyIntervalUtils.AllowableStart(new TimeSpan(9, 45, 0), sameHour));
            Assert.False(DailyIntervalUtils.AllowableStart(new TimeSpan(9, 33, 0), sameHour));
            Assert.True(DailyIntervalUtils.AllowableEnd(new TimeSpan(9, 15, 0), sameHour));
            // 9:05 would put power-off before the 9:10 power-on.
            Assert.False(DailyIntervalUtils.AllowableEnd(new TimeSpan(9, 5, 0), sameHour));
        }

        [Fact]
        public void WeekIntervalsAcrossTheWeeksEnd()
        {
            var workweek = new WeekInterval(At(DayOfWeek.Monday, 8), At(DayOfWeek.Friday, 18));
            var weekend = new WeekInterval(At(DayOfWeek.Friday, 18), At(DayOfWeek.Monday, 8));
            // The end, Monday, comes before the start, Friday, so the interval wraps past the
            // week's end.
            Assert.True(weekend.CrossWeek());
            Assert.True(workweek.Contains(At(DayOfWeek.Wednesday, 12)));
            // The start is excluded, so Monday 8:00 is not contained.
            Assert.False(workweek.Contains(At(DayOfWeek.Monday, 8)));
            Assert.True(weekend.Contains(At(DayOfWeek.Saturday, 10)));
            Assert.True(weekend.Contains(At(DayOfWeek.Sunday, 10)));
            Assert.False(weekend.Contains(At(DayOfWeek.Wednesday, 10)));
            // An interval does not fit in itself, so FitsIn is strict.
            Assert.False(workweek.FitsIn(workweek));
            Assert.False(weekend.FitsIn(workweek));
            Assert.True(new WeekInterval(At(DayOfWeek.Saturday, 22), At(DayOfWeek.Sunday, 2)).FitsIn(weekend));
            Assert.True(new WeekInterval(At(DayOfWeek.Saturday, 1), At(DayOfWeek.Monday, 7)).FitsIn(weekend));

            Assert.True(At(DayOfWeek.Monday, 23) < At(DayOfWeek.Tuesday, 1));
            // The order follows DayOfWeek, where Sunday is 0, so a week starts on Sunday and
            // Sunday 23:00 precedes Monday 0:00.
            Assert.True(At(DayOfWeek.Sunday, 23) < At(DayOfWeek.Monday, 0));
            Assert.True(At(DayOfWeek.Monday, 8) <= At(DayOfWeek.Monday, 8) && At(DayOfWeek.Monday, 9) > At(DayOfWeek.Monday, 8));
            // A time of day must be below one day, so exactly 24 h is rejected.
            Assert.Throws<ArgumentException>(() => new TimeOfWeek(DayOfWeek.Monday, TimeSpan.FromDays(1)));
        }

        [Fact]
        public void SuggestionStartsNoLaterThanItEnds()
        {
            // A start after the end throws, and Throws requires exactly Exception.
            Assert.Throws<Exception>(() => new DowntimeSuggestion(monday.AddHours(2), monday.AddHours(1), null));
            var empty = new DowntimeSuggestion(monday, monday, null);
            // A zero-length suggestion is allowed, and MoveBy shifts both ends by the same span.
            Assert.Equal(new DowntimeSuggestion(monday.AddHours(1), monday.AddHours(1), null), empty.MoveBy(TimeSpan.FromHours(1)));
        }

        [Fact]
        public void ImmutableDictionaryAndBijection()
        {
            var empty = new ImmutableDictionary<string, int>();
            var one = empty.Insert("a", 1);
            var two = one.Insert("b", 2);
            Assert.True(empty.Empty);
            Assert.Equal(1, one.Count);
            Assert.Equal(2, two["b"]);
            // Insert on a key that is already present throws rather than overwrites.
            Assert.Throws<ArgumentException>(() => two.Insert("a", 3));
            Assert.Throws<ArgumentNullException>(() => two.Insert(null, 3));
            // Get on a missing key throws ArgumentException.
            Assert.Throws<ArgumentException>(() => one.Get("b"));
            var mutated = two.Mutate("a", v => v + 10);
            Assert.Equal(11, mutated["a"]);
            // Mutate returns a new dictionary and leaves two unchanged.
            Assert.Equal(1, two["a"]);
            var removed = mutated.Remove("a");
            Assert.False(removed.ContainsKey("a"));
            Assert.Equal(new[] { "b" }, removed.Keys);
            // The order of Values is not fixed, so the values are sorted before the comparison.
            Assert.Equal(new[] { 11, 2 }, mutated.Values.OrderByDescending(v => v));

            var days = new Bijection<string, DayOfWeek>().AddForward("mon", DayOfWeek.Monday).AddBackward(DayOfWeek.Tuesday, "tue");
            Assert.Equal(DayOfWeek.Tuesday, days.Forward("tue"));
            Assert.Equal("mon", days.Backward(DayOfWeek.Monday));
            // Monday already has a key, and each value may pair with only one key.
            Assert.Throws<ArgumentException>(() => days.AddForward("wed", DayOfWeek.Monday));
        }
    }
}
