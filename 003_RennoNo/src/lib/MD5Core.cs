using System;
using System.Security.Cryptography;
using System.Text;

namespace RennoNo.lib
{
    sealed class MD5Core
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes as upper-case hex without dashes; callers lower-case it.
        /// </summary>
        public static string GetHashString(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }
    }
}
