namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Permissions on organisation objects.
    /// </summary>
    public interface IPermissionService
    {
    }
}
