/*
 * Builds time-ordered downtime suggestions for each suggester and folds those of several
 * suggesters into one sequence. Suggestions pads a suggester's own list with Never suggestions and
 * drops leading ones already over. MergeSuggestions folds each suggester's sequence into an
 * accumulator, starting empty.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RALRALIO.Utils.PowerScheme;
using System.Collections.Generic;
using System.Linq;
using RALRALIO.Utils;
using Newtonsoft.Json;

namespace RALRALIO.Controllers.PowerScheme {
	public abstract class DowntimeSuggester {
		
		public abstract IEnumerable<DowntimeSuggestion> AllNext(DateTime now);
		
		private IEnumerable<DowntimeSuggestion> Nevers(DowntimeSuggester s) { return new List<DowntimeSuggestion> { DowntimeSuggestion.Never(s) }.Cycle(); }
		
		public IEnumerable<DowntimeSuggestion> Suggestions(DateTime now) {
			// SkipWhile stops at the first suggestion not yet ended, so a later ended one is
			// dropped only if AllNext yields in time order.
			return AllNext(now).Append(Nevers(this))
				.SkipWhile(ds => ds.End < now);
		}
		
		public static IEnumerable<DowntimeSuggestion> MergeSuggestions(IEnumerable<DowntimeSuggester> suggesters, DateTime now) {
			Func<DowntimeSuggestion, DowntimeSuggestion, bool> selectFirst = (s1, s2) => s1.Start < s2.Start;
			Func<DowntimeSuggestion, DowntimeSuggestion, DowntimeSuggestion> combine = (s1, s2) => 
				new DowntimeSuggestion(s1.Start, s1.End > s2.End ? s1.End : s2.End, s1.Suggester);
			// Example: 22:00 to 23:00 and 22:30 to 07:00 overlap, so combine gives 22:00 to 07:00
			// with the first one's suggester.
			Func<DowntimeSuggestion, DowntimeSuggestion, bool> doCombine = (s1, s2) => s1.End > s2.Start;
			return suggesters.Select(s => s.Suggestions(now))
				.Aggregate(new List<DowntimeSuggestion>() as IEnumerable<DowntimeSuggestion>, (acc, ss) => 
				           acc.Combine(ss, selectFirst, combine, doCombine));
		}
	}
}
