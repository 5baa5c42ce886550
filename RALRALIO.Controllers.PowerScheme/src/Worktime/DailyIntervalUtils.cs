using System;
using System.Collections.Generic;
using System.Linq;
using RALRALIO.Utils;

namespace RALRALIO.Controllers.PowerScheme.Worktime
{
    /// <summary>
    /// Turns weekly working schedules into dated downtime suggestions and decides which start and
    /// end times a user may pick for a daily interval.
    /// </summary>
    public class DailyIntervalUtils
    {
        public static IEnumerable<DowntimeSuggestion> WeeklyRecurringSuggestions(DateTime now, DowntimeSuggester ds, LiberalSchedule sch)
        {
            if (sch.intervals.Any())
            {
                var weekIntervals = sch.intervals.OrderBy(i => i.Start.Day).ThenBy(i => i.Start.Time);

                var all = weekIntervals.Cycle();
                var lastInterval = weekIntervals.Last();
                var firstWeek = weekIntervals.Count();
                // An interval that wraps past the end of the week also covers the start of the
                // week, so its tail is added first to cover a time early in the week.
                if (lastInterval.CrossWeek())
                {
                    all = all.Prepend(new WeekInterval(TimeOfWeek.Min, lastInterval.End));
                    firstWeek++;
                }
                var nowTimeOfWeek = new TimeOfWeek(now.DayOfWeek, now.TimeOfDay);
                // Drops this week's intervals that ended before now and are not running (a week-crossing
                // one ends next week); the first one kept is either running now or the next one to come.
                all = all.SkipWhile((i, n) => n < firstWeek && nowTimeOfWeek > i.End && !i.CrossWeek() && !i.Contains(nowTimeOfWeek));
                var firstInterval = all.First();

                // If now falls inside the first interval, its start lies in the past, so stepping
                // back a week (and a tick) from the next such start lets it resolve to the current occurrence.
                var prev = firstInterval.Contains(nowTimeOfWeek) ? ForwardFromTo(now, firstInterval.Start).AddDays(-7).AddTicks(-1) : now;
                foreach (var i in all)
                {
                    var nextIntervalStart = ForwardFromTo(prev, i.Start);
                    prev = ForwardFromTo(nextIntervalStart, i.End);
                    yield return new DowntimeSuggestion(nextIntervalStart, prev, ds);
                }
            }
        }

        /// <summary>
        /// Returns the next moment after from that falls on the given time of week; an equal time
        /// on the same day counts as a full week later, so the result is always later than from.
        /// </summary>
        public static DateTime ForwardFromTo(DateTime from, TimeOfWeek to)
        {
            if (from.DayOfWeek == to.Day)
            {
                if (from.TimeOfDay < to.Time)
                {
                    return from.Date + to.Time;
                }
                return from.Date + to.Time + TimeSpan.FromDays(7);
            }
            while (from.DayOfWeek != to.Day)
            {
                from = from.AddDays(1);
            }
            return from.Date + to.Time;
        }

        public static IEnumerable<DowntimeSuggestion> WeeklyRecurringSuggestions
            (DateTime now, DowntimeSuggester ds, bool sleepInInterval, Dictionary<DayOfWeek, DailyInterval> activeDays)
        {
            var activeDates = ActiveDates(now, activeDays);
            Func<DateTime, DailyInterval, IEnumerable<DateTime>> mkIntervalPoints =
                (date, interval) => new List<DateTime>() { date.Date.Add(interval.Start), date.Date.Add(interval.End) };
            var allIntervalPoints = activeDates.SelectMany(pair => mkIntervalPoints(pair.Item1, pair.Item2));
            // Unless sleep is allowed inside intervals, midnight of today is put first so that
            // each pair becomes the gap between one work end and the next work start instead of
            // the work interval itself.
            var ends = sleepInInterval ? allIntervalPoints : new List<DateTime>() { now.Date }.Append(allIntervalPoints);

            // Pairs the point list as (1st, 2nd), (3rd, 4th) and so on; each pair becomes one
            // suggestion.
            return ends.SkipEvenOrdinals().Zip
                (ends.SkipOddOrdinals(), (from, to) => new DowntimeSuggestion(from, to, ds));
        }

        public static IEnumerable<Tuple<DateTime, DailyInterval>> ActiveDates(DateTime date, Dictionary<DayOfWeek, DailyInterval> activeDays)
        {
            var days = activeDays.Keys.OrderBy(d => d);
            // The cycle begins at today's weekday or the next active one after it, and then
            // repeats every active day endlessly, so callers must bound the result.
            var relevantDays = days.SkipWhile(day => day < date.DayOfWeek);
            var allDays = relevantDays.Append(days.Cycle());
            bool firstDay = true;
            foreach (var day in allDays)
            {
                //Move to the next day, but don't skip this day if it has that day of week
                if (firstDay)
                {
                    date = EqualOrLaterDate(date, day);
                    firstDay = false;
                }
                    //Move to the next day and accept the next occurence of that day of the week
                else date = LaterDate(date, day);
                yield return Tuple.Create(date, activeDays[date.DayOfWeek]);
            };
        }

        /// <summary>
        /// Returns date if date's day of week is day, otherwise returns the next date after date that has a day of week equal to day.
        /// </summary>
        public static DateTime EqualOrLaterDate(DateTime date, DayOfWeek day)
        {
            while (date.DayOfWeek != day)
            {
                date = date.AddDays(1);
            }
            return date;
        }

        public static DateTime LaterDate(DateTime date, DayOfWeek day)
        {
            date = date.AddDays(1);
            while (date.DayOfWeek != day)
            {
                date = date.AddDays(1);
            }
            return date;
        }

        private static IEnumerable<int> AllHours { get { return Enumerable.Range(0, 24); } }
        private static IEnumerable<int> AllMinutes { get { return Enumerable.Range(0, 12).Select(i => i*5); } }

        public static bool AllowableStart(TimeSpan start, DailyInterval i)
        {
            return AllowableEarlyHours(i).Contains(start.Hours) && AllowableEarlyMinutes(i).Contains(start.Minutes);
        }

        public static bool AllowableEnd(TimeSpan end, DailyInterval i)
        {
            return AllowableLateHours(i).Contains(end.Hours) && AllowableLateMinutes(i).Contains(end.Minutes);
        }

        public static IEnumerable<int> AllowableLateHours(DailyInterval i)
        {
            // The end hour may equal the start hour only when the end minutes are later; for a
            // start of 9:30 and an end of 9:15, hours from 10 are allowed.
            var firstHour = i.End.Minutes > i.Start.Minutes ? i.Start.Hours : i.Start.Hours + 1;
            return AllHours.Where(h => h >= firstHour);
        }

        public static IEnumerable<int> AllowableLateMinutes(DailyInterval i)
        {
            // When start and end share an hour, the end minute must be the next 5-minute step
            // after the start minute; a start minute of 55 leaves none and makes Min throw.
            var firstMinute = i.End.Hours > i.Start.Hours ? 0 : AllMinutes.Where(m => m > i.Start.Minutes).Min();
            return AllMinutes.Where(m => m >= firstMinute);
        }

        public static IEnumerable<int> AllowableEarlyHours(DailyInterval i)
        {
            var lastHour = i.Start.Minutes < i.End.Minutes ? i.End.Hours : i.End.Hours - 1;
            return AllHours.Where(h => h <= lastHour);
        }

        public static IEnumerable<int> AllowableEarlyMinutes(DailyInterval i)
        {
            // Mirrors the late-minute rule: on the same hour the start minute must be before the
            // end minute, and an end minute of 0 leaves none and makes Max throw.
            var lastMinute = i.Start.Hours < i.End.Hours ? AllMinutes.Max() : AllMinutes.Where(m => m < i.End.Minutes).Max();
            return AllMinutes.Where(m => m <= lastMinute);
        }
    }

}
