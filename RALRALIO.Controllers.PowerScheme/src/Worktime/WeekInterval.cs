/*
 * Describes a span between two instants of a week that may wrap past Saturday into the next week.
 * Its containment tests rest on TimeOfWeek ordering, and its JSON nests two TimeOfWeek objects.
 * Contains delegates to FitsIn, which picks a comparison by whether each interval wraps.
 */
using Newtonsoft.Json.Linq;
using System;
using RALRALIO.Utils.DataStructures;

namespace RALRALIO.Controllers.PowerScheme.Worktime
{
    public struct WeekInterval
    {
        public TimeOfWeek Start { get; private set; }
        public TimeOfWeek End { get; private set; }

        public WeekInterval(TimeOfWeek start, TimeOfWeek end)
            : this()
        {
            Start = start;
            End = end;
        }

        override public bool Equals(object obj)
        {
            if (!(obj is WeekInterval))
                return false;

            var other = (WeekInterval)obj;

            if (Start.Equals(other.Start))
                return End.Equals(other.End);
            return false;
        }

        override public int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        public static bool operator == (WeekInterval lhs, WeekInterval rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator != (WeekInterval lhs, WeekInterval rhs)
        {
            return !(lhs == rhs);
        }

        override public string ToString()
        {
            return "WeekInterval: " + Start.ToString() + " ---> " + End.ToString();
        }

        /// <summary>
        /// Returns whether a given instant of time is contained in the interval
        /// </summary>
        public bool Contains(TimeOfWeek tow)
        {
            // A zero-length interval at tow never wraps, so FitsIn applies strict comparisons
            // against this interval: for Mon 09:00 to Mon 17:00, Mon 12:00 is contained but Mon
            // 09:00 itself is not.
            return new WeekInterval(tow, tow).FitsIn(this);
        }

        /// <summary>
        /// Returns whether the interval is within the other
        /// </summary>
        public bool FitsIn(WeekInterval other)
        {
            if (!CrossWeek() && !other.CrossWeek())
                return Start > other.Start && End < other.End;

            if (CrossWeek() && other.CrossWeek())
                return Start > other.Start && End < other.End;

            // A non-wrapping interval inside a wrapping one lies wholly after the other's start or
            // wholly before its end: with other Fri 18:00 to Mon 08:00, Sat 10:00 to Sat 12:00
            // passes on the start test.
            if (!CrossWeek() && other.CrossWeek())
                return Start > other.Start || End < other.End;

            // Reached only when this interval wraps and the other does not, and a non-wrapping
            // interval cannot hold a wrapping one.
            return false;
        }

        /// <summary>
        /// Returns whether this interval crosses to the next week
        /// </summary>
        public bool CrossWeek()
        {
            // End earlier than Start means the range runs past Saturday's end into the following
            // Sunday; equal ends count as not wrapping.
            return End < Start;
        }

        /// <summary>
        /// Returns whether this interval crosses to the next day
        /// </summary>
        public bool CrossDay()
        {
            return Start.Day != End.Day || CrossWeek();
        }

        public static WeekInterval FromJSON(JObject interval)
        {
            TimeOfWeek start = TimeOfWeek.FromJSON((JObject)interval["start"]);
            TimeOfWeek end = TimeOfWeek.FromJSON((JObject)interval["end"]);

            return new WeekInterval(start, end);
        }

        public JObject ToJSON()
        {
            JObject result = new JObject();
            result.Add("start", Start.ToJSON());
            result.Add("end", End.ToJSON());
            return result;
        }
    }
}
