using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using AlexPilotti.FTPS.Client;
using System.Net;
using AlexPilotti.FTPS.Common;
using System.Reflection;

namespace RALRALIO.Utils.UpdateUtils {
    /// <summary>
    /// Is responsible for actually downloading updates
    /// </summary>
    public class UpdateDownloader {
        /// <summary>
        /// This is the ftps site that hosts the updates
        /// </summary>
        private static string updateSite = "update.updates.example";
        /// <summary>
        /// This is the version assumed when no version file can be read
        /// </summary>
        private static Version defaultVersion = new Version( "1.0.0.8" );

        /// <summary>
        /// I didn't want to make another class to manage files and versions, so this is a makeshift one
        /// </summary>
        public struct VersionedFile {
            public string Name { get; private set; }
            public Version Version { get; private set; }
            /// <summary>
            /// Chaining to this() is required before a struct constructor may assign its
            /// auto-properties.
            /// </summary>
            public VersionedFile(string name, Version version) : this() {
                Name = name;
                Version = version;
            }
        }

        /// <summary>
        /// This is where the Version.txt is taken from
        /// which is a textfile in the AppDir with a string
        /// that can be parsed into a version by the Version constructor
        /// </summary>
        public static string VersionFile {
            get {
                return Path.Combine( AppFolder, "version.txt" );
            }
        }

        /// <summary>
        /// Boolean comparison of downloaded versus app's version
        /// </summary>
        /// <returns></returns>
        public static bool RunningUpdatedVersion() {
            // True when the newest downloaded file is newer than the version in version.txt,
            // meaning an update is waiting to be applied.
            return RunningVersion() < GetCurrentLocalVersion().Version;
        }


        /// <summary>
        /// Set the version of the application in VersionFile
        /// </summary>
        /// <param name="v"></param>
        public static void SetRunningVersion( Version v ) {
            // Written as four dotted numbers on one line, the form RunningVersion parses back.
            File.WriteAllText( VersionFile, v.Major + "." + v.Minor + "." + v.Build + "." + v.Revision );
        }

        /// <summary>
        /// Reads the running version if possible,o.w. returns default version
        /// </summary>
        /// <returns></returns>
        public static Version RunningVersion() {
            try {
                // Only the first line is read. A missing, empty or unparsable file falls back to
                // 1.0.0.8.
                return new Version( File.ReadAllLines( VersionFile )[ 0 ] );
            } catch {
                return defaultVersion;
            }
        }

        /// <summary>
        /// This is the driectory that contains the application that's using this library
        /// </summary>
        public static string AppFolder {
            // CodeBase is a file URI, and LocalPath turns it into a plain path before the
            // directory is taken.
            get { return Path.GetDirectoryName( new Uri( Assembly.GetAssembly( typeof( UpdateDownloader ) ).CodeBase ).LocalPath ); }
        }
        /// <summary>
        /// This is the folder that contans the updates to the application that's using this library
        /// </summary>
        public static string UpdatesFolder {
            get { return Path.Combine( AppFolder, "Updates" ); }
        }

        /// <summary>
        /// Downloads the newest remote update file to a temporary file and moves it into the updates folder
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="user"></param>
        /// <param name="pw"></param>
        public static void DownloadUpdateToTempFolder( Action<string> logger, string user, string pw ) {
			try {
				var updateFile = GetCurrentRemoteVersion( logger, user, pw );
				logger( "updateFile: " + updateFile.Name + ", version: " + updateFile.Version );
				// GetTempFileName creates an empty file, and GetFile writes the download into it.
				var downloadFile = Path.GetTempFileName();
				using( var client = new FTPSClient() ) {
					client.Connect( updateSite, new NetworkCredential( user, pw ), ESSLSupportMode.All );
					client.GetFile( updateFile.Name, downloadFile );
				}
				var destFile = Path.Combine( UpdatesFolder, Path.GetFileName( downloadFile ) );
				// The download first lands in Updates under its temp name, which does not parse as
				// a version and so is ignored. Only the rename below makes it count as an update.
				// File.Move throws if the target exists.
				File.Move( downloadFile, destFile );

				var realname = Path.Combine( UpdatesFolder, updateFile.Name );
				File.Move( destFile, realname );
				LogUpdateFolder( "updateFile added", logger );
			} catch( Exception e ) {
				logger( e.ToString() );
				throw;
			}
        }

		/// <summary>
		/// Allows us to log the contents of a folder
		/// </summary>
		/// <param name="status"></param>
		/// <param name="logger"></param>
		private static void LogUpdateFolder( string status, Action<string> logger ) {
			LogFiles( "Update folder: " + status, logger, Directory.GetFiles( UpdatesFolder ) );
		}

		private static void LogFiles( string status, Action<string> logger, IEnumerable<string> files ) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine( status );
			foreach( var line in files ) {
				sb.AppendLine( "\t" + line );
			}
			sb.AppendLine( "No more files" );
			logger( sb.ToString() );
		}

		public static bool RemoteUpdateAvailable( Action<string> logger, string user, string pw ) {
			var remote = GetCurrentRemoteVersion( logger, user, pw );
			var local = GetCurrentLocalVersion();
			// Strictly greater, so an equal remote version means no update.
			return ( remote.Version > local.Version ); 
		}
		/// <summary>
		/// Returns the highest version of the updated file that we have downloaded
		/// </summary>
		/// <returns></returns>
		public static VersionedFile GetCurrentLocalVersion() {
			var files = Directory.GetFiles( UpdatesFolder );
			if( !files.Any() ) {
				// An empty folder yields an empty name with the default version 1.0.0.8.
				return new VersionedFile( "", defaultVersion );
			}
			// If no file name parses as a version, the result is an empty name with version
			// 0.0.0.0.
			return HighestVersionedUpdateFile( files , (s)=>{});
		}

		public static VersionedFile GetCurrentRemoteVersion( Action<String> logger, string user, string pw ) {
			IEnumerable<string> files = new List<string>();
			try {
				using( var client = new FTPSClient() ) {
					client.Connect( updateSite, new NetworkCredential( user, pw ), ESSLSupportMode.All );
					files = client.GetDirectoryList().Select( ( i ) => i.Name );
				}
			} catch( Exception e ) {
				logger( e.ToString() );
				throw;
			}
			return HighestVersionedUpdateFile( files, logger );
		}

		/// <summary>
		/// Example: "1.0.0.9.zip", "1.2.0.0.zip" and "notes.txt" give 1.2.0.0.zip. On equal
		/// versions the file seen first is kept.
		/// </summary>
		public static VersionedFile HighestVersionedUpdateFile( IEnumerable<string> files, Action<string> logger ) {
			var defaultFile = new VersionedFile( "", new Version( "0.0.0.0" ) );
			var updateFiles = from f in files
							  where IsUpdateFile( f )
							  select f;
			return ( from f in updateFiles
					 select new VersionedFile( f, FileNameToVersion( f ) ) )
					 .Aggregate( defaultFile, ( high, vf ) => vf.Version > high.Version ? vf : high );
		}

		/// <summary>
		/// Any name whose part before the extension parses as a Version counts, whatever the
		/// extension.
		/// </summary>
		public static bool IsUpdateFile( string file ) {
			try {
				FileNameToVersion( file );
				return true;
			} catch {
				return false;
			}
		}

		public static Version FileNameToVersion( string f ) {
			// Example: "Updates\1.2.3.4.zip" gives 1.2.3.4. The name needs two to four numeric
			// parts.
			return new Version( Path.GetFileNameWithoutExtension( f ) );
		}
	}
}
