using System;
using System.Security.Cryptography;
using System.Text;

namespace TerminalManager.Helpers
{
    /// <summary>
    /// Reverses the password encryption of the POS settings files: Base64 of AES-256-CBC with
    /// PKCS7 padding, the key being the SHA-256 of EncryptionKey and the IV its MD5.
    /// </summary>
    public static class EncryptionHelper
    {
        private const string EncryptionKey = "POS_ENCRYPTION_KEY";

        public static string Decrypt(string cipherText)
        {
            var keyBytes = Encoding.UTF8.GetBytes(EncryptionKey);
            var cipherBytes = Convert.FromBase64String(cipherText);

            using (var aes = Aes.Create())
            using (var sha256 = SHA256.Create())
            using (var md5 = MD5.Create())
            using (var decryptor = aes.CreateDecryptor(sha256.ComputeHash(keyBytes), md5.ComputeHash(keyBytes)))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }
    }
}
