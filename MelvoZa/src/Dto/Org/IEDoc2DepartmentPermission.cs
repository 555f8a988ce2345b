namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user's permission on a department of the organisation: 0 none, 1 display, 2 edit.
    /// </summary>
    public interface IEDoc2DepartmentPermission
    {
        int UserId { get; }

        int Permission { get; }
    }
}
