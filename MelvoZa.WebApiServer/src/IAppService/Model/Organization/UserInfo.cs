namespace MelvoZa.IAppService.Model.Organization
{
    /// <summary>
    /// A user as the AppService API hands it out (mapped from MelvoZa.Dto.Org.UserInfo).
    /// </summary>
    public class UserInfo
    {
    }
}
