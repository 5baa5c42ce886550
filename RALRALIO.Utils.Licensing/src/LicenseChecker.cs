/*
 * Persists a license choice as JSON in a machine-wide application-data folder and checks it
 * against a remote license server over HTTP. AddLicense shows either a mandatory or an optional
 * dialog, validates the entered key locally with LicenseUtils and then with a GET to the server,
 * creates the folder and writes the resulting License. LicenseChecksOut later reads that file and
 * posts its hash and machine identifier to the server. LicenseCheckResult carries each outcome,
 * and any failure to read the file falls back to an unlicensed default.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace RALRALIO.Utils.Licensing
{
    /// <summary>
    /// The dialog paths treat anything other than Accept as a failure, so AcceptWithWarning counts
    /// as rejected there.
    /// </summary>
    public enum LicenseAccept { Accept = 0, AcceptWithWarning = 1, Reject = 2 }

    /// <summary>
    /// Immutable outcome of a check, built only through the three factory methods because the
    /// constructor is private; OKResult carries an empty message.
    /// </summary>
    public class LicenseCheckResult
    {
        public LicenseAccept Accept { get; private set; }
        public string Message { get; private set; }

        public static LicenseCheckResult ErrorResult(string error)
        {
            return new LicenseCheckResult(LicenseAccept.Reject, error);
        }

        public static LicenseCheckResult OKResult()
        {
            return new LicenseCheckResult(LicenseAccept.Accept, "");
        }

        public static LicenseCheckResult OKNotifyResult(string notification)
        {
            return new LicenseCheckResult(LicenseAccept.AcceptWithWarning, notification);
        }

        private LicenseCheckResult(LicenseAccept accept, string message)
        {
            Accept = accept;
            Message = message;
        }
    }

    /// <summary>
    /// The persisted choice: whether the licensed option is used, the key's hash from
    /// ConvertToLicenseHash rather than the key itself, and the machine identifier from UID.
    /// </summary>
    public struct License
    {
        public bool UseLicense { get; private set; }
        public string Hash { get; private set; }
        public string UID { get; private set; }

        public License(bool useLicense, string licenseHash, string uid)
            : this()
        {
            this.UseLicense = useLicense;
            this.Hash = licenseHash;
            this.UID = uid;
        }

        /// <summary>
        /// UseLicense is stored as the string "True" or "False" rather than a JSON boolean, and
        /// FromJSON reads it back with bool.Parse.
        /// </summary>
        public JObject ToJSON()
        {
            JObject result = new JObject();
            result.Add("UseLicense", new JValue(this.UseLicense.ToString()));
            result.Add("Hash", new JValue(this.Hash));
            result.Add("UID", new JValue(this.UID));
            return result;
        }

        /// <summary>
        /// Throws when a key is missing (the indexer yields null) or UseLicense is not a boolean
        /// string; ReadLicense catches this and falls back to defaultLicense.
        /// </summary>
        public static License FromJSON(JObject obj)
        {
            return new License(
                bool.Parse(obj["UseLicense"].ToString()),
                obj["Hash"].ToString(),
                obj["UID"].ToString());
        }
    }

    public class LicenseChecker
    {
        /// <summary>
        /// Base endpoint: a GET with a hash query asks whether a key exists, a POST with a form
        /// body checks the stored license.
        /// </summary>
        public static readonly Uri uri = new Uri("http://license-server.example/api/license/");
        public static string persistDir;
        public static string licenseFile;
        public static object locker = new object();

        /// <summary>
        /// The folder sits under CommonApplicationData, so one license file is shared by every user
        /// of the machine.
        /// </summary>
        static LicenseChecker()
        {
            persistDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RALRALIO");
            licenseFile = Path.Combine(persistDir, "license.txt");
        }

        /// <summary>
        /// Unlicensed fallback for an unreadable file or the nonlicensed choice; its UID is
        /// computed once, when the class initializes.
        /// </summary>
        private static License defaultLicense = new License(false, "", UID());
        
        /// <summary>
        /// Deletes the license file, then the folder only if no other files remain; every error is
        /// swallowed, so a missing folder or locked file leaves things unchanged.
        /// </summary>
        public static void RemovePersistence()
        {
            try
            {
                if (File.Exists(licenseFile))
                    File.Delete(licenseFile);
                if (Directory.GetFiles(persistDir).IsEmpty())
                    Directory.Delete(persistDir);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write access for everyone is granted only when the folder is newly created; errors are
        /// swallowed, so a folder that could not be made surfaces later when InitFiles writes.
        /// </summary>
        public static void InitPersistDir()
        {
            try
            {
                if (!Directory.Exists(persistDir))
                {
                    Directory.CreateDirectory(persistDir);
                    GrantDirectoryWriteAccess(persistDir);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Overwrites any existing file, and unlike the other helpers lets IO exceptions reach the
        /// caller.
        /// </summary>
        public static void InitFiles(License license)
        {
            File.WriteAllText(licenseFile, license.ToJSON().ToString());
        }

        /// <summary>
        /// Adds an allow-write rule for the well-known world SID to the folder's current ACL and
        /// writes the ACL back.
        /// </summary>
        private static void GrantDirectoryWriteAccess(string dirname)
        {
            DirectorySecurity directorySecurity = Directory.GetAccessControl(dirname);
            directorySecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.Write,
                AccessControlType.Allow));
            Directory.SetAccessControl(dirname, directorySecurity);
        }

        /// <summary>
        /// Any failure, whether no file, bad JSON or missing keys, returns defaultLicense instead
        /// of throwing.
        /// </summary>
        public static License ReadLicense()
        {
            try
            {
                return License.FromJSON(JObject.Parse(File.ReadAllText(licenseFile)));
            }
            catch
            {
                return defaultLicense;
            }
        }

        /// <summary>
        /// ReadLicense already swallows errors, so this yields false whenever no readable file
        /// exists.
        /// </summary>
        public static bool UsesLicense()
        {
            try
            {
                return ReadLicense().UseLicense;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The server decides: status 200 accepts, any other status rejects with the response body
        /// as message. An exception while building, sending or reading the request still accepts,
        /// with a warning, so an unreachable server does not stop use.
        /// </summary>
        public static LicenseCheckResult LicenseChecksOut()
        {
            License persistedLicense = ReadLicense();
            try
            {
                using (HttpWebResponse result = CheckLicenseRequest(persistedLicense.Hash, persistedLicense.UID).GetRealResponse())
                {
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        return LicenseCheckResult.OKResult();
                    }
                    return LicenseCheckResult.ErrorResult(result.GetContent());
                }
            }
            catch (Exception e)
            {
                return LicenseCheckResult.OKNotifyResult(e.Message);
            }
        }

        /// <summary>
        /// forceLicense picks the mandatory dialog, which throws InstallException on cancel; the
        /// folder has to exist before InitFiles writes into it.
        /// </summary>
        public static void AddLicense(bool forceLicense)
        {
            License license;
            if (forceLicense)
            {
                license = GetForcedLicense();
            }
            else
            {
                license = GetOptionalLicense();
            }

            InitPersistDir();
            InitFiles(license);

        }

        public static License GetForcedLicense()
        {
            using (ForceAddLicense addLicense = new ForceAddLicense())
            {
                addLicense.TopLevel = true;
                addLicense.Focus();
                addLicense.TopMost = true;
                addLicense.BringToFront();
                
                // Only OK proceeds; any other result aborts with InstallException.
                DialogResult dialogResult = addLicense.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    // After a message, a rejected key reopens the dialog through a recursive call
                    // whose result is returned, repeating until a key passes both checks or the
                    // user cancels.
                    if (!LicenseUtils.IsProperLicense(addLicense.license))
                    {
                        MessageBox.Show(addLicense.license + " is not a valid license. Please retry.", "Invalid license", MessageBoxButtons.OK);
                        return GetForcedLicense();
                    }

                    // Only the key's hash is sent to the server, never the key itself.
                    LicenseCheckResult licenseError = IsExistingLicense(LicenseUtils.ConvertToLicenseHash(addLicense.license));
                    if (licenseError.Accept != LicenseAccept.Accept)
                    {
                        MessageBox.Show(licenseError.Message, "license error", MessageBoxButtons.OK);
                        return GetForcedLicense();
                    }
                }
                else
                {
                    throw new InstallException("Cannot install without proper license");
                }

                string hash = LicenseUtils.ConvertToLicenseHash(addLicense.license);
                return new License(true, hash, UID());
            }
        }

        public static License GetOptionalLicense()
        {
            using (AddLicensing licensing = new AddLicensing())
            {
                string hash = "";

                licensing.TopLevel = true;
                licensing.TopMost = true;

                licensing.Focus();
                licensing.BringToFront();

                // The dialog result is not used: AddLicensing cancels user closes until OK, so its
                // fields hold the state SetState last recorded.
                licensing.ShowDialog();
                if (licensing.useLicense)
                {
                    if (!LicenseUtils.IsProperLicense(licensing.license))
                    {
                        MessageBox.Show(licensing.license + " is not a valid license. Please retry.", "Invalid license", MessageBoxButtons.OK);
                        return GetOptionalLicense();
                    }

                    LicenseCheckResult licenseError = IsExistingLicense(LicenseUtils.ConvertToLicenseHash(licensing.license));
                    if (licenseError.Accept != LicenseAccept.Accept)
                    {
                        MessageBox.Show(licenseError.Message, "license error", MessageBoxButtons.OK);
                        return GetOptionalLicense();
                    }
                }
                hash = LicenseUtils.ConvertToLicenseHash(licensing.license);

                // The hash matters only when useLicense is set; otherwise defaultLicense, with an
                // empty hash, is returned.
                return licensing.useLicense ? new License(true, hash, UID()) : defaultLicense;
            }
        }

        /// <summary>
        /// Maps the GET response: 200 accepts, 403 rejects with the server's body as message, any
        /// other status or any exception rejects with a fixed message. Unlike LicenseChecksOut, an
        /// unreachable server here is a rejection.
        /// </summary>
        private static LicenseCheckResult IsExistingLicense(string licenseHash)
        {
            try
            {
                using (HttpWebResponse result = IsExistingLicenseRequest(licenseHash).GetRealResponse())
                {
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        return LicenseCheckResult.OKResult();
                    }
                    else if (result.StatusCode == HttpStatusCode.Forbidden)
                    {
                        return LicenseCheckResult.ErrorResult(result.GetContent());
                    }
                    return LicenseCheckResult.ErrorResult("The license server was reached, but something went wrong. Please contact RALRALIO at support@license-server.example");
                }
            }
            catch
            {
                return LicenseCheckResult.ErrorResult("The license server at " + uri.ToString() + " could not be reached. Please contact RALRALIO at support@license-server.example");
            }
        }

        private static HttpWebRequest IsExistingLicenseRequest(string licenseHash)
        {
            // Example: hash "ab12" gives the base URI followed by "?hash=ab12".
            Uri existingLicenseUri = new Uri(uri.ToString() + "?" + UrlEncodedQueryParam("hash", licenseHash));
            HttpWebRequest fileRequest = (HttpWebRequest)WebRequest.Create(existingLicenseUri);
            fileRequest.Method = "GET";
            fileRequest.ContentType = "application/x-www-form-urlencoded; charset=utf8";
            return fileRequest;
        }

        private static HttpWebRequest CheckLicenseRequest(string licenseHash, string guid)
        {
            HttpWebRequest fileRequest = (HttpWebRequest)WebRequest.Create(uri);
            fileRequest.Method = "POST";
            fileRequest.ContentType = "application/x-www-form-urlencoded; charset=utf8";
            string postData = CheckLicenseContent(licenseHash, guid);
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);
            // ContentLength has to be set before GetRequestStream; the body is written and its
            // stream closed here, so the caller only fetches the response.
            fileRequest.ContentLength = byteArray.Length;
            using (Stream dataStream = fileRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
            }
            return fileRequest;
        }

        /// <summary>
        /// Example: hash "ab" and uid "0011" give the body "hash=ab&amp;uid=0011".
        /// </summary>
        private static string CheckLicenseContent(string hexhash, string guid)
        {
            return UrlEncodedQueryParam("hash", hexhash) + "&" + UrlEncodedQueryParam("uid", guid);
        }

        private static string UrlEncodedQueryParam(string key, string value)
        {
            return Uri.EscapeUriString(key) + "=" + Uri.EscapeUriString(value);
        }

        /// <summary>
        /// The physical address of the first interface the system lists, converted with
        /// ToHexString, or an empty string when there are no interfaces; the result depends on
        /// interface order.
        /// </summary>
        private static string UID()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Select(i => i.GetPhysicalAddress().GetAddressBytes().ToHexString())
                .DefaultIfEmpty("")
                .First();
        }
    }
}
