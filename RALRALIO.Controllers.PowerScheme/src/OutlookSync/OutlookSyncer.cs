/*
 * Reads upcoming appointments from the local Outlook installation through COM interop.
 * NextAppointments creates an Outlook application object and gathers the appointment-type
 * subfolders of each top-level store through AppointmentFolders. Each folder's items are filtered
 * and sorted by the delegate from AppointmentsAfter, then merged by start time, and at most 100
 * are returned. AppointmentFolders finds no folders unless IsOutlookConfigured sees the expected
 * registry values. A COMException during NextAppointments yields an empty list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using RALRALIO.Utils;

namespace RALRALIO.Controllers.PowerScheme.OutlookSync
{
    using Outlook = Microsoft.Office.Interop.Outlook;
    using System.Linq;
    using System.Runtime.InteropServices;

    public class OutlookSyncer
    {
        public static TimeSpan CheckTime = TimeSpan.FromSeconds(3);
        private static OutlookSyncer singleton = new OutlookSyncer();

        public static IEnumerable<Outlook.AppointmentItem> NextAppointments(DateTime date)
        {
            // Create the Outlook application.
            try
            {
                Outlook.Application app = (Outlook.Application) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));

                var apptsByFolder =
                    AppointmentFolders(app)
                        .Select(AppointmentsAfter(date));

                // Starts from an empty sequence and folds each folder's appointments in with
                // Merge, using a start-time comparison; AppointmentsAfter has already sorted each
                // folder's items ascending by Start.
                var allAppts =
                    apptsByFolder.Aggregate(new List<Outlook.AppointmentItem>() as IEnumerable<Outlook.AppointmentItem>,
                                            //Folder Acc Items, Folder Items, Folder Acc Items
                                            (acc, appts) => acc.Merge(appts, 
                                                                      (appt1, appt2) => appt1.Start < appt2.Start));
                // ToArray forces enumeration while the application object is still held, before it
                // is released on the next line.
                var ret = allAppts.Take(100).ToArray();
                Marshal.ReleaseComObject(app);
                return ret;
            }
            catch (COMException)
            {
                return new List<Outlook.AppointmentItem>();
            }
        }

        private static List<Outlook.MAPIFolder> AppointmentFolders(Outlook.Application app)
        {
            var folders = new List<Outlook.MAPIFolder>();
            if (IsOutlookConfigured())
            foreach (Outlook.MAPIFolder primaryFolder in app.Session.Folders)
            {
                Outlook.Explorer explorer = null;
                try
                {
                    // The explorer is opened only to reach the store's CurrentFolder. Only its
                    // direct subfolders whose default item type is appointment are kept, and the
                    // finally block closes the explorer even if folder access throws.
                    explorer = primaryFolder.GetExplorer(Outlook.OlFolderDisplayMode.olFolderDisplayNormal);
                    if (explorer.CurrentFolder != null)
                    {
                        foreach (Outlook.MAPIFolder folder in explorer.CurrentFolder.Folders)
                        {
                            if (folder.DefaultItemType == Outlook.OlItemType.olAppointmentItem)
                                 folders.Add(folder);
                        }
                    }
                }
                finally
                {
                    if (explorer != null) explorer.Close();
                }
            }
            return folders;
        }

        private static Func<Outlook.MAPIFolder, IEnumerable<Outlook.AppointmentItem>> AppointmentsAfter(DateTime date)
        {
            return folder =>
                {
                    // Keeps items that end after date, compared to the minute, and whose Location
                    // is not empty. The Sort call then orders them ascending by Start, since its
                    // descending flag is false.
                    var items = folder.Items.Restrict("[End] > \'" + date.ToString("yyyy-MM-dd HH:mm") + "\' AND NOT [Location] = \'\'");
                    items.Sort("[Start]", false);
                    return items.Cast<Outlook.AppointmentItem>();
                };
        }

        private static bool IsOutlookConfigured()
        {
            var classesRoot = Registry.ClassesRoot;
            // Both registry checks must pass. A missing key, a missing value or a different string
            // makes the method return false.
            using(var currentVersionRegKey = classesRoot.OpenSubKey("Outlook.Application\\CurVer"))
            {
                if (currentVersionRegKey == null) return false;
                var versionRegVal = currentVersionRegKey.GetValue("");
                if (versionRegVal == null) return false;
                if (!versionRegVal.ToString().Equals("Outlook.Application.12")) return false;
            }


            var currentUserRoot = Registry.CurrentUser;
            using(var firstRunRegKey = currentUserRoot.OpenSubKey("Software\\Microsoft\\Office\\12.0\\Outlook"))
            {
                if(firstRunRegKey == null) return false;
                var firstRunRegVal = firstRunRegKey.GetValue("FirstRunDialog");
                if (firstRunRegVal == null) return false;
                if (!firstRunRegVal.ToString().Equals("False")) return false;
            }

            return true;

        }

        private OutlookSyncer()
        {
        }

        ~OutlookSyncer()
        {
            try
            {
                // At finalization, an Outlook application object is obtained and quit only when it
                // has no open explorer windows. A COMException from this is ignored.
                var app = (Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                if (app.Explorers.Count == 0) app.Quit();
                Marshal.ReleaseComObject(app);
            }
            catch (COMException)
            {
            }
        }
    }
}
