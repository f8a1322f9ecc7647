// Stand-in for the Chaos.NaCl plug-in: Sha512, handed on to System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace Chaos.NaCl
{
    public static class Sha512
    {
        /// <summary>
        /// The 64-byte SHA-512 digest of the data.
        /// </summary>
        public static byte[] Hash(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            return SHA512.HashData(data);
        }
    }
}
