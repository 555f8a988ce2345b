namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user's permission on a group: 0 none, 1 display, 2 edit.
    /// </summary>
    public interface IEDoc2UserGroupPermission
    {
        int UserId { get; }

        int Permission { get; }
    }
}
