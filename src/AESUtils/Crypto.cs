/*
 * Encrypts and decrypts strings with AES and computes MD5 hex digests. Both AES directions build
 * their cipher through CreaAes, so the same shared secret always yields the same key and IV.
 * Encryption goes UTF-8 bytes, then AES-CBC with PKCS7 padding, then Base64; decryption runs the
 * same chain in reverse.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GalmeTor.PelmeVik.AESUtils
{
    public static class Crypto
    {
        // Sale fisso: la stessa chiave e lo stesso IV per lo stesso segreto, quindi lo stesso testo cifrato.
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("GalmeTorPelmeVik");

        /// <summary>
        /// Returns Base64 text. The same plain text and secret always give the same output, because
        /// key and IV depend only on the secret.
        /// </summary>
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            using (Aes aes = CreaAes(sharedSecret))
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // The CryptoStream must be disposed before ToArray so the final padded block is
                // flushed into msEncrypt; reading earlier would drop the last block.
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] dati = Encoding.UTF8.GetBytes(plainText);
                    csEncrypt.Write(dati, 0, dati.Length);
                }
                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }

        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            using (Aes aes = CreaAes(sharedSecret))
            using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.UTF8))
            {
                // A wrong secret or altered data usually fails at the PKCS7 padding check and
                // throws a CryptographicException, rather than returning garbage.
                return srDecrypt.ReadToEnd();
            }
        }

        /// <summary>
        /// A null input throws from Encoding.GetBytes; an empty string is hashed normally.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder();
                // Each of the 16 hash bytes becomes two lowercase hex digits, so 0x0A becomes "0a"
                // and the result is always 32 characters long.
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        private static Aes CreaAes(string sharedSecret)
        {
            // PBKDF2 with SHA1 and 1000 iterations over the fixed salt.
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt, 1000, HashAlgorithmName.SHA1))
            {
                Aes aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                // Key and IV come from one continuous derived byte stream: bytes 0–31 form the key
                // and bytes 32–47 form the IV. Swapping these two calls would change both values
                // and break decryption of existing data.
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);
                return aes;
            }
        }
    }
}
