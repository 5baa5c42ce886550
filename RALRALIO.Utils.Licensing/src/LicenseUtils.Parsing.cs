using System;
using System.Linq;

namespace RALRALIO.Utils.Licensing
{
    public partial class LicenseUtils
    {
        /// <summary>
        /// True when the text is whole bytes of hex digits, as ParseHexString reads them.
        /// </summary>
        public static bool CanParseHexString(string hex)
        {
            return hex.Length % 2 == 0 && hex.All(Uri.IsHexDigit);
        }
    }
}
