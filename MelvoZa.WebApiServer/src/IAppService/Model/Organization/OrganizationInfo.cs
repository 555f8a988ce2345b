namespace MelvoZa.IAppService.Model.Organization
{
    /// <summary>
    /// An organisation node as the AppService API hands it out (mapped from MelvoZa.Dto.Org.OrganizationInfo).
    /// </summary>
    public class OrganizationInfo
    {
    }
}
