/*
 * Models an instant within a week as a day plus a time of day below 24 hours, ordered first by day
 * and then by time. Sunday starts the week because it has the lowest DayOfWeek value. The full set
 * of comparison operators is derived from < and Equals, and JSON uses three-letter lowercase day
 * prefixes mapped through a two-way table.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using RALRALIO.Utils.DataStructures;

namespace RALRALIO.Controllers.PowerScheme.Worktime
{
    public struct TimeOfWeek
    {
        /// <summary>
        /// Static fields initialise in textual order, so days, minDay and maxDay must stay above
        /// Min and Max; if they were moved below, maxDay would still hold its default Sunday when
        /// Max is built.
        /// </summary>
        private static IEnumerable<int> days = Enum.GetValues(typeof(DayOfWeek)).Cast<int>();

        private static DayOfWeek minDay = (DayOfWeek)days.Min();
        private static DayOfWeek maxDay = (DayOfWeek)days.Max();
        /// <summary>
        /// Because Sunday is the lowest enum value, Min is Sunday 00:00 and Max is the week's last moment,
        /// Saturday at the last time under one day.
        /// </summary>
        public static TimeOfWeek Min = new TimeOfWeek(minDay, TimeSpan.Zero);
        public static TimeOfWeek Max = new TimeOfWeek(maxDay, TimeSpan.FromDays(1) - TimeSpan.FromTicks(1));
        public DayOfWeek Day { get; private set; }
        public TimeSpan Time { get; private set; }

        public TimeOfWeek(DayOfWeek day, TimeSpan time)
            : this()
        {
            // A time of exactly one day throws, so the end of Monday is written as Tuesday 00:00
            // or Monday 23:59:59, never as Monday 24:00.
            if (time >= TimeSpan.FromDays(1))
                throw new System.ArgumentException
                    ("Time argument to TimeOfWeek constructor must not be more than 1 day, but was: " + time.ToString());
            Day = day; Time = time;
        }
        override public bool Equals(object obj)
        {
            if (!(obj is TimeOfWeek))
                return false;

            var other = (TimeOfWeek)obj;

            if (Day.Equals(other.Day))
                return Time.Equals(other.Time);
            return false;
        }

        override public string ToString()
        {
            return "TimeOfWeek: " + Day.ToString() + "::" + Time.ToString();
        }

        override public int GetHashCode()
        {
            return Day.GetHashCode() ^ Time.GetHashCode();
        }

        public static bool operator==(TimeOfWeek lhs, TimeOfWeek rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(TimeOfWeek lhs, TimeOfWeek rhs)
        {
            return !(lhs == rhs);
        }

        public static bool operator <(TimeOfWeek lhs, TimeOfWeek rhs)
        {
            // Lexicographic on (Day, Time): Saturday 01:00 is greater than Friday 23:00 because
            // the day decides before the time is looked at.
            return lhs.Day < rhs.Day || (lhs.Day == rhs.Day && lhs.Time < rhs.Time);
        }
        public static bool operator >(TimeOfWeek lhs, TimeOfWeek rhs)
        {
            // Strictly greater means neither less nor equal; <= and >= below are built from > and
            // <, so changing < changes all four.
            return !(lhs < rhs) && !(lhs == rhs);
        }

        public static bool operator <=(TimeOfWeek lhs, TimeOfWeek rhs)
        {
            return !(lhs > rhs);
        }
        public static bool operator >=(TimeOfWeek lhs, TimeOfWeek rhs)
        {
            return !(lhs < rhs);
        }

        /// <summary>
        /// Maps each lowercase prefix to its day; FromJSON reads through Forward and ToJSON writes
        /// through Backward, so both directions use one table.
        /// </summary>
        private static
            Bijection<string, DayOfWeek> dayFromPrefix =
            new Bijection<string,DayOfWeek>()
            .AddForward("mon", DayOfWeek.Monday)
            .AddForward("tue", DayOfWeek.Tuesday)
            .AddForward("wed", DayOfWeek.Wednesday)
            .AddForward("thu", DayOfWeek.Thursday)
            .AddForward("fri", DayOfWeek.Friday)
            .AddForward("sat", DayOfWeek.Saturday)
            .AddForward("sun", DayOfWeek.Sunday);

        public static TimeOfWeek FromJSON(JObject interval)
        {
            DayOfWeek day = dayFromPrefix.Forward(interval["day"].ToString());
            TimeSpan time = TimeSpan.Parse(interval["time"].ToString());

            return new TimeOfWeek(day, time);
        }

        public JObject ToJSON()
        {
            JObject result = new JObject();
            result.Add("day", new JValue(dayFromPrefix.Backward(Day)));
            result.Add("time", new JValue(Time.ToString()));
            return result;
        }
    }
}
