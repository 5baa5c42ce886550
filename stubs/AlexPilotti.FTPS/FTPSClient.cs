// Stand-in for the AlexPilotti.FTPS client library (served by no registry): only the members the product calls.
// FluentFTP does the work: explicit TLS on the control channel, and on the data channel where asked,
// with the server certificate validated as usual.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using AlexPilotti.FTPS.Common;
using FluentFTP;

namespace AlexPilotti.FTPS.Client
{
    [Flags]
    public enum ESSLSupportMode
    {
        ControlChannelRequired = 1,
        DataChannelRequested = 2,
        All = ControlChannelRequired | DataChannelRequested
    }

    public class FTPSClient : IDisposable
    {
        private FtpClient client;

        public void Connect(string hostname, NetworkCredential credential, ESSLSupportMode sslSupportMode)
        {
            client = new FtpClient(hostname, credential);
            client.Config.EncryptionMode = FtpEncryptionMode.Explicit;
            client.Config.DataConnectionEncryption = (sslSupportMode & ESSLSupportMode.DataChannelRequested) != 0;
            client.ValidateCertificate += (control, e) => e.Accept = e.PolicyErrors == SslPolicyErrors.None;
            client.Connect();
        }

        public IList<DirectoryListItem> GetDirectoryList()
        {
            return client.GetListing().Select(item => new DirectoryListItem { Name = item.Name }).ToList();
        }

        public void GetFile(string remoteFileName, string localFileName)
        {
            if (client.DownloadFile(localFileName, remoteFileName) != FtpStatus.Success)
                throw new IOException("Could not download " + remoteFileName);
        }

        /// <summary>
        /// The returned stream uploads what was written to it when it is closed.
        /// </summary>
        public Stream PutFile(string remoteFileName)
        {
            return new UploadStream(client, remoteFileName);
        }

        public void Dispose()
        {
            if (client != null)
                client.Dispose();
        }

        private class UploadStream : MemoryStream
        {
            private readonly FtpClient client;
            private readonly string remoteFileName;
            private bool uploaded;

            public UploadStream(FtpClient client, string remoteFileName)
            {
                this.client = client;
                this.remoteFileName = remoteFileName;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && !uploaded)
                {
                    uploaded = true;
                    Position = 0;
                    if (client.UploadStream(this, remoteFileName, FtpRemoteExists.NoCheck) != FtpStatus.Success)
                        throw new IOException("Could not upload " + remoteFileName);
                }
                base.Dispose(disposing);
            }
        }
    }
}
