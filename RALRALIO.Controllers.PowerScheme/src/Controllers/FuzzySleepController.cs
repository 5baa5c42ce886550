/*
 * Hibernates the machine when the user stays idle during a downtime, asking first and lengthening
 * the idle limit after each refusal. CheckState drives a small state machine on checksIdle and
 * idleTime. It arms checking when the merged downtime, shifted by the current limit, holds, and
 * disarms it when that stops. Otherwise it compares the time since the last input, read through
 * GetLastInputInfo, with the limit. IdleCheckStart reports each new limit.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RALRALIO.Utils;
using RALRALIO.Utils.GUI;
using RALRALIO.Utils.PowerScheme;
using Utils.MessageBoxExLib;
using System.Collections.Generic;

namespace RALRALIO.Controllers.PowerScheme.Controllers {

	public class FuzzySleepController : SleepController {

		public static TimeSpan checkInterval = TimeSpan.FromSeconds(60);

		public static TimeSpan initialIdleTime = TimeSpan.FromMinutes(3);
		public static TimeSpan firstPostponeIdleTime = TimeSpan.FromMinutes(10);
		public static TimeSpan secondPostponeIdleTime = TimeSpan.FromMinutes(30);

		public delegate void IdleCheckStartHandler(TimeSpan idleTimeUntilSleep);

		public static event IdleCheckStartHandler IdleCheckStart;

		public static bool checksIdle = false;
		public static TimeSpan idleTime;

		/// <summary>
		/// Maps each limit to the one used after a refusal: 3 to 10 to 30 minutes, with 30 staying
		/// at 30. Static fields initialize in textual order, so the limits exist before this table,
		/// and equal limits would give duplicate keys and throw.
		/// </summary>
		public static Dictionary<TimeSpan, TimeSpan> newIdleTimes = new Dictionary<TimeSpan, TimeSpan>
		{
			{ initialIdleTime, firstPostponeIdleTime },
			{ firstPostponeIdleTime, secondPostponeIdleTime },
			{ secondPostponeIdleTime, secondPostponeIdleTime },
		};

		[StructLayout(LayoutKind.Sequential)]
		private struct LASTINPUTINFO
		{
			[MarshalAs(UnmanagedType.U4)]
			public UInt32 cbSize;
			[MarshalAs(UnmanagedType.U4)]
			public UInt32 dwTime;

			public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
		}

		[DllImport("user32.dll")]
		static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

		static FuzzySleepController()
		{
			// An empty handler keeps IdleCheckStart non-null, so CheckState raises it without a
			// null check.
			IdleCheckStart += _ => { };
			// A static member of this class does not start SleepController's own static setup.
			RuntimeHelpers.RunClassConstructor(typeof(SleepController).TypeHandle);
		}

		public static void CheckState(params DowntimeSuggester[] suggesters) {

			var now = DateTime.Now;
			var suggestions = DowntimeSuggester.MergeSuggestions(suggesters, now);
			var suggestion = suggestions.First();
			// idleTime is zero before the first arming and afterwards keeps the last limit, which
			// sets the shift here.
			var isIdleDowntime = suggestion.MoveBy(-idleTime).IsDownTime(now);

			if (!checksIdle && !isIdleDowntime)
				return;
			if (!checksIdle && isIdleDowntime)
			{
				idleTime = initialIdleTime;
				checksIdle = true;
				IdleCheckStart(idleTime);
				// Arming returns without an idle check, so the first check comes on the next call.
				return;
			}
			if (checksIdle && !isIdleDowntime)
			{
				checksIdle = false;
				return;
			}

			// Example: with a 3 minute limit, 4 minutes without input brings the prompt, and a
			// refusal raises the limit to 10 minutes.
			if (IsIdleFor(idleTime))
				if (GetSleepResponse())
				{
					Power.Hibernate();
					return;
				}
				else
				{
					idleTime = newIdleTimes[idleTime];
					IdleCheckStart(idleTime);
					return;
				}

			return;
		}

		public static bool IsIdleFor(TimeSpan time)
		{
			long elapsedMilliSeconds;
			MillisSinceInput(out elapsedMilliSeconds);
			var elapsedTime = TimeSpan.FromMilliseconds(elapsedMilliSeconds);

			// A failed GetLastInputInfo call gives zero elapsed time, so this is then false for
			// any non-negative limit.
			return elapsedTime > time;
		}

		/// <summary>
		/// Checks how long is idle time since input
		/// </summary>
		/// <param name="millis">Idle time in millisconds</param>
		/// <returns>Returns true in success, otherwise false</returns>
		public static bool MillisSinceInput(out long millis)
		{
			bool success;
			var lastInputInfo = new LASTINPUTINFO();
			// GetLastInputInfo needs cbSize set to the struct's size, 8 bytes, before the call.
			lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
			lastInputInfo.dwTime = 0;

			success = GetLastInputInfo(ref lastInputInfo);
			if (success)
			{
				var trackedTime = lastInputInfo.dwTime;
				var tickCount = Environment.TickCount;
				// The tracked tick count is cast to int, as Environment.TickCount is, before
				// subtracting, so the difference stays right across the roughly 49.7 day tick wrap.
				millis = tickCount - ((int)trackedTime);
			}
			else { millis = 0; }

			return success;
		}

		public static bool GetSleepResponse()
		{
			var timeout = 60;
			var msg = MessageBoxExManager.CreateMessageBox(null);
			msg.Text = "The cumputer will shut down in " + timeout + " seconds.";
			msg.Caption = "Shutting down";
			msg.AddButtons(MessageBoxButtons.OKCancel);
			msg.Icon = MessageBoxExIcon.Warning;
			msg.Timeout = timeout * 1000;
			msg.TimeoutResult = TimeoutResult.Timeout;
			var result = GUIUtils.WithTopmostFormDo(parent => msg.Show(parent));
			return result.Equals("Timeout") || result.Equals("Ok");
		}
	}
}
