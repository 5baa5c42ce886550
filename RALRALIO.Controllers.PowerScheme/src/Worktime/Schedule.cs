/*
 * Converts a power-on schedule between JSON and in-memory objects: a weekly table of per-day
 * on/off times and active flags, plus one weekly maintenance slot. Schedule.FromJSON picks a
 * parser from the version key; the current parser passes the "weekly" and "maintenance"
 * sub-objects to WeeklySchedule.FromJSON and MaintenanceSchedule.FromJSON. The weekly parser
 * groups flat properties such as "monpoweron" by their three-letter day prefix, then builds both
 * dictionaries from those groups. Each ToJSON writes the same key names back, and Schedule adds
 * the current version so its output is read by the version 1 path. Built-in defaults fill in
 * maintenance for legacy input and a whole schedule on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALRALIO.Utils;
using RALRALIO.Utils.DataStructures;
using Newtonsoft.Json.Linq;

namespace RALRALIO.Controllers.PowerScheme.Worktime {

    /// <summary>
    /// Per-day uptime intervals and on/off flags, keyed by DayOfWeek; the two dictionaries are
    /// filled from the same day groups when parsed from JSON.
    /// </summary>
    public class WeeklySchedule {
        public ImmutableDictionary<DayOfWeek, DailyInterval> Uptimes { get; private set; }
        public ImmutableDictionary<DayOfWeek, bool> Active { get; private set; }

        public WeeklySchedule(ImmutableDictionary<DayOfWeek, DailyInterval> uptimes, ImmutableDictionary<DayOfWeek, bool> active) {
            this.Uptimes = uptimes;
            this.Active = active;
        }

        /// <summary>
        /// Both dictionaries are built from the same grouping, so a day appears in both or neither;
        /// a day group lacking "active", "poweron" or "poweroff" makes LINQ First throw
        /// InvalidOperationException.
        /// </summary>
        public static WeeklySchedule FromJSON(JObject weeklySchedule) {
            var groups = GroupByDay(weeklySchedule);
            var days = ParseUptimes(groups);
            var activity = ParseActive(groups);
            return new WeeklySchedule(days, activity);
        }

        public JObject ToJSON() {
            var alist = new JObject();
            
            // Keys are rebuilt as day prefix plus suffix, e.g. Monday with an 08:00 start gives
            // "monpoweron": "08:00:00", the shape GroupByDay splits apart again.
            var activity = Active.Select(pair => new JProperty(dayFromPrefix.Backward(pair.Key) + "active", new JValue(pair.Value)));
            var upstarts = Uptimes.Select(pair => new JProperty(dayFromPrefix.Backward(pair.Key) + "poweron", new JValue(pair.Value.Start.ToString())));
            var upends = Uptimes.Select(pair => new JProperty(dayFromPrefix.Backward(pair.Key) + "poweroff", new JValue(pair.Value.End.ToString())));

            activity.Append(upstarts).Append(upends).ForEach(prop => {
                alist.Add(prop);
            });

            return alist;
        }

        /// <summary>
        /// Splits each property name after three characters: "tuepoweroff" groups under Tuesday as
        /// a property named "poweroff" with the same value. GroupBy merges all properties of one
        /// day into a single group, and a name shorter than three characters makes Substring throw.
        /// </summary>
        private static IEnumerable<IGrouping<DayOfWeek, JProperty>> GroupByDay(JObject schedule) {
            return schedule.Properties().GroupBy(prop => dayFromPrefix.Forward(prop.Name.Substring(0, 3)), prop => new JProperty(prop.Name.Substring(3), prop.Value));
        }

        private static ImmutableDictionary<DayOfWeek, bool> ParseActive(IEnumerable<IGrouping<DayOfWeek, JProperty>> groups) {
            Func<IEnumerable<JProperty>, bool> TakeActive = (IEnumerable<JProperty> props) => {
                // Value<bool> converts the JSON token, so a day's flag must be a
                // boolean-compatible value.
                return props.First(prop => prop.Name.Equals("active")).Value.Value<bool>();
            };
            return groups.Aggregate(new ImmutableDictionary<DayOfWeek, bool>(), (acc, group) => {
                return acc.Insert(group.Key, TakeActive(group));
            });
        }

        /// <summary>
        /// Parses the "poweron" and "poweroff" strings with TimeSpan.Parse, e.g. "08:00:00" and
        /// "16:30:00" give an 08:00–16:30 interval; strings TimeSpan cannot read throw
        /// FormatException.
        /// </summary>
        private static ImmutableDictionary<DayOfWeek, DailyInterval> ParseUptimes(IEnumerable<IGrouping<DayOfWeek, JProperty>> groups) {
            Func<IEnumerable<JProperty>, DailyInterval> TakeUptime = (IEnumerable<JProperty> props) => {
                var start = props.First(prop => prop.Name.Equals("poweron")).Value.ToString();
                var end = props.First(prop => prop.Name.Equals("poweroff")).Value.ToString();
                return new DailyInterval(TimeSpan.Parse(start), TimeSpan.Parse(end));
            };
            return groups.Aggregate(new ImmutableDictionary<DayOfWeek, DailyInterval>(), (acc, group) => {
                return acc.Insert(group.Key, TakeUptime(group));
            });
        }

        /// <summary>
        /// Maps three-letter prefixes to days; Forward is used when reading keys and Backward when
        /// writing them, so both directions must stay one-to-one.
        /// </summary>
        private static Bijection<String, DayOfWeek> dayFromPrefix = new Bijection<string, DayOfWeek>()
                .AddForward("mon", DayOfWeek.Monday)
                .AddForward("tue", DayOfWeek.Tuesday)
                .AddForward("wed", DayOfWeek.Wednesday)
                .AddForward("thu", DayOfWeek.Thursday)
                .AddForward("fri", DayOfWeek.Friday)
                .AddForward("sat", DayOfWeek.Saturday)
                .AddForward("sun", DayOfWeek.Sunday);

    }


    /// <summary>
    /// One weekly maintenance slot: a day, a time of day and whether it is enabled.
    /// </summary>
    public class MaintenanceSchedule {
        public DayOfWeek Day { get; private set; }
        public TimeSpan Time { get; private set; }
        public bool Active { get; private set; }

        public MaintenanceSchedule(DayOfWeek day, TimeSpan time, bool active) {
            this.Day = day;
            this.Time = time;
            this.Active = active;
        }

        /// <summary>
        /// Reads the three fixed keys from the object; a missing key yields a null token from the
        /// indexer, so ToString or Value on it fails rather than falling back to a default.
        /// </summary>
        public static MaintenanceSchedule FromJSON(JObject maintenanceSchedule) {
            var day = dayToPrefix.Backward(maintenanceSchedule["maintenanceday"].ToString());
            var time = TimeSpan.Parse(maintenanceSchedule["maintenancetime"].ToString());
            var active = maintenanceSchedule["maintenanceactive"].Value<bool>();
            return new MaintenanceSchedule(day, time, active);
        }

        public JObject ToJSON() {
            var alist = new JObject();
            // Stores the day as its three-letter prefix, e.g. Sunday becomes "sun", which FromJSON
            // maps back with Backward.
            alist.Add(new JProperty("maintenanceday", new JValue(dayToPrefix.Forward(this.Day))));
            alist.Add(new JProperty("maintenancetime", new JValue(this.Time.ToString())));
            alist.Add(new JProperty("maintenanceactive", new JValue(this.Active)));
            return alist;
        }

        /// <summary>
        /// Same day/prefix pairs as in WeeklySchedule but with the directions swapped, so Forward
        /// goes from day to prefix here.
        /// </summary>
        private static Bijection<DayOfWeek, String> dayToPrefix = new Bijection<DayOfWeek, string>()
                .AddForward(DayOfWeek.Monday, "mon")
                .AddForward(DayOfWeek.Tuesday, "tue")
                .AddForward(DayOfWeek.Wednesday, "wed")
                .AddForward(DayOfWeek.Thursday, "thu")
                .AddForward(DayOfWeek.Friday, "fri")
                .AddForward(DayOfWeek.Saturday, "sat")
                .AddForward(DayOfWeek.Sunday, "sun");

    }

    /// <summary>
    /// Top-level schedule that owns the versioned JSON format and the built-in defaults.
    /// </summary>
    public class Schedule {


        public WeeklySchedule Weekly { get; private set; }
        public MaintenanceSchedule Maintenance { get; private set; }

        public Schedule(WeeklySchedule weekly, MaintenanceSchedule maintenance) {
            this.Weekly = weekly;
            this.Maintenance = maintenance;
        }


        /// <summary>
        /// A missing version key marks the legacy format; any version other than 1 throws with the
        /// whole JSON text in the message.
        /// </summary>
        public static Schedule FromJSON(JObject schedule) {
            if (schedule[VERSION_KEY] == null) {
                return ParseVersion000(schedule);
            }

            switch (schedule[VERSION_KEY].Value<int>()) {
                case 1: return ParseVersion001(schedule);
                default: throw new Exception("Cannot parse JSON schedule: \n\n" + schedule);
            }
        }

        /// <summary>
        /// Always writes VERSION under VERSION_KEY, so a saved schedule goes through
        /// ParseVersion001 when read back.
        /// </summary>
        public JObject ToJSON() {
            var alist = new JObject();
            alist.Add(new JProperty("weekly", Weekly.ToJSON()));
            alist.Add(new JProperty("maintenance", Maintenance.ToJSON()));
            alist.Add(new JProperty(VERSION_KEY, new JValue(VERSION)));
            return alist;
        }


        /// <summary>
        /// Both "weekly" and "maintenance" must be present; a missing one gives a null token and
        /// the parse fails.
        /// </summary>
        private static Schedule ParseVersion001(JObject schedule) {
            var weekly = WeeklySchedule.FromJSON(schedule["weekly"].Value<JObject>());
            var maintenance = MaintenanceSchedule.FromJSON(schedule["maintenance"].Value<JObject>());
            return new Schedule(weekly, maintenance);
        }

        /// <summary>
        /// Legacy input has no maintenance data, so the default (Sunday 20:00, disabled) is used.
        /// The weekly part may be either nested under "weekly" or laid out flat at the root; in the
        /// flat case every root property must carry a day prefix.
        /// </summary>
        private static Schedule ParseVersion000(JObject schedule) {
            if (schedule["weekly"] == null) {
                return new Schedule(WeeklySchedule.FromJSON(schedule), DefaultMaintenanceSchedule());
            } else {
                return new Schedule(WeeklySchedule.FromJSON(schedule["weekly"].Value<JObject>()), DefaultMaintenanceSchedule());
            }
        }


        /// <summary>
        /// Mon–Fri are active and the weekend inactive, yet every day still gets the 08:00–16:30
        /// interval, so enabling a weekend day later has a time to use.
        /// </summary>
        public static Schedule DefaultSchedule() {
            return new Schedule(DefaultWeeklySchedule(), DefaultMaintenanceSchedule());
        }

        private static WeeklySchedule DefaultWeeklySchedule() {
            return new WeeklySchedule(DefaultWorktimes(), DefaultActiveDays());
        }

        private static MaintenanceSchedule DefaultMaintenanceSchedule() {
            return new MaintenanceSchedule(DayOfWeek.Sunday, TimeSpan.FromHours(20), false);
        }


        private static DailyInterval StandardWorktime() {
            return new DailyInterval(new TimeSpan(8, 0, 0), new TimeSpan(16, 30, 0));
        }

        /// <summary>
        /// Insert returns the updated dictionary, so each result is reassigned to schedule.
        /// </summary>
        private static ImmutableDictionary<DayOfWeek, DailyInterval> DefaultWorktimes() {
            var schedule = new ImmutableDictionary<DayOfWeek, DailyInterval>();
            var standard = StandardWorktime();
            schedule = schedule.Insert(DayOfWeek.Monday, standard);
            schedule = schedule.Insert(DayOfWeek.Tuesday, standard);
            schedule = schedule.Insert(DayOfWeek.Wednesday, standard);
            schedule = schedule.Insert(DayOfWeek.Thursday, standard);
            schedule = schedule.Insert(DayOfWeek.Friday, standard);
            schedule = schedule.Insert(DayOfWeek.Saturday, standard);
            schedule = schedule.Insert(DayOfWeek.Sunday, standard);
            return schedule;
        }

        private static ImmutableDictionary<DayOfWeek, bool> DefaultActiveDays() {
            var activity = new ImmutableDictionary<DayOfWeek, bool>();
            activity = activity.Insert(DayOfWeek.Monday, true);
            activity = activity.Insert(DayOfWeek.Tuesday, true);
            activity = activity.Insert(DayOfWeek.Wednesday, true);
            activity = activity.Insert(DayOfWeek.Thursday, true);
            activity = activity.Insert(DayOfWeek.Friday, true);
            activity = activity.Insert(DayOfWeek.Saturday, false);
            activity = activity.Insert(DayOfWeek.Sunday, false);
            return activity;
        }

        /// <summary>
        /// VERSION_KEY names the JSON property that Schedule.FromJSON reads to choose a parser, and
        /// VERSION is the number ToJSON writes there; raising VERSION needs a matching case in
        /// FromJSON.
        /// </summary>
        private static string VERSION_KEY = "version";
        public static int VERSION = 1;

    }
}
