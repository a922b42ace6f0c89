using CydaVia;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using ZenviVel.Utilities;

namespace ZenviVel.UserCenter;

/// <summary>
/// Client of the account service. Each call goes through the service's contract to the service of
/// CurrentRegion and succeeds when the call does.
/// </summary>
public class AccountHelper : IAccountHelper
{
    private static readonly string GlobalServiceUrl = "https://account.example/BriveriaService.asmx";
    private static readonly string CNServiceUrl = "https://account-cn.example/BriveriaService.asmx";

    private static readonly Lazy<AccountHelper> lazy = new Lazy<AccountHelper>(() => new AccountHelper());
    public static AccountHelper Instance { get { return lazy.Value; } }

    public AccountRegion CurrentRegion { get; set; } = AccountRegion.Global;

    private AccountHelper() { }

    /// <summary>
    /// Calls the account service of the region with the request's JSON, naming its action, as input
    /// and returns the call's result; the product registration and app event calls go to the same
    /// service. A failed call throws.
    /// </summary>
    internal static async Task<string> CallAsync(AccountRegion region, string action, object request)
    {
        var input = JObject.FromObject(request);
        input["action"] = action;
        var factory = new ChannelFactory<BriveriaServiceSoap>(new BasicHttpBinding(BasicHttpSecurityMode.Transport),
            new EndpointAddress(region == AccountRegion.CN ? CNServiceUrl : GlobalServiceUrl));
        try
        {
            var response = await factory.CreateChannel().callAsync(new callRequest { input = input.ToString(Formatting.None) });
            return response.callResult;
        }
        finally
        {
            factory.Abort();
        }
    }

    /// <summary>
    /// Signs in with email and password; returns the ticket, or an empty string on failure.
    /// </summary>
    public async Task<string> Login(string email, string password, ILogger logger)
    {
        var result = await PostAsync("login", new { email, password }, logger);
        return (string)result?["ticket"] ?? string.Empty;
    }

    /// <summary>
    /// Resolves the ticket to its customer and stores the customer ID, email and user name.
    /// </summary>
    public async Task<bool> GetUserId(string ticket, ILogger logger)
    {
        var result = await PostAsync("cus_id", new { ticket }, logger);
        var cusId = (string)result?["cus_id"];
        if (string.IsNullOrEmpty(cusId))
            return false;

        AppConfigHelper.CusID = cusId;
        AppConfigHelper.Email = (string)result["email"];
        AppConfigHelper.UserName = (string)result["user_name"];
        return true;
    }

    public async Task<bool> CheckTicket(string ticket, ILogger logger)
    {
        return await PostAsync("check_ticket", new { ticket }, logger) != null;
    }

    public async Task<bool> EraseTicket(string ticket, ILogger logger)
    {
        return await PostAsync("erase_ticket", new { ticket }, logger) != null;
    }

    /// <summary>
    /// Sends the signed-in customer's privacy agreement; once accepted it is stored locally too.
    /// </summary>
    public async Task<bool> PrivacyAgreentments(bool status, ILogger logger)
    {
        if (await PostAsync("privacy_agreement", new { ticket = AppConfigHelper.Ticket, cus_id = AppConfigHelper.CusID, agreement = status }, logger) == null)
            return false;

        AppConfigHelper.PrivacyPolicyAgreement = status;
        return true;
    }

    /// <summary>
    /// Returns the answer as a JSON object (empty when the body is empty), or null when the request
    /// fails.
    /// </summary>
    private async Task<JObject> PostAsync(string action, object request, ILogger logger)
    {
        try
        {
            var body = await CallAsync(CurrentRegion, action, request);
            return string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Account request {Action} failed", action);
            return null;
        }
    }
}
