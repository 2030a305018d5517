using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace ELLEDEX.IAP
{
    /// <summary>
    /// Encrypts the saved subscription files: AES with a key derived from the device's identifier
    /// (PBKDF2, random salt and IV kept in front of the cipher text), written as Base64.
    /// </summary>
    public static class StringCipher
    {
        private const int kSaltSize = 16;
        private const int kIterations = 10000;

        /// <summary>
        /// The same identifier and salt always give the same key. A file therefore decrypts only
        /// where SystemInfo.deviceUniqueIdentifier is the same as when it was written.
        /// </summary>
        private static byte[] DeriveKey(byte[] salt)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(SystemInfo.deviceUniqueIdentifier, salt, kIterations))
            {
                // 32 bytes make an AES-256 key.
                return derive.GetBytes(32);
            }
        }

        public static string Encrypt(string plainText)
        {
            byte[] salt = new byte[kSaltSize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(salt);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                using (MemoryStream stream = new MemoryStream())
                {
                    // The layout is the 16-byte salt, then the IV, then the cipher text. Decrypt
                    // reads them back in this order and at these sizes, so both methods must
                    // change together.
                    stream.Write(salt, 0, salt.Length);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(plain, 0, plain.Length);
                        // This writes the final padded block. Reading the stream before it would
                        // lose the last block.
                        crypto.FlushFinalBlock();
                        return Convert.ToBase64String(stream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Throws on text that this cipher did not write.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            // Text shorter than the salt plus the IV makes Array.Copy throw.
            byte[] all = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[kSaltSize];
            Array.Copy(all, salt, kSaltSize);
            using (Aes aes = Aes.Create())
            {
                // BlockSize is in bits: 128 / 8 = 16 bytes, the IV length that Encrypt wrote.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, kSaltSize, iv, 0, iv.Length);
                int offset = kSaltSize + iv.Length;
                aes.Key = DeriveKey(salt);
                using (MemoryStream stream = new MemoryStream(all, offset, all.Length - offset))
                using (CryptoStream crypto = new CryptoStream(stream, aes.CreateDecryptor(aes.Key, iv), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
