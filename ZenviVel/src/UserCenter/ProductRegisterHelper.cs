using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using ZenviVel.Utilities;

namespace ZenviVel.UserCenter;

/// <summary>
/// Product registration calls to the account service of the stored account region.
/// </summary>
public static class ProductRegisterHelper
{
    /// <summary>
    /// Registers the serial number to the customer and returns the service's status code
    /// (1 success; see UserCenterPage.RegisterProductResult). A missing status reads as 0, data lost.
    /// </summary>
    public static async Task<int> RegisterProduct(string cusId, string serialNumber)
    {
        var result = JsonConvert.DeserializeObject<JObject>(await PostAsync("register_product", new { cus_id = cusId, serial_no = serialNumber }));
        return (int?)result?["status"] ?? 0;
    }

    /// <summary>
    /// Products registered to the customer; empty when the request fails.
    /// </summary>
    public static async Task<List<Products>> GetUserOwnership(string cusId, ILogger logger)
    {
        try
        {
            return JsonConvert.DeserializeObject<List<Products>>(await PostAsync("user_ownership", new { cus_id = cusId })) ?? new List<Products>();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Get user ownership failed");
            return new List<Products>();
        }
    }

    /// <summary>
    /// The registration of a serial number, or null when no one has registered it. A failed
    /// request throws.
    /// </summary>
    public static async Task<Products> GetProductOwnership(string serialNumber, ILogger logger)
    {
        var product = JsonConvert.DeserializeObject<Products>(await PostAsync("product_ownership", new { serial_no = serialNumber }));
        logger.LogInformation("Product {SerialNumber} registered : {IsRegistered}", serialNumber, product != null);
        return product;
    }

    private static Task<string> PostAsync(string action, object request)
    {
        return AccountHelper.CallAsync(AppConfigHelper.AccountRegion, action, request);
    }
}
