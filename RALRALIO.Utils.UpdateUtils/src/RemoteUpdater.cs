/*
 * Runs inside the update service as a remotable object that the application reaches at the
 * CONNECTION address, over the channel RegisterChannelToUpdateService opens. CheckForUpdate asks
 * UpdateDownloader whether the FTPS site holds a newer version-named zip than the Updates folder
 * and downloads it if so. ExecuteUpdates then unpacks the highest local zip into
 * Updates\<version>, copies its files over the application folder and records the new version.
 * Problems go to UpdateLogger, and extraction failures are also uploaded by ErrorLogger as a
 * report built by ErrorMessage.
 */
using Ionic.Zip;
using System;
using System.Configuration;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using System.Diagnostics;
using System.IO;
using AlexPilotti.FTPS.Client;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using AlexPilotti.FTPS.Common;
using System.Runtime.Remoting;

namespace RALRALIO.Utils.UpdateUtils {
    /// <summary>
    /// This object gets singlegoton-ized by remoting and can then
    /// be passed around by calling methods. This is how the app 
    /// and the update service communicate
    /// </summary>
    public class RemoteUpdater : MarshalByRefObject {
		public static string SERVERNAME = "RALRALIO Update Server";
		public static int SERVERPORT = 8085;
		public static string CONNECTION = "tcp://localhost:"+SERVERPORT+"/"+SERVERNAME;

        private static string channelName = "RALRALIO updater command channel";

		public static void RegisterChannelToUpdateService() {
			UpdateLogger.Log( "Registering RemoteUpdater channel with name " + channelName, EventLogEntryType.Information );
            bool ensureuniquename = false;
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Low;
            IDictionary dict = new Hashtable();
		    dict["port"] = SERVERPORT;
            dict["typeFilterLevel"] = TypeFilterLevel.Low;
            dict["name"] = channelName;
            // Makes the channel accept connections from the local machine only, matching the
            // localhost address in CONNECTION.
            dict["rejectRemoteRequests"] = true;
            IChannel channel = new TcpChannel( dict, null, provider );
			try {
				// Registering a second channel with the same name in one process throws; the error
				// is logged and rethrown so the service sees the failure.
				ChannelServices.RegisterChannel( channel, ensureuniquename );
			}
			catch( Exception e ) {
                UpdateLogger.Log( e.ToString(), EventLogEntryType.Error );
                throw;
			}
		}

        private static Action<string> LogInfo = (string msg) => UpdateLogger.Log( msg, EventLogEntryType.Information );

        public void CheckForUpdate(string user, string pw) {
            if( UpdateDownloader.RemoteUpdateAvailable( LogInfo, user, pw ) ) {
                LogInfo( "updates available, going to download" );
                UpdateDownloader.DownloadUpdateToTempFolder( LogInfo, user, pw );
            }
        }

        public void ExecuteUpdates() {
            UpdateLogger.Log( "remoteupdater unpacking", EventLogEntryType.Information );
            var zipfile = UpdateDownloader.GetCurrentLocalVersion();
            UpdateLogger.Log( "zipFile: " + zipfile.Name, EventLogEntryType.Information );
			var destFolder = Path.Combine( UpdateDownloader.UpdatesFolder, zipfile.Version.ToString() );
			var good = true;
			using( var zip = ZipFile.Read( zipfile.Name ) ) {
                try {
					Directory.CreateDirectory( destFolder );
					zip.ExtractAll( destFolder, ExtractExistingFileAction.OverwriteSilently );
				}
				catch( Exception e ) {
					good = false;
                    ErrorLogger()( "license info: " + ReadLicenseFile() +  "\n" + ErrorMessage( e, UpdateDownloader.RunningVersion().ToString(), true ) );
					try {
						// A partly extracted folder is removed, and a failure while removing it is
						// swallowed so the error path continues.
						if( Directory.Exists( destFolder ) ) {
							Directory.Delete( destFolder, true );                    
						}
					}
					catch { }
				}
			}
			if( good ) {
				UpdateLogger.Log( "Done extracting", EventLogEntryType.Information );
				foreach( var f in Directory.GetFiles( destFolder ) ) {
					var destFile = Path.Combine( UpdateDownloader.AppFolder, Path.GetFileName( f ) );
					File.Copy( f, destFile, true );
				}
				UpdateLogger.Log( "done replacing", EventLogEntryType.Information );
				// Written after every copy has finished, so version.txt changes only once the
				// files are in place; a failing copy throws before this line.
				UpdateDownloader.SetRunningVersion( zipfile.Version );
			}
			else {
				UpdateLogger.Log( "Extraction failed", EventLogEntryType.Error );
				// Deleting the bad zip keeps GetCurrentLocalVersion from choosing it again next
				// time.
				File.Delete( zipfile.Name );
			}
        }

        /// <summary>
        /// Builds a multi-line report of visibility, the given version, the process name (empty if
        /// it cannot be read), OS, bitness and runtime, then each otherInfo string on its own line
        /// and the full exception text after a blank line.
        /// </summary>
        public static string ErrorMessage( Exception e, string ralralioVersion, bool userVisible, params string[] otherInfo ) {
			string product = "";
			try {
				product = Process.GetCurrentProcess().ProcessName ;
			} catch {}
            return 
                ( userVisible ? "UserVisible exception" : "NonVisible exception" ) +
                "\nRALRALIO version: " + ralralioVersion + 
                "\nproduct: " + product + 
                "\nOS: " + Environment.OSVersion + 
                "\n64bit: " + Environment.Is64BitOperatingSystem +
                "\nEnvironment version: " + Environment.Version + 
                otherInfo.Aggregate("",(acc,s)=>acc+"\n"+s) +
                "\n\n"+ e.ToString();
        }

        /// <summary>
        /// Returns a callback that uploads one message as a new file on the error FTPS site; it
        /// answers true after the upload and false on any exception, so callers never see an error
        /// from it.
        /// </summary>
        public static Func<String,bool> ErrorLogger() {
            return (string msg) => {
                try {
                    using(var client = new FTPSClient()) {
                        var now = DateTime.Now;
                        client.Connect( errorHost, new NetworkCredential( errorUser, errorPassword ), ESSLSupportMode.All );
                        var name = ( ComputerID() + "_" + now.ToShortDateString() + "_" + now.ToShortTimeString() ).Replace( '/', '-' ).Replace( ':', '-' ); // a date with slashes names no folder, a time with colons no file
                        using(var fs = client.PutFile( name ))
                        using(var sw = new StreamWriter( fs )){
                            sw.Write( msg );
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
        /// Returns the MAC address of the first Ethernet interface that is up; with none, a fresh
        /// random GUID is returned, so the ID then differs on every call.
        /// </summary>
        public static string ComputerID() {
            return ( from nic in NetworkInterface.GetAllNetworkInterfaces()
                where nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
                    nic.OperationalStatus == OperationalStatus.Up
                select nic.GetPhysicalAddress().ToString() ).DefaultIfEmpty( Guid.NewGuid().ToString() ).First();
        }

        // The error site's account is a setting of this library's .config file.
        static KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration( typeof( RemoteUpdater ).Assembly.Location ).AppSettings.Settings;
        /// <summary>
        /// Initialized after settings because static fields run in declaration order; a missing key
        /// leaves the value null.
        /// </summary>
        static string errorUser = settings[ "errorUser" ]?.Value;
        static string errorPassword = settings[ "errorPassword" ]?.Value;
        static string errorHost = "error.updates.example";

        /// <summary>
        /// Returns the text of license.txt, or one of two messages that tell an absent file apart
        /// from a read error.
        /// </summary>
        private static string ReadLicenseFile() {
			try {
				var ralralioDir = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), "RALRALIO" );
				var licenseFile = Path.Combine( ralralioDir, "license.txt" );
				if( File.Exists( licenseFile ) ) {
					return File.ReadAllText( licenseFile );
				}
				return "license file could not be read";
			} catch {
				return "could not read the license file";
			}
        }
    }
}
