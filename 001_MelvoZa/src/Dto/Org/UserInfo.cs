namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user of the organisation.
    /// </summary>
    public class UserInfo
    {
    }
}
