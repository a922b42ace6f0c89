/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, and carries the
 * ciphertext as Base64. The key and IV are the UTF-8 bytes of caller strings. The SecureString
 * overloads unwrap the passphrase and get the IV text from a native library: GetSampleValue when
 * encrypting, and a TrySimpleEncode then TrySimpleDecode round trip when decrypting. Ciphertext
 * decrypts only when both sides end up with the same key and IV bytes.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenviVel.Utilities;

public class StringCipher
{
    /// <summary>
    /// Capacity in characters of the StringBuilder buffers handed to the native calls. Decrypt also
    /// passes it as the buffer size.
    /// </summary>
    private const int dataLength = 256;
    private const string sampleText = "ZGUoKXd1enkjJCBkKCllIg==";

    /// <summary>
    /// Each native entry point writes into the caller's StringBuilder and returns an int, which the
    /// callers use as the length of the valid text in that buffer.
    /// </summary>
    [DllImport("EncryptoCore.dll", EntryPoint = "GetSampleValue")]
    private static extern int GetSampleValue(StringBuilder buffer);

    [DllImport("EncryptoCore.dll", EntryPoint = "TrySimpleEncode")]
    private static extern int TrySimpleEncode(string input, StringBuilder buffer, int bufferSize);

    [DllImport("EncryptoCore.dll", EntryPoint = "TrySimpleDecode")]
    private static extern int TrySimpleDecode(string input, StringBuilder buffer, int bufferSize);

    public static string Encrypt(string plainText, SecureString passPhrase)
    {
        StringBuilder testContent = new StringBuilder(dataLength);
        int result = GetSampleValue(testContent);
        // If the returned count is larger than the buffer text, Substring throws
        // ArgumentOutOfRangeException.
        return Encrypt(plainText, SecureStringToString(passPhrase), testContent.ToString().Substring(0, result));
    }

    public static string Encrypt(string plainText, string key, string iv)
    {
        {
            // AES accepts only 16, 24 or 32 byte keys and a 16 byte IV, so both strings must
            // encode to those lengths. For example, a 16-character ASCII key gives AES-128, and
            // other lengths throw at the Key or IV assignment.
            byte[] byteKey = Encoding.UTF8.GetBytes(key);
            byte[] byteIV = Encoding.UTF8.GetBytes(iv);

            // Convert the plainText string into a byte array
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);

            var crypto = Aes.Create("AesCryptoServiceProvider");

            // When the named algorithm cannot be created, the method returns an empty string
            // instead of throwing.
            if (crypto == null)
            {
                return string.Empty;
            }

            crypto.Padding = PaddingMode.PKCS7;
            crypto.Mode = CipherMode.CBC;
            crypto.Key = byteKey;
            crypto.IV = byteIV;

            ICryptoTransform encryptor = crypto.CreateEncryptor(byteKey, byteIV);
            // PKCS7 always adds padding: 5 bytes become one 16-byte block, and exactly 16 bytes
            // become 32. As Base64 those are 24 and 44 characters.
            byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            encryptor.Dispose();

            // Convert the encrypted cipher text bytes into a readable string
            return Convert.ToBase64String(cipherBytes);
        }
    }

    /// <summary>
    /// Inverse of the three-string Encrypt. plainText here holds Base64 ciphertext, and
    /// FromBase64String throws FormatException if it is malformed.
    /// </summary>
    public static string Dencrypt(string plainText, string key, string iv)
    {
        {
            byte[] byteKey = Encoding.UTF8.GetBytes(key);
            byte[] byteIV = Encoding.UTF8.GetBytes(iv);

            byte[] plainBytes = Convert.FromBase64String(plainText);

            var crypto = Aes.Create("AesCryptoServiceProvider");

            if (crypto == null)
            {
                return string.Empty;
            }

            crypto.Padding = PaddingMode.PKCS7;
            crypto.Mode = CipherMode.CBC;
            crypto.Key = byteKey;
            crypto.IV = byteIV;

            ICryptoTransform encryptor = crypto.CreateDecryptor(byteKey, byteIV);
            byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            encryptor.Dispose();

            return Encoding.UTF8.GetString(cipherBytes);
        }
    }

    public static string Decrypt(string cipherText, SecureString passPhrase)
    {
        StringBuilder testContent = new StringBuilder(dataLength);
        // The encode count is overwritten; only the decode count bounds the IV text.
        int result = TrySimpleEncode("IV_SEED_16_CHARS", testContent, dataLength);
        string v = testContent.ToString();
        // Cleared so the decoded text is not appended after the encoded text.
        testContent.Clear();
        result = TrySimpleDecode(v, testContent, dataLength);
        return Dencrypt(cipherText, SecureStringToString(passPhrase), testContent.ToString().Substring(0, result));
    }

    public static SecureString DefaultPass
    {
        get
        {
            // Each read builds a new SecureString.
            return GetPwdSecurity("DEFAULT_PASS_KEY");
        }
    }

    public static SecureString GetPwdSecurity(string value)
    {
        SecureString result = new SecureString();
        // A null value yields an empty SecureString.
        if (value != null)
        {
            foreach (char c in value.ToString())
            {
                result.AppendChar(c);
            }
        }
        return result;
    }

    /// <summary>
    /// Converts SecureString to string   
    /// </summary>
    public static string SecureStringToString(SecureString value)
    {
        IntPtr valuePtr = IntPtr.Zero;
        try
        {
            valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
            return Marshal.PtrToStringUni(valuePtr);
        }
        finally
        {
            // Runs on success and on failure, zeroing and freeing the unmanaged UTF-16 copy. The
            // returned managed string stays in memory.
            Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
        }
    }
}
