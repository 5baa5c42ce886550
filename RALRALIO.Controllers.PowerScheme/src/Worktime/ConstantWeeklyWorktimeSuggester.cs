/*
 * Suggests worktime downtimes. The interval given to the constructor applies to every weekday, and
 * DailyIntervalUtils turns that weekly map and the current time into suggestions.
 */
using System;

using System.Collections.Generic;
using RALRALIO.Utils;
using System.Linq;

namespace RALRALIO.Controllers.PowerScheme.Worktime {
	public class ConstantWeeklyWorktimeSuggester : DowntimeSuggester {
		
		DailyInterval Interval { get; set; }
		
		public ConstantWeeklyWorktimeSuggester(DailyInterval i) {
			Interval = i;
		}
		
		/// <summary>
		/// Each call returns a new dictionary keyed by the five weekdays, all sharing the one
		/// stored interval, so weekends have no entry.
		/// </summary>
		public Dictionary<DayOfWeek, DailyInterval> ActiveDays() {
			return new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday }
			.Select(d => new KeyValuePair<DayOfWeek, DailyInterval>(d, Interval))
			.LoadDictionary();
		}

		public override IEnumerable<DowntimeSuggestion> AllNext(DateTime now) {
			// The false flag separates worktime suggestions from the lunch suggester, which passes
			// true.
			return DailyIntervalUtils.WeeklyRecurringSuggestions(now, this, false, ActiveDays());
		}
		
	}
}
