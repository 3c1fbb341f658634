using System;
using System.Security.Cryptography;
using System.Text;

namespace DALRITRO.App2.Helpers
{
    /// <summary>
    /// AES encryption with a key derived from a password (PBKDF2). The result is Base64 of
    /// salt, IV and cipher text, so the same text encrypts differently each time.
    /// </summary>
    public static class Crypto
    {
        const int SaltSize = 16;
        const int Iterations = 10000;

        public static string Encrypt(string text, string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (var aes = CreateAes(password, salt))
            {
                var plain = Encoding.UTF8.GetBytes(text);
                var cipher = aes.EncryptCbc(plain, aes.IV);
                var result = new byte[SaltSize + aes.IV.Length + cipher.Length];
                salt.CopyTo(result, 0);
                aes.IV.CopyTo(result, SaltSize);
                cipher.CopyTo(result, SaltSize + aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Throws CryptographicException where the password is not the one that encrypted the text.
        /// </summary>
        public static string Decrypt(string encrypted, string password)
        {
            var data = Convert.FromBase64String(encrypted);
            using (var aes = CreateAes(password, data.AsSpan(0, SaltSize).ToArray()))
            {
                var iv = data.AsSpan(SaltSize, 16);
                var plain = aes.DecryptCbc(data.AsSpan(SaltSize + 16), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }

        static Aes CreateAes(string password, byte[] salt)
        {
            var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
