/*
 * Holds a time window, from Start to End, in which energy saving should apply, together with the
 * DowntimeSuggester that proposed it. The constructor rejects a start after the end, MoveBy shifts
 * both ends by the same span, and IsDownTime tests a moment against the window through the Between
 * extension.
 */
using System;

using RALRALIO.Utils;

namespace RALRALIO.Controllers.PowerScheme
{
    public struct DowntimeSuggestion
    {
        /// <summary>
        /// Both ends sit at DateTime.MaxValue, so the window never begins at any real time; MoveBy
        /// with a positive span on this value throws, because the sum exceeds DateTime's range.
        /// </summary>
        public static DowntimeSuggestion Never(DowntimeSuggester s) { return new DowntimeSuggestion(DateTime.MaxValue, DateTime.MaxValue, s);  }

        // time when energy saver should take effect.
        public DateTime Start { get; private set; }
        // time when energy saver should wear off at latest
        public DateTime End { get; private set; }
        
        public DowntimeSuggester Suggester { get; private set; }

        /// <summary>
        /// The call to this() sets every field to its default first, so the auto-property setters
        /// may run in a struct constructor.
        /// </summary>
        public DowntimeSuggestion(DateTime start, DateTime end, DowntimeSuggester suggester)
            : this()
        {
            // Equal start and end are allowed and give a zero-length window; only a start later
            // than the end throws.
            if (start > end)
                throw new Exception(
                    "DowntimeSuggestion: Cannot create downtime suggestion with start later than end. " +
                    "Start: " + start.ToString() + ", End: " + end.ToString()
                );

            Start = start;
            End = end;
            Suggester = suggester;
        }

        public DowntimeSuggestion MoveBy(TimeSpan ts)
        {
            return new DowntimeSuggestion(Start + ts, End + ts, Suggester);
        }

        public bool IsDownTime(DateTime now) { return now.Between(Start, End); }

        public override string ToString()
        {
            return
                "DowntimeSuggestion: " +
                Start.DayOfWeek + " : " + Start.ToString() + " ---> " +
                End.DayOfWeek + " : " + End.ToString();  
        }

        #region csharp boilerplate

        public override bool Equals(object obj)
        {
            if (!(obj is DowntimeSuggestion))
                return false;

            DowntimeSuggestion that = (DowntimeSuggestion) obj;

            // Suggester is left out, so two suggestions with the same window from different
            // suggesters are equal, matching the hash below.
            return Start.Equals(that.Start) && End.Equals(that.End);
        }

        public override int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        public static bool operator ==(DowntimeSuggestion lhs, DowntimeSuggestion rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(DowntimeSuggestion lhs, DowntimeSuggestion rhs)
        {
            return ! (lhs == rhs);
        }

        #endregion
    }   // struct DowntimeSuggestion
}       // namespace RALRALIO.Controllers.PowerScheme
