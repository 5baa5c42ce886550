/*
 * Logs one report through each of ErrorReporter's and RemoteUpdater's loggers and waits for it in
 * its folder under StandIns. A fresh GUID marks both messages, so files left from earlier runs are
 * never matched, and the file names must carry no colon.
 */
using System;
using System.IO;
using System.Linq;
using RALRALIO.Utils.ErrorReporting;
using RALRALIO.Utils.UpdateUtils;
using Xunit;

namespace RALRALIO.Tests
{
    [Collection("machine state")]
    public class ServerJobsTests
    {
        [Fact]
        public void ErrorReportsLandOnTheirSites()
        {
            var reporterSite = StandIns.Folder("ftp", "errors-reporter");
            var updaterSite = StandIns.Folder("ftp", "errors-updater");
            var marker = Guid.NewGuid().ToString();

            // true makes a UserVisible header, and the logger returns true when it succeeds.
            Assert.True(ErrorReporter.ErrorLogger()(ErrorReporter.ErrorMessage(new Exception(marker), "1.2.3.4", true)));
            Assert.True(RemoteUpdater.ErrorLogger()(RemoteUpdater.ErrorMessage(new Exception(marker), "1.2.3.4", false)));

            Assert.Contains("UserVisible exception\nRALRALIO version: 1.2.3.4", StandIns.FileWith(reporterSite, marker));
            Assert.Contains("NonVisible exception", StandIns.FileWith(updaterSite, marker));
            // named without the time's colons
            Assert.All(new[] { reporterSite, updaterSite }, site =>
                Assert.DoesNotContain(":", Path.GetFileName(Directory.GetFiles(site).Single(f => File.ReadAllText(f).Contains(marker)))));
        }
    }
}
