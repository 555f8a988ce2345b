namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Groups of users.
    /// </summary>
    public interface IGroupService
    {
    }
}
