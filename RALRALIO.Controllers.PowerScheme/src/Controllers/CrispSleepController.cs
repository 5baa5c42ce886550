/*
 * Asks the user to hibernate once the earliest merged downtime has begun, and lets them push the
 * next prompt back. CheckState keeps its state in static fields. postponement is how far past the
 * downtime's start the next prompt waits, and asking holds off a second prompt while one is open.
 * Outside a downtime the offset is cleared, so each new downtime prompts from its start.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using RALRALIO.Utils;
using RALRALIO.Utils.GUI;
using RALRALIO.Utils.PowerScheme;
using Utils.MessageBoxExLib;

namespace RALRALIO.Controllers.PowerScheme.Controllers {
	public class CrispSleepController : SleepController {

		public static TimeSpan postponement = TimeSpan.Zero;
		public static TimeSpan checkInterval = TimeSpan.FromSeconds(60);
		
		public static bool asking = false;

		static CrispSleepController() {
			// A static member of this class does not start SleepController's own static setup.
			RuntimeHelpers.RunClassConstructor(typeof(SleepController).TypeHandle);
		}
		
		public static void CheckState(string headline, params DowntimeSuggester[] suggesters) {
			
			var now = DateTime.Now;
			// At least one suggester is needed, since an empty merge makes First throw.
			var suggestions = DowntimeSuggester.MergeSuggestions(suggesters, now);
			var suggestion = suggestions.First();	
			var isDowntime = suggestion.IsDownTime(now);
			if (!isDowntime) {
				postponement = TimeSpan.Zero;
				return;
			}
			if (now > suggestion.Start + postponement && !asking) {
				asking = true;
				var dlg = new SleepPopup(headline);
				var d = GUIUtils.WithTopmostFormDo(owner => dlg.ShowDialog(owner));
				if (d == DialogResult.OK) {
					Power.Hibernate();
					postponement = DateTime.Now - suggestion.Start + TimeSpan.FromMinutes(10);
				}		
				else			
					postponement = DateTime.Now - suggestion.Start + dlg.selectedPostponement;
				
				dlg.Dispose();
				asking = false;
			}
		}
				
		public static bool GetSleepResponse() {
			var timeout = 60;
			var msg = MessageBoxExManager.CreateMessageBox(null);
			msg.Text = "The cumputer will shut down in " + timeout + " seconds.";
			msg.Caption = "Shutting down";
			msg.AddButtons(MessageBoxButtons.OKCancel);
			msg.Icon = MessageBoxExIcon.Warning;
			msg.Timeout = timeout * 1000;
			msg.TimeoutResult = TimeoutResult.Timeout;
			var result = GUIUtils.WithTopmostFormDo(parent => msg.Show(parent));
			// OK and no answer within the 60 second timeout both count as yes.
			return result.Equals("Timeout") || result.Equals("Ok");
		}
	}
}
