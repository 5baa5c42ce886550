/*
 * Checks the licence key rule, the hex and hash helpers, the JSON round trip of License, the
 * LicenseChecker dialogs (each answered in turn through Dialogs), and the error texts built by
 * ErrorReporter and RemoteUpdater.
 */
using System;
using System.Configuration.Install;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RALRALIO.Utils;
using RALRALIO.Utils.ErrorReporting;
using RALRALIO.Utils.Licensing;
using RALRALIO.Utils.UpdateUtils;
using Xunit;

namespace RALRALIO.Tests
{
    /// <summary>
    /// xUnit runs classes that share a collection name one after another, so these dialog tests
    /// never overlap the other "machine state" classes.
    /// </summary>
    [Collection("machine state")]
    public class LicensingTests
    {
        [Fact]
        public void KeyFormatRule()
        {
            // nine bytes and their sum modulo 256 as the tenth
            Assert.True(LicenseUtils.IsProperLicense("0102030405060708092D"));
            // Nine 0xFF bytes sum to 2295, and 2295 mod 256 is 247, which is F7. The Replace drops
            // the space so that twenty digits remain.
            Assert.True(LicenseUtils.IsProperLicense("ffffffffffffffffff F7".Replace(" ", "")));
            // Only the checksum changes here: it is 2E, but 1+2+…+9 = 45 requires 2D.
            Assert.False(LicenseUtils.IsProperLicense("0102030405060708092E"));
            Assert.False(LicenseUtils.IsProperLicense("010203040506070809"));
            // Nineteen digits cannot split into whole bytes.
            Assert.False(LicenseUtils.IsProperLicense("0102030405060708092"));
            // The checksum digits would fit, but zz is not hex.
            Assert.False(LicenseUtils.IsProperLicense("zz02030405060708092D"));
            Assert.False(LicenseUtils.CanParseHexString("0g"));
            Assert.True(LicenseUtils.CanParseHexString("0aF9"));
        }

        [Fact]
        public void HashAndLicenseJson()
        {
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", LicenseUtils.ConvertToLicenseHash("abc"));
            // Each pair of digits becomes one byte, high digit first.
            Assert.Equal(new byte[] { 0xA9, 0x99 }, LicenseUtils.ParseHexString("A999"));
            var license = new License(true, "A999", "02FC00000001");
            // Going through text hands FromJSON a freshly parsed object, so Equal depends on
            // License comparing by value.
            var back = License.FromJSON(JObject.Parse(license.ToJSON().ToString()));
            Assert.Equal(license, back);
            // Whether the flag is stored as a bool or as text, the token cast to string must read
            // True.
            Assert.Equal("True", (string)license.ToJSON()["UseLicense"]);
        }

        [Fact]
        public void ForcedLicenseNeedsAKey()
        {
            Assert.Throws<InstallException>(() => Dialogs.Answer(() => LicenseChecker.GetForcedLicense(), form =>
            {
                // With no key typed, OK stays disabled, so the test leaves through Cancel, which
                // must end in InstallException.
                Assert.False(Dialogs.Find<Button>(form, "OkButton").Enabled);
                Dialogs.Click(form, "Cancel");
            }));
        }

        [Fact]
        public void RefusedKeyIsAskedAgain()
        {
            // This is set inside the window callback so that the title can be checked after Answer
            // returns.
            string refusal = null;
            // a malformed key is refused here, a well-formed one by the licence server stand-in
            var license = Dialogs.Answer(() => LicenseChecker.GetOptionalLicense(),
                form =>
                {
                    Dialogs.Find<RadioButton>(form, "UseLicensedButton").Checked = true;
                    Dialogs.Find<TextBox>(form, "licenseBox").Text = "12345";
                    Dialogs.Click(form, "OK");
                },
                form => { Assert.Equal("Invalid license", form.Text); Dialogs.Click(form, "OK"); },
                form =>
                {
                    Dialogs.Find<RadioButton>(form, "UseLicensedButton").Checked = true;
                    Dialogs.Find<TextBox>(form, "licenseBox").Text = "0102030405060708092D";
                    Dialogs.Click(form, "OK");
                },
                form => { refusal = form.Text; Dialogs.Click(form, "OK"); },
                form => Dialogs.Click(form, "OK"));
            // After the server's refusal and the last OK, the result comes back with UseLicense
            // false instead of the typed key.
            Assert.False(license.UseLicense);
            Assert.Equal("license error", refusal);
        }

        [Fact]
        public void ErrorMessageText()
        {
            var text = ErrorReporter.ErrorMessage(new InvalidOperationException("boom"), "1.0.0.8", false, "first", "second");
            Assert.StartsWith("NonVisible exception\nRALRALIO version: 1.0.0.8\nproduct: ", text);
            Assert.Contains("\nfirst\nsecond\n\nSystem.InvalidOperationException: boom", text);
            // The first 40 characters are "NonVisible exception\n" (21) plus "RALRALIO version: 1"
            // (19), so both builders must agree on the header up to the first digit of the
            // version.
            Assert.Equal(text.Substring(0, 40), RemoteUpdater.ErrorMessage(new InvalidOperationException("boom"), "1.0.0.8", false, "first", "second").Substring(0, 40));
        }
    }
}
