/*
 * Formats an exception together with facts about the running process and machine into a text
 * report, and supplies a delegate that uploads such a report as a file over FTPS. The upload
 * account is read once, when the class is first used, from the appSettings of the config file
 * beside this library's assembly. The delegate names each file from ComputerID plus the local date
 * and time.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using AlexPilotti.FTPS.Client;

namespace RALRALIO.Utils.ErrorReporting {
    public class ErrorReporter {
        // The error site's account is a setting of this library's .config file.
        private static KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(ErrorReporter).Assembly.Location).AppSettings.Settings;
        /// <summary>
        /// A missing key leaves the value null instead of throwing.
        /// </summary>
        private static string errorUser = settings["errorUser"]?.Value;
        private static string errorPassword = settings["errorPassword"]?.Value;
        private static string errorHost = "error.ralralio.example";


        /// <summary>
        /// Each otherInfo string goes on its own line after the fixed fields, so {"a","b"} adds
        /// "\na\nb"; a blank line then precedes the exception's full text.
        /// </summary>
        public static string ErrorMessage(Exception e, string ralralioVersion, bool userVisible = false, params string[] otherInfo) {
            string procName = "";
            // If the process lookup throws, the product line is left empty.
            try {
                procName = Process.GetCurrentProcess().ProcessName;
            } catch {
                // Workaround for https://github.com/mono/mono/issues/1139
            }

            return (userVisible ? "UserVisible exception" : "NonVisible exception") + "\nRALRALIO version: " + ralralioVersion + "\nproduct: " + procName +
                "\nOS: " + Environment.OSVersion + "\n64bit: " + Environment.Is64BitOperatingSystem + "\nEnvironment version: " + Environment.Version +
                otherInfo.Aggregate("", (acc, s) => acc + "\n" + s) + "\n\n" + e;
        }

        public static Func<string, bool> ErrorLogger() {
            // Any failure, from connecting to writing, is caught and reported only as false; true
            // comes after the file is flushed and the client disposed.
            return msg => {
                try {
                    using (FTPSClient client = new FTPSClient()) {
                        var ts = DateTime.Now;
                        // The control channel must be encrypted; encryption of the data channel is
                        // only requested.
                        client.Connect(errorHost, new NetworkCredential(errorUser, errorPassword), ESSLSupportMode.ControlChannelRequired |
                                ESSLSupportMode.DataChannelRequested);
                        string name = (ComputerID() + "_" + ts.ToShortDateString() + "_" + ts.ToShortTimeString()).Replace('/', '-').Replace(':', '-'); // a date with slashes names no folder, a time with colons no file
                        using (Stream putStream = client.PutFile(name))
                        using (StreamWriter sw = new StreamWriter(putStream)) {
                            sw.Write(msg);
                            sw.Flush();
                        }
                    }
                    return true;
                } catch {
                    return false;
                }
            };
        }

        /// <summary>
        /// Uses the hardware address of the first Ethernet interface that is up; with none, a new
        /// GUID is returned instead, so the ID then differs on every call.
        /// </summary>
        public static string ComputerID() {
            return NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
                    nic.OperationalStatus == OperationalStatus.Up).Select(nic => nic.GetPhysicalAddress().ToString()).DefaultIfEmpty(Guid.NewGuid().ToString()).First();
        }
    }
}
