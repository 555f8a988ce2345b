namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The organisation tree of departments and positions.
    /// </summary>
    public partial interface IOrganizationService
    {
    }
}
