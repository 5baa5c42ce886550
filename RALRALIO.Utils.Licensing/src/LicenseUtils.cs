/*
 * Validates license keys locally and hashes them: a proper key is a hex string of nBytes bytes
 * whose last byte equals the sum of the others modulo 256, and ConvertToLicenseHash turns a key
 * into its SHA-1 digest, converted with ToHexString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RALRALIO.Utils.Licensing
{
    public partial class LicenseUtils
    {
        public static int byteMod = 256;
        public static int nBytes = 10;

        public static bool IsProperLicense(string license)
        {
            if (!CanParseHexString(license)) return false;

            var bytes = ParseHexString(license);
            if (bytes.Count() != nBytes) return false;

            // Example: bytes 1 to 9 sum to 45, so the tenth byte must be 0x2D.
            var sum = bytes.Take(nBytes - 1).Sum(b => (int)b);
            return sum % 256 == bytes.Last();
        }

        public static IEnumerable<byte> ParseHexString(string hex)
        {
            while (hex.Any())
            {
                var next = hex.Substring(0, 2);
                hex = hex.Substring(2);
                yield return Convert.ToByte(next, 16);
            }
        }

        public static string ConvertToLicenseHash(string license)
        {
            var hash = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(license));
            return hash.ToHexString();
        }
    }
}
