/*
 * Runs in the application: ShouldUpdate compares the highest downloaded zip with version.txt,
 * TryDownloadUpdates asks the service's remote object to check and download, and UpdateAndRestart
 * launches Restarter.exe with this process's id, executable path and arguments.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Security.Cryptography;
using System.IO;

namespace RALRALIO.Utils.UpdateUtils {
	/// <summary>
	/// Please don't change these without care. These are the user APPLICATION methods
	/// </summary>
	public class UpdateeUtils {
		public static TimeSpan CheckUpdatesDownloadedInterval = TimeSpan.FromMinutes(5);
		public static TimeSpan CheckUpdatesAvailableForDownloadInterval = TimeSpan.FromHours(.5);
		
		public static void UpdateAndRestart() {
            Process thisProcess = Process.GetCurrentProcess();
            string ralralioArgs = string.Join( " ", Environment.GetCommandLineArgs().Skip( 1 ) );
			string dir = UpdateDownloader.AppFolder;
			string executable = Path.Combine( dir, thisProcess.ProcessName ) + ".exe";
			int pid = thisProcess.Id;
            ProcessStartInfo pi = new ProcessStartInfo( Path.Combine( dir, "Restarter.exe" ) );
            // For process id 4120 named App with arguments -a -b this gives 4120
            // "<AppFolder>\App.exe" "-a -b"; arguments are joined with single spaces, so any
            // containing spaces lose their boundaries.
            pi.Arguments = pid + " \"" + executable +  "\" \"" + ralralioArgs + "\"";
            pi.CreateNoWindow = true;
            pi.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start( pi );
		}


		/// <summary>
		/// This is the one and only ShouldUpdate function.
		/// Returns true when a downloaded update is newer than the running version.
		/// </summary>
		/// <returns></returns>
		public static bool ShouldUpdate() {
            try {
                // Any exception, such as a missing Updates folder, is logged and treated as no
                // update.
                return UpdateDownloader.RunningUpdatedVersion();
            }
            catch ( Exception e ) {
                UpdateLogger.Log("ShouldUpdate got exception: " + e.ToString(), EventLogEntryType.Error );
                return false;
            }
        }

		public static void TryDownloadUpdates( Func<String, bool> exlogger, Func<Exception, String> toMessage, string user, string pw ) {
			// GetObject only builds a proxy; an unreachable service fails on the CheckForUpdate
			// call, and that or any download error goes through toMessage to exlogger.
			try {
				((RemoteUpdater)Activator.GetObject( typeof( RemoteUpdater ), RemoteUpdater.CONNECTION )).CheckForUpdate(user, pw) ;
			}
			catch( Exception e ) {
				exlogger( toMessage( e ) );
			}
		}

	}
}
