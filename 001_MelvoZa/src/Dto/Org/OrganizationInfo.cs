namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A node of the organisation tree (department or position) with its children.
    /// </summary>
    public class OrganizationInfo
    {
    }
}
