using ZenviVel.Utilities;

namespace ZenviVel.UserCenter;

/// <summary>
/// The signed-in account as stored in the app settings. An empty CustId means no one is signed in.
/// </summary>
public class BriveriaUser
{
    public string LoginUser { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string CustId { get; set; } = string.Empty;
    public string Ticket { get; set; } = string.Empty;

    public BriveriaUser()
    {
        Refresh();
    }

    /// <summary>
    /// Reloads the user from the stored settings.
    /// </summary>
    public void Refresh()
    {
        LoginUser = AppConfigHelper.UserName;
        Email = AppConfigHelper.Email;
        CustId = AppConfigHelper.CusID;
        Ticket = AppConfigHelper.Ticket;
    }
}
