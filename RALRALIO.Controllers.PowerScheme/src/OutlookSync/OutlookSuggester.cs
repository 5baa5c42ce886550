using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using RALRALIO.Utils.PowerScheme;

namespace RALRALIO.Controllers.PowerScheme.OutlookSync {
    /// <summary>
    /// DowntimeSuggester that suggests downtime intervals that match outlook appointments.
    /// </summary>
    public class OutlookSuggester : DowntimeSuggester {

        IEnumerable<AppointmentItem> appointments;

        public OutlookSuggester(IEnumerable<AppointmentItem> appointments) {
            this.appointments = appointments;
        }

        public override IEnumerable<DowntimeSuggestion> AllNext(DateTime now) {
            // One suggestion per appointment, spanning its start and end; the now argument is
            // ignored, so filtering by time happens when the list is built.
            return appointments.Select(appt => new DowntimeSuggestion(appt.Start, appt.End, this ));


        }

        /// <summary>
        /// Constructs a suggester from the Outlook appointments following the given time.
        /// </summary>
        public static OutlookSuggester MkSuggester(DateTime now) {

            // The appointment list is fetched once here and not refreshed by later AllNext calls.
            return new OutlookSuggester(OutlookSyncer.NextAppointments(now));
        }

        /// <summary>
        /// Constructs a schedule that will never return a suggestion.
        /// </summary>
        public static OutlookSuggester MkNeverSuggester() {
            // An empty appointment list makes AllNext yield nothing.
            return new OutlookSuggester(new List<AppointmentItem>());
        }
    }
}
