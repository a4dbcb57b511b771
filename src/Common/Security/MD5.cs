/*
 * Hashes the string's UTF-8 bytes with MD5 and returns the 32 uppercase hex digits; a null input
 * throws.
 */
using System;
using System.Text;

namespace Selnotec.ERP.Common.Security
{
    public class MD5
    {
        /// <summary>
        /// MD5 加密：32 位大写十六进制
        /// </summary>
        public static string Encrypt(string input)
        {
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }
    }
}
