/*
 * Keeps one system wake timer aimed at the earliest merged downtime suggestion, using static state
 * that every method changes only under the shared lock. SetWakeTime merges the suggestions,
 * subtracts wakeBeforeTime from the first one's End, and re-arms the timer when needed. StartTest
 * hibernates with a one-minute wake and then restores oldWake. DisableWake resets to InitialWake,
 * so the next SetWakeTime always re-arms.
 */
using System;
using System.Linq;
using RALRALIO.Utils.PowerScheme;
using RALRALIO.Controllers.PowerScheme.Worktime;

namespace RALRALIO.Controllers.PowerScheme.Controllers {
    public class WakeController {

        public static TimeSpan wakeBeforeTime = TimeSpan.Zero;
        public static TimeSpan CheckInterval = TimeSpan.FromSeconds(60);
        public static DateTime InitialWake = DateTime.MinValue;
        public static DateTime oldWake = InitialWake;
        public static IntPtr wakeTimer = IntPtr.Zero;
        public static Object locker = new Object();

        public static void SetWakeTime(params DowntimeSuggester[] suggesters) {
            lock (locker) {
                DateTime now = DateTime.Now;

                var nextSugg = DowntimeSuggester.MergeSuggestions(suggesters, now);

                var newWake = nextSugg.First().End - wakeBeforeTime;
                // Re-arms on a new target, or once the stored wake has passed: with oldWake 07:00
                // and now 08:00, an unchanged 07:00 still re-arms.
                if (now > oldWake || newWake != oldWake) {
                    Power.CancelWaitableTimer(wakeTimer);
                    wakeTimer = Power.SetWakeAt(newWake);
                    oldWake = newWake;
                }

            } 
        }
        
        public static void StartTest() {
            lock (locker) {
                Power.CancelWaitableTimer(wakeTimer);
                wakeTimer = Power.SetWakeAt(DateTime.Now + TimeSpan.FromMinutes(1));
                Power.Hibernate();
                Power.CancelWaitableTimer(wakeTimer);
                wakeTimer = Power.SetWakeAt(oldWake);
            }
        }

        public static void DisableWake() {
            lock (locker) {
                if (wakeTimer != IntPtr.Zero)
                    Power.CancelWaitableTimer(wakeTimer);

                wakeTimer = IntPtr.Zero;
                // Returning to InitialWake makes the next SetWakeTime re-arm whatever it computes.
                oldWake = InitialWake;
            }
        }
    }




}
