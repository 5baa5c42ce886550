/*
 * Represents a time-of-day range as two TimeSpan offsets from midnight. It compares by value on
 * both ends and converts to and from a JSON object with "start" and "end" string fields.
 */
using Newtonsoft.Json.Linq;
using System;

namespace RALRALIO.Controllers.PowerScheme.Worktime
{
    public struct DailyInterval
    {
        /// <summary>
        /// Computed on each read rather than stored, so it is negative when End is earlier than
        /// Start; the constructor does not order the two.
        /// </summary>
        public TimeSpan Span { get { return End - Start; } }
        public TimeSpan Start { get; private set; }
        public TimeSpan End { get; private set; }

        public DailyInterval(TimeSpan start, TimeSpan end)
            : this()
        {
            Start = start;
            End = end;
        }

        override public bool Equals(object obj)
        {
            if (!(obj is DailyInterval))
                return false;

            var other = (DailyInterval)obj;

            if (Start.Equals(other.Start))
                return End.Equals(other.End);
            return false;
        }

        override public int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        public static bool operator==(DailyInterval lhs, DailyInterval rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(DailyInterval lhs, DailyInterval rhs)
        {
            return !(lhs == rhs);
        }

        override public string ToString()
        {
            return "DailyInterval: " + Start.ToString() + " ---> " + End.ToString();
        }

        public static DailyInterval FromJSON(JObject interval)
        {
            // Each field is parsed with TimeSpan.Parse from its string form, so "08:30:00" becomes
            // 8.5 hours; ToJSON writes that same format, so its output reads back unchanged.
            TimeSpan start = TimeSpan.Parse(interval["start"].ToString());
            TimeSpan end = TimeSpan.Parse(interval["end"].ToString());

            return new DailyInterval(start, end);
        }

        public JObject ToJSON()
        {
            JObject result = new JObject();
            result.Add("start", new JValue(Start.ToString()));
            result.Add("end", new JValue(End.ToString()));
            return result;
        }
    }
}
