using System.Linq;
using Newtonsoft.Json.Linq;
using RALRALIO.Utils.Licensing;
using Xunit;

namespace RALRALIO.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void KeyFormatRule()
        {
            // nine bytes and their sum modulo 256 as the tenth
            Assert.True(LicenseUtils.IsProperLicense("0102030405060708092D"));
            Assert.False(LicenseUtils.IsProperLicense("0102030405060708092E"));
            Assert.False(LicenseUtils.IsProperLicense("01020304050607080900"));
            Assert.False(LicenseUtils.IsProperLicense("010203040506070809"));
            Assert.False(LicenseUtils.IsProperLicense("0102030405060708092"));
            Assert.False(LicenseUtils.IsProperLicense("zz02030405060708092D"));
        }
    }
}
