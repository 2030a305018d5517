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

        private static byte[] DeriveKey(byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(SystemInfo.deviceUniqueIdentifier, salt, kIterations, HashAlgorithmName.SHA256, 32);
        }

        public static string Encrypt(string plainText)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(kSaltSize);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(salt);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(salt, 0, salt.Length);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    stream.Write(cipher, 0, cipher.Length);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws on text that this cipher did not write.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[kSaltSize];
            Array.Copy(all, salt, kSaltSize);
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, kSaltSize, iv, 0, iv.Length);
                int offset = kSaltSize + iv.Length;
                byte[] cipher = new byte[all.Length - offset];
                Array.Copy(all, offset, cipher, 0, cipher.Length);
                aes.Key = DeriveKey(salt);
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
            }
        }
    }
}
