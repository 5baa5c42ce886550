/*
 * Keeps the schedule as JSON text in one file under the machine-wide application data folder,
 * creating the folder and a default schedule on first use and deleting them on uninstall. The
 * static constructor fixes both paths once, and InitLocal is expected to run before the first load
 * or save. On Windows NT it adds write rights for the world SID, so other user accounts can
 * rewrite the shared file. Loads and saves take one lock, so within this process a read never
 * overlaps a write. A missing or unparsable file yields the default schedule; parse failures are
 * also reported through the error logger.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using RALRALIO.Controllers.PowerScheme.Worktime;
using System.IO;
using System.Linq;
using RALRALIO.Utils.ErrorReporting;
using RALRALIO.Utils.UpdateUtils;





namespace RALRALIO.Apps.Sandman.Client.LocalSandman
{
    public class LocalPersistence
    {
        public static String LocalPersistDir;
        public static String LocalPersistFile;
        /// <summary>
        /// Guards only LoadScheduleOrDefault and SaveSchedule within this process; other processes
        /// writing the same file are not coordinated by it.
        /// </summary>
        public static object locker;

        static LocalPersistence()
        {
            locker = new Object();
            LocalPersistDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RALRALIO");
            LocalPersistFile = Path.Combine(LocalPersistDir, "schedule.txt");
        }

        public static void InitLocal()
        {
            if (!Directory.Exists(LocalPersistDir))
            {
                Directory.CreateDirectory(LocalPersistDir);
                // Rights are added only when this call created the directory, so an existing
                // folder keeps its access list as it is.
                GrantDirectoryWriteAccess(LocalPersistDir);                
            }
            if (!File.Exists(LocalPersistFile))
            {
                // SaveSchedule is what creates the file, so the access grant has to come after it;
                // the grant reads the access list of an existing path.
                SaveSchedule(Schedule.DefaultSchedule());
                GrantFileWriteAccess(LocalPersistFile);
            }
        }

        /// <summary>
        /// Adds an Allow Write rule for the world SID to the file's current access list, keeping
        /// the rules already there; Program also uses it for its update-error flag file.
        /// </summary>
        public static void GrantFileWriteAccess(String filename)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return; // no Windows access lists
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var rule = new FileSystemAccessRule(sid,
                FileSystemRights.Write, AccessControlType.Allow);

            var fs = File.GetAccessControl(filename);
            fs.AddAccessRule(rule);
            File.SetAccessControl(filename, fs);            
        }

        private static void GrantDirectoryWriteAccess(String dirname)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return; // no Windows access lists
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var rule = new FileSystemAccessRule(sid,
                FileSystemRights.Write, AccessControlType.Allow);

            var fs = Directory.GetAccessControl(dirname);
            fs.AddAccessRule(rule);
            Directory.SetAccessControl(dirname, fs);
        }


        public static void RemovePersistence()
        {
            if (File.Exists(LocalPersistFile))
            {
                File.Delete(LocalPersistFile);
            }

            // The folder is removed only when it holds no files, since other files can share it;
            // GetFiles expects the folder to exist.
            if (!Directory.GetFiles(LocalPersistDir).Any())
            {
                Directory.Delete(LocalPersistDir);
            }
        }
        
        public static Schedule LoadScheduleOrDefault()
        {
            lock (locker)
            {
                // Declared outside the try so the catch can attach whatever was read to the error
                // report; it stays empty if the read itself failed.
                string text = "";
                if (File.Exists(LocalPersistFile))
                {
                    try
                    {
                        text = File.ReadAllText(LocalPersistFile);
                        return Schedule.FromJSON(Newtonsoft.Json.Linq.JObject.Parse(text));
                    }
                    catch (Exception e)
                    {
                        String details = ErrorReporter.ErrorMessage(e, UpdateDownloader.RunningVersion().ToString(), false, "text: " + text);
                        ErrorReporter.ErrorLogger()(details);
                        return Schedule.DefaultSchedule();
                    }
                }
                // A missing file gives the default schedule without logging anything.
                return Schedule.DefaultSchedule();
            }
        }

        public static void SaveSchedule(Schedule s)
        {
            lock (locker)
            {
                // Replaces the whole file with the schedule's JSON; any write exception goes to
                // the caller.
                File.WriteAllText(LocalPersistFile, s.ToJSON().ToString());
            }
        }
    }
}
