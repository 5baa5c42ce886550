/*
 * Holds a weekly schedule of intervals in start order, with the gaps between them as holes. Add
 * accepts only an interval that fits a hole and returns a new schedule, leaving the old one
 * unchanged.
 */
using System;
using RALRALIO.Utils;
using RALRALIO.Utils.GUI;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using RALRALIO.Utils.PowerScheme;
using Newtonsoft.Json;

namespace RALRALIO.Controllers.PowerScheme.Worktime {
	public class LiberalSchedule {

		public IEnumerable<WeekInterval> intervals { get; private set; }

		public LiberalSchedule() {
			intervals = new List<WeekInterval>();
		}
			
		private LiberalSchedule (IEnumerable<WeekInterval> intervals) {			
			this.intervals = intervals;
		}

		public IEnumerable<WeekInterval> Holes() {
			if (intervals.IsEmpty())
				return new List<WeekInterval> { new WeekInterval(TimeOfWeek.Min, TimeOfWeek.Max) } ;
			// Each interval's end pairs with the next one's start, and the last wraps round to the
			// first, so the hole across the week boundary counts.
			return
				intervals.Zip(
					intervals.Tail().FollowedBy(intervals.First()),
					(i1, i2) => new WeekInterval(i1.End, i2.Start));
		}
		
		public bool CanAdd(WeekInterval addee) {
			return Holes().Any(hole => addee.FitsIn(hole));
		}
		
		// Adds interval i if i fits into the holes
		public LiberalSchedule Add(WeekInterval addee) {
			if (!CanAdd(addee))
				throw new ArgumentException("cannot add " + addee.ToString() + " to this schedule: " + ToString());
			// Example: with Mon 9 to 17 and Wed 9 to 17, adding Tue 9 to 17 puts Mon before it, as
			// Mon ends before Tue 9, and Wed after it.
			var intervalsBeforeHole =
				intervals.TakeWhile(
					i => !(i.End > addee.Start));
			var intervalsAfterHole = intervals.Skip(intervalsBeforeHole.Count());
			return new LiberalSchedule(
				intervalsBeforeHole.FollowedBy(addee).Append(intervalsAfterHole));
		}
					
		public override string ToString() {
			return
				"{LiberalSchedule [" +
				intervals.Select(i => i.ToString()).Aggregate("", (acc, s) => acc + ", " + s) +
				"]}";
		}
	}

}
