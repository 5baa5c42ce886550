/*
 * A console entry point that takes a process id, an executable path and an argument string, blocks
 * until that process has exited, asks a remoting proxy for the updater to run the updates, then
 * starts the executable again. Any exception along the way is written to the event log as an error
 * and turned into exit code 1; success returns 0. Log, CreateLog and RemoveLog share the static
 * source name and discard every exception of their own, so a logging failure never stops or fails
 * the restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using RALRALIO.Utils.UpdateUtils;

namespace RALRALIO.Apps.Sandman.Client.Restarter
{
    /// <summary>
    /// Started by UpdateeUtils.UpdateAndRestart as: Restarter.exe pid "executable" "arguments".
    /// Waits for that process to end, has the updater service apply the downloaded update, and
    /// starts the program again from the product folder.
    /// </summary>
    public class Restarter
    {
        static string source = "RALRALIO Restarter";
        static string logName = "Application";

        public static int Main(string[] args)
        {
            try
            {
                // Missing or malformed arguments throw here, as IndexOutOfRangeException or
                // FormatException, and end in exit code 1 through the catch below.
                int pid = int.Parse(args[0]);
                string executable = args[1];
                string arguments = args[2];

                Log("Waiting for process " + pid + " to end", EventLogEntryType.Information);
                // Waits with no timeout, so if the process never ends, the restarter never goes on
                // to the update.
                WaitForExit(pid);

                Log("Asking the updater service to execute the updates", EventLogEntryType.Information);
                ((RemoteUpdater)Activator.GetObject(typeof(RemoteUpdater), RemoteUpdater.CONNECTION)).ExecuteUpdates();

                Log("Starting " + executable + " " + arguments, EventLogEntryType.Information);
                var start = new ProcessStartInfo(executable, arguments);
                // The restarted program runs with its own folder as working directory, so relative
                // paths inside it resolve there.
                start.WorkingDirectory = Path.GetDirectoryName(executable);
                // With the shell off, the file is started directly as an executable, not opened
                // through a file association.
                start.UseShellExecute = false;
                Process.Start(start);
                return 0;
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
                return 1;
            }
        }

        private static void WaitForExit(int pid)
        {
            try
            {
                Process.GetProcessById(pid).WaitForExit();
            }
            catch (ArgumentException)
            {
                // the process has already ended
            }
        }

        public static void CreateLog()
        {
            try
            {
                // SourceExists and CreateEventSource can throw without administrator rights; the
                // empty catch then leaves the source unregistered.
                if (!EventLog.SourceExists(source))
                    EventLog.CreateEventSource(source, logName);
            }
            catch
            {
            }
        }

        public static void RemoveLog()
        {
            try
            {
                if (EventLog.SourceExists(source))
                    EventLog.DeleteEventSource(source);
            }
            catch
            {
            }
        }

        private static void Log(string msg, EventLogEntryType type)
        {
            try
            {
                EventLog.WriteEntry(source, msg, type);
            }
            catch
            {
            }
        }
    }
}
