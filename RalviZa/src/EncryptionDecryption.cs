/*
 * Encrypts and decrypts text with AES under a key and IV derived from a shared secret through
 * Rfc2898DeriveBytes and a fixed salt. Because the salt is constant, one secret yields the same
 * key and IV on every call, which is what lets Decrypt undo Encrypt; ciphertext travels as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalviZa
{
    public class EncryptionDecryption
    {
        /// <summary>
        /// Shared by both methods; changing it makes earlier ciphertext undecryptable.
        /// </summary>
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Some salt value");

        public static string Encrypt(string plainText, string sharedSecret)
        {
            // Empty input is rejected too, with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(plainText))
            {
                throw new ArgumentNullException(nameof(plainText));
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException(nameof(sharedSecret));
            }

            string outStr;
            var derivedBytes = new Rfc2898DeriveBytes(sharedSecret, Salt);

            using (var aesAlg = Aes.Create())
            {
                // GetBytes continues the derived stream, so the key takes the first bytes and the
                // IV the next ones; with default AES sizes that is 256/8 = 32 key bytes, then
                // 128/8 = 16 IV bytes. Decrypt must take them in this same order.
                aesAlg.Key = derivedBytes.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = derivedBytes.GetBytes(aesAlg.BlockSize / 8);

                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }

                        // Read after the StreamWriter is disposed, since disposing it closes the
                        // CryptoStream and writes the final padded block; MemoryStream.ToArray
                        // still works on a closed stream.
                        outStr = Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }

            return outStr;
        }

        public static string Decrypt(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                throw new ArgumentNullException(nameof(cipherText));
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException(nameof(sharedSecret));
            }

            var derivedBytes = new Rfc2898DeriveBytes(sharedSecret, Salt);
            string plaintext;

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = derivedBytes.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = derivedBytes.GetBytes(aesAlg.BlockSize / 8);

                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);


                // Bad Base64 throws FormatException here; a wrong secret or altered data typically
                // surfaces as a CryptographicException when the padding is checked.
                using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }

}
