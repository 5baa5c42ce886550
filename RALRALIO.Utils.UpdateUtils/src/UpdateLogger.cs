/*
 * Wraps one shared event log handle that writes under a fixed source in the Application log; every
 * method swallows its own exceptions, so logging never breaks a caller.
 */
namespace RALRALIO.Utils.UpdateUtils {
    using System;
    using System.Diagnostics;
    using Ionic.Zip;
    using System.Runtime.Remoting.Channels.Tcp;
    using System.Runtime.Remoting.Channels;
    using AlexPilotti.FTPS.Client;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Remoting;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    public class UpdateLogger {
        static string source = "RALRALIO Updater Service";
        static string logName = "Application";
        static EventLog log;

        static UpdateLogger() {
            InitLog();
        }

        public static void InitLog() {
            try {
                // Only attaches when the source is already registered; otherwise log stays null
                // until CreateLog registers the source, as the installer does.
                if( EventLog.SourceExists( source ) ) {
                    log = new EventLog( logName );
                    log.Source = source;
                }
            }
            catch {
            }
        }

        public static void CreateLog() {
            try {
                if( !EventLog.SourceExists( source ) ) {
                    EventLog.CreateEventSource( source, logName );
                }
                InitLog();
            }
            catch {
            }
        }

        public static void RemoveLog() {
            try {
                if( EventLog.SourceExists( source ) ) {
                    EventLog.DeleteEventSource( source );
                }
            }
            catch {
            }
        }

        /// <summary>
        /// A no-op while log is null, so messages written before the source exists are dropped.
        /// </summary>
        public static void Log( String msg, EventLogEntryType type ) {
            try {
                if( log != null ) {
                    log.WriteEntry( msg, type );
                }
            }
            catch {
            }
        }

    }
}
