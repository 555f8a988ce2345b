namespace MelvoZa.WebApiServer.Areas.Api.Models.Organization
{
    /// <summary>
    /// The kind of member a REST model stands for (MemberArea); the numbers are those of MemberType.
    /// </summary>
    public enum PriroRoMemberArea
    {
        User = 1,
        Department = 2,
        Position = 4,
        Group = 8
    }
}
