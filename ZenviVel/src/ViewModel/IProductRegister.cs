namespace ZenviVel.ViewModel;

/// <summary>
/// Shows the result code of a product registration.
/// </summary>
public interface IProductRegister
{
    /// <summary>
    /// Show the information of registration status.
    /// </summary>
    /// <param name="statusCode"></param>
    void RegisterProductResult(int statusCode);
}
