// Stand-in for the H.IpcGenerators package (not served): the request and reply envelopes that the
// client and the server exchange as JSON text.
namespace H.IpcGenerators;

public enum RpcRequestType
{
    RunMethod,
    ReturnMethodResult,
}

public class RpcRequest
{
    public RpcRequest(RpcRequestType type)
    {
        Type = type;
    }

    public RpcRequestType Type { get; set; }
}

public class RunMethodRequest : RpcRequest
{
    public RunMethodRequest() : base(RpcRequestType.RunMethod)
    {
    }

    public string Name { get; set; } = string.Empty;
}

public class ReturnMethodResultRequest : RpcRequest
{
    public ReturnMethodResultRequest() : base(RpcRequestType.ReturnMethodResult)
    {
    }

    public ReturnMethodResultRequest(bool isSuccessful, string? errorMessage) : this()
    {
        IsSuccessful = isSuccessful;
        ErrorMessage = errorMessage;
    }

    /// <summary>
    /// Name of the result's type, e.g. "Boolean"; empty when the reply carries no result.
    /// </summary>
    public string ResultType { get; set; } = string.Empty;

    public bool IsSuccessful { get; set; }

    public string? ErrorMessage { get; set; }
}

public class ReturnMethodResultRequest<T> : ReturnMethodResultRequest
{
    public ReturnMethodResultRequest()
    {
    }

    public ReturnMethodResultRequest(T result) : base(true, null)
    {
        Result = result;
        ResultType = typeof(T).Name;
    }

    public T? Result { get; set; }
}

public static class ReturnMethodResultFactory
{
    public static ReturnMethodResultRequest<T> Create<T>(T result) => new(result);
}
