// Stand-in for the Chaos.NaCl plug-in: XSalsa20Poly1305 secret-key encryption, handed on to the NuGet package NaCl.Net.
using System;

namespace Chaos.NaCl
{
    /// <summary>
    /// NaCl secretbox: a 32-byte key, a 24-byte nonce, and a ciphertext that is the 16-byte
    /// Poly1305 tag followed by the encrypted message (message length + 16).
    /// </summary>
    public static class XSalsa20Poly1305
    {
        private const int KeySizeInBytes = 32;
        private const int NonceSizeInBytes = 24;
        private const int MacSizeInBytes = 16;

        public static byte[] Encrypt(byte[] message, byte[] key, byte[] nonce)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            CheckKeyAndNonce(key, nonce);
            var ciphertext = new byte[message.Length + MacSizeInBytes];
            using (var box = new global::NaCl.XSalsa20Poly1305(key))
            {
                box.Encrypt(ciphertext, message, nonce);
            }
            return ciphertext;
        }

        /// <summary>
        /// The message, or null when the ciphertext is too short or its tag does not verify.
        /// </summary>
        public static byte[] TryDecrypt(byte[] ciphertext, byte[] key, byte[] nonce)
        {
            if (ciphertext == null)
                throw new ArgumentNullException("ciphertext");
            CheckKeyAndNonce(key, nonce);
            if (ciphertext.Length < MacSizeInBytes)
                return null;
            var message = new byte[ciphertext.Length - MacSizeInBytes];
            using (var box = new global::NaCl.XSalsa20Poly1305(key))
            {
                if (!box.TryDecrypt(message, ciphertext, nonce))
                    return null;
            }
            return message;
        }

        private static void CheckKeyAndNonce(byte[] key, byte[] nonce)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (nonce == null)
                throw new ArgumentNullException("nonce");
            if (key.Length != KeySizeInBytes)
                throw new ArgumentException("key.Length must be " + KeySizeInBytes);
            if (nonce.Length != NonceSizeInBytes)
                throw new ArgumentException("nonce.Length must be " + NonceSizeInBytes);
        }
    }
}
