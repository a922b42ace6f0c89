// Stand-in for the H.Formatters package (not served): turns pipe messages into bytes and back.
using System.Text;
using Newtonsoft.Json;

namespace H.Formatters;

public interface IFormatter
{
    byte[] Serialize(object? obj);

    T? Deserialize<T>(byte[]? bytes);
}

/// <summary>
/// One message is the UTF-8 text of its JSON form.
/// </summary>
public class NewtonsoftJsonFormatter : IFormatter
{
    public byte[] Serialize(object? obj) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));

    public T? Deserialize<T>(byte[]? bytes) =>
        bytes == null || bytes.Length == 0 ? default : JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
}
