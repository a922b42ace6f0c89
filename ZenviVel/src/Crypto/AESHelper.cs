/*
 * Encrypts a string with AES in CBC mode with PKCS7 padding, using the key loaded by
 * KeyVaultHelper under the name "AppConfig". A new random IV is made on every call. The result is
 * base64 of the IV followed by the ciphertext.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ZenviVel.Crypto
{
    public class AESHelper
    {
        public static string Encrypt(string plaintext)
        {
            using (Aes aes = Aes.Create())
            {
                // Leaving this using block disposes the helper, which zeroes its key buffer.
                using (var kvh = new KeyVaultHelper("AppConfig"))
                {
                    aes.Key = kvh.Key;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    // A new IV on each call makes equal plaintexts encrypt differently. A
                    // decryptor must read the first 16 bytes as the IV. For example, "hello" gives
                    // 16 IV bytes plus one 16-byte padded block, 32 bytes, which is 44 base64
                    // characters.
                    aes.GenerateIV();

                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        var plainData = Encoding.UTF8.GetBytes(plaintext);
                        var cipherData = encryptor.TransformFinalBlock(plainData, 0, plainData.Length);

                        // Combine IV and ciphertext into single array
                        byte[] result = new byte[aes.IV.Length + cipherData.Length];
                        Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                        Buffer.BlockCopy(cipherData, 0, result, aes.IV.Length, cipherData.Length);

                        return Convert.ToBase64String(result);
                    }
                }

            }
        }
    }
}
