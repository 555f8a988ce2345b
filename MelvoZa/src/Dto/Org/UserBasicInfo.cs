namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user as the lists of users of other services carry it.
    /// </summary>
    public class UserBasicInfo : UserInfo
    {
    }
}
