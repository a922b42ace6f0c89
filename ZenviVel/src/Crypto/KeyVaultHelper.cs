/*
 * Keeps a 32-byte random key on disk as keyName.bin in the config folder, protected with DPAPI at
 * machine scope. The constructor creates that file when it is missing and then unprotects it into
 * memory. Key can be read until Dispose zeroes the buffer and drops it; after that Key throws
 * ObjectDisposedException.
 */
using ZenviVel.Utilities;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZenviVel.Crypto
{
    // Implements a simple IDispose class.
    public sealed class KeyVaultHelper : IDisposable
    {
        private byte[]? _key = null;
        public byte[] Key
        {
            get => _key ?? throw new ObjectDisposedException(nameof(KeyVaultHelper));
        }

        public KeyVaultHelper(string keyName, byte[]? optionalEntropy = null)
        {
            string appDataKeyPath = Path.Combine(FileHelper.ConfigPath, keyName + ".bin");

            // On first use the key is created and saved. Because CreateKeyAndSave reports failure
            // as false, a failure here becomes a CryptographicException.
            if (!File.Exists(appDataKeyPath))
            {
                if (!CreateKeyAndSave(keyName, optionalEntropy))
                {
                    throw new CryptographicException("Failed to unprotect key");
                }
            }

            var encrypted = File.ReadAllBytes(appDataKeyPath);
            // The entropy must match the value given when the file was written, or Unprotect
            // throws CryptographicException.
            _key = ProtectedData.Unprotect(encrypted, optionalEntropy, DataProtectionScope.LocalMachine);
            if (_key == null || _key.Length == 0)
            {
                throw new CryptographicException("Failed to unprotect key");
            };
        }

        /// <summary>
        /// The finalizer runs the same clearing as Dispose for a helper that was never disposed.
        /// </summary>
        ~KeyVaultHelper() { Dispose(); }

        /// <summary>
        /// File.WriteAllBytes overwrites an existing file, so calling this for an existing name
        /// replaces its key. Data encrypted with the old key can then no longer be decrypted with
        /// the new one.
        /// </summary>
        public static bool CreateKeyAndSave(string keyName, byte[]? optionalEntropy = null)
        {
            var key = RandomNumberGenerator.GetBytes(32);

            try
            {
                var encrypted = ProtectedData.Protect(key, optionalEntropy, DataProtectionScope.LocalMachine);
                string appDataKeyPath = Path.Combine(FileHelper.ConfigPath, keyName + ".bin");
                File.WriteAllBytes(appDataKeyPath, encrypted);
                return true;
            }
            catch (Exception)
            {
                // Every failure, including an unwritable config folder, is turned into false.
                return false;
            }
        }

        /// <summary>
        /// Zeroes the array in place and does nothing for null, so a second Dispose is harmless.
        /// </summary>
        public static void ClearBytes(byte[]? data)
        {
            if (data == null) return;
            for (int i = 0; i < data.Length; i++) data[i] = 0;

            // Run GC twice for sure. 
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public void Dispose()
        {
            ClearBytes(_key);
            // Setting the field to null is what makes the Key getter throw after disposal.
            _key = null;
        }
    }
}
