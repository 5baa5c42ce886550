/*
 * Suggests downtime from a weekly schedule. AllNext keeps only the weekdays whose Active flag is
 * set and passes their daily intervals to DailyIntervalUtils.WeeklyRecurringSuggestions, starting
 * from the given time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RALRALIO.Controllers.PowerScheme.OutlookSync;
using Microsoft.Office.Interop.Outlook;
using RALRALIO.Utils.PowerScheme;
using RALRALIO.Utils;

namespace RALRALIO.Controllers.PowerScheme.Worktime {
    public class VariableWeeklyWorktimeSuggester : DowntimeSuggester {
        Schedule schedule;

        public VariableWeeklyWorktimeSuggester(Schedule schedule) {
            this.schedule = schedule;
        }

        public Dictionary<DayOfWeek, DailyInterval> ActiveDays(Schedule schedule) {
            // Days that have an uptime but a false Active flag are dropped, so a week with no
            // active day yields an empty dictionary.
            return schedule.Weekly.Uptimes.Where(pair => schedule.Weekly.Active[pair.Key]).LoadDictionary();
        }

        public override IEnumerable<DowntimeSuggestion> AllNext(DateTime now) {

            return DailyIntervalUtils.WeeklyRecurringSuggestions(now, this, false, ActiveDays(schedule));
            
        }

    }
}
