namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Users of the organisation.
    /// </summary>
    public interface IUserService
    {
    }
}
