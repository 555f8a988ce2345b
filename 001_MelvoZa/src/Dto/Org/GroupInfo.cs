namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A group of users.
    /// </summary>
    public class GroupInfo
    {
    }
}
