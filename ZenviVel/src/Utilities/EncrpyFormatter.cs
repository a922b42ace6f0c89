/*
 * A Serilog text formatter that writes one line per event: timestamp with offset, a three-letter
 * level, the type name of the caller found by CallMethodBase, the rendered message, and any
 * exception text. When IsEncryption is set, the whole line is replaced by StringCipher.Encrypt of
 * it using Key and IV before it is written.
 */
using Serilog.Events;
using Serilog.Formatting;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ZenviVel.Utilities;

public class EncrpyFormatter : ITextFormatter
{
    public bool IsEncryption { get; set; }
    public string Key { get; set; } = "REPLACE_WITH_32_CHARACTER_KEY_00";
    public string IV { get; set; } = "REPLACE_IV_16CHR";
    public EncrpyFormatter(bool isEncryption = false)
    {
        IsEncryption = isEncryption;
    }
    public void Format(LogEvent logEvent, TextWriter output)
    {
        var method = CallMethodBase();
        var message = logEvent.RenderMessage(null);
        // Level names are upper-cased and cut to three letters, so Information becomes INF and
        // Warning becomes WAR. A null caller leaves the brackets empty, and a null exception adds
        // nothing after the message.
        var data = $"{logEvent.Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{logEvent.Level.ToString().ToUpper()[..3]}] [{method?.ReflectedType?.Name}] {message} {logEvent.Exception}";
        if (IsEncryption)
        {
            data = StringCipher.Encrypt(data, Key, IV);
        }

        output.WriteLine(data);
    }

    /// <summary>
    /// Walks the stack to find the first frame whose declaring type lives in a ZenviVel
    /// namespace, so the log names the caller rather than Serilog internals.
    /// </summary>
    private static MethodBase? CallMethodBase()
    {
        var trace = new StackTrace();
        int idx = 5; //找到真正不是這些方法的呼叫位置
        while (idx < trace.FrameCount)
        {
            var frameLog = trace.GetFrame(idx);
            var mBase = frameLog?.GetMethod();
            if (mBase?.ReflectedType == null)
            {
                idx++;
                continue;
            }

            //namespace 要有 ZenviVel
            if (mBase?.ReflectedType?.Namespace?.Contains("ZenviVel") == true)
            {
                return mBase!;
            }
            idx++;
        }

        // Null is returned when no frame from index 5 onward belongs to a matching namespace, and
        // Format then prints empty brackets.
        return null;
    }
}
