/*
 * A Serilog file hook that, when IsEncryption is set, wraps each opened log file stream in an
 * AES-CBC encrypting CryptoStream. The key and IV are the UTF-8 bytes of Key and IV. Otherwise it
 * returns whatever the base hook gives back.
 */
using Serilog.Sinks.File;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZenviVel.Utilities;

public class EncryLifecycleHooks : FileLifecycleHooks
{
    public bool IsEncryption { get; set; }
    public string Key { get; set; } = "REPLACE_KEY_16CH";
    public string IV { get; set; } = "REPLACE_IV2_16CH";
    public override void OnFileDeleting(string path)
    {
        base.OnFileDeleting(path);
    }

    public override Stream OnFileOpened(string path, Stream underlyingStream, Encoding encoding)
    {
        if (IsEncryption)
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(Key);
            aes.IV = Encoding.UTF8.GetBytes(IV);
            aes.Mode = CipherMode.CBC;
            // Zero padding fills the last block with zero bytes, so a reader must strip trailing
            // zeros after decrypting.
            aes.Padding = PaddingMode.Zeros;
            var cryptoStream = new CryptoStream(underlyingStream, aes.CreateEncryptor(), CryptoStreamMode.Write);

            return cryptoStream;
        }
        else
        {
            return base.OnFileOpened(path, underlyingStream, encoding);
        }
    }
}
