namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A member's permission on an organisation object.
    /// </summary>
    public class PermissionInfo
    {
    }
}
