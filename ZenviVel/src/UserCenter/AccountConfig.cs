namespace ZenviVel.UserCenter;

/// <summary>
/// The mass-deploy file (FileHelper.ConfigFilePath, JSON) naming the account the app is deployed
/// with.
/// </summary>
public class AccountConfig
{
    public string CusId { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
}
