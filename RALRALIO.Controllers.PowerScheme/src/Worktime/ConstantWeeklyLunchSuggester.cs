/*
 * Suggests lunch downtimes. The one daily interval given at construction applies to each weekday,
 * and DailyIntervalUtils expands that weekly map into suggestions.
 */
using System;

using System.Collections.Generic;
using RALRALIO.Utils;
using System.Linq;

namespace RALRALIO.Controllers.PowerScheme.Worktime {
	public class ConstantWeeklyLunchSuggester : DowntimeSuggester {
		
		DailyInterval Interval { get; set; }
		
		public ConstantWeeklyLunchSuggester(DailyInterval interval){
			Interval = interval;
		}
		
		public override IEnumerable<DowntimeSuggestion> AllNext(DateTime now) {
			// The true flag marks these as lunch suggestions.
			return DailyIntervalUtils.WeeklyRecurringSuggestions(now, this, true, ActiveDays());
		}
		
		/// <summary>
		/// Builds a new dictionary on every call that maps Monday through Friday to the one stored
		/// interval; Saturday and Sunday get no entry.
		/// </summary>
		public Dictionary<DayOfWeek, DailyInterval> ActiveDays() {
			return new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday }
			.Select(d => new KeyValuePair<DayOfWeek, DailyInterval>(d, Interval))
			.LoadDictionary();
		}
	}
}
