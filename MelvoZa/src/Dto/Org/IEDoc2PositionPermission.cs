namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user's permission on a position of the organisation: 0 none, 1 display, 2 edit.
    /// </summary>
    public interface IEDoc2PositionPermission
    {
        int UserId { get; }

        int Permission { get; }
    }
}
