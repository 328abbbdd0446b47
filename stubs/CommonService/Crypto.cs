// Stand-in for the host's framework library (CommonService.Utils.Crypto): only the members that the plug-in calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonService.Utils.Crypto
{
    public class EncryptUtils
    {
        /// <summary>
        /// MD5 of the text's bytes in the given charset, as 32 lowercase hex characters.
        /// </summary>
        public static string GetMD5(string str, string charset)
        {
            byte[] hash = MD5.HashData(Encoding.GetEncoding(charset).GetBytes(str));
            return Convert.ToHexString(hash).ToLower();
        }
    }
}
