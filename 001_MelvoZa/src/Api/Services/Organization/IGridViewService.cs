namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The saved column views of the user lists.
    /// </summary>
    public interface IGridViewService
    {
    }
}
