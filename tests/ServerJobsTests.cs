using System;
using System.IO;
using System.Linq;
using RALRALIO.Utils.ErrorReporting;
using RALRALIO.Utils.InstallUtils;
using RALRALIO.Utils.Licensing;
using RALRALIO.Utils.UpdateUtils;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class ServerJobsTests
    {
        [Fact]
        public void LicensedCopyIsRefusedWithTheServersMessage()
        {
            LicenseChecker.InitPersistDir();
            LicenseChecker.InitFiles(new License(true, LicenseUtils.ConvertToLicenseHash("0102030405060708092D"), "uid"));
            try
            {
                Assert.True(LicenseChecker.UsesLicense());
                var result = LicenseChecker.LicenseChecksOut();
                Assert.Equal(LicenseAccept.Reject, result.Accept);
                Assert.Contains("not valid", result.Message);
            }
            finally
            {
                LicenseChecker.RemovePersistence();
            }
        }

        [Fact]
        public void ErrorReportsLandOnTheirSites()
        {
            var reporterSite = StandIns.Folder("ftp", "errors-reporter");
            var updaterSite = StandIns.Folder("ftp", "errors-updater");
            var marker = Guid.NewGuid().ToString();

            Assert.True(ErrorReporter.ErrorLogger()(ErrorReporter.ErrorMessage(new Exception(marker), "1.2.3.4", true)));
            Assert.True(RemoteUpdater.ErrorLogger()(RemoteUpdater.ErrorMessage(new Exception(marker), "1.2.3.4", false)));

            Assert.Contains("UserVisible exception\nRALRALIO version: 1.2.3.4", StandIns.FileWith(reporterSite, marker));
            Assert.Contains("NonVisible exception", StandIns.FileWith(updaterSite, marker));
        }

        [Fact]
        public void InstallNoticeIsMailed()
        {
            var mail = StandIns.Folder("mail");
            var product = "Product " + Guid.NewGuid();
            InstallUtils.NotifyInstall(product);
            Assert.NotNull(StandIns.FileWith(mail, product + " install from"));
        }
    }
}
