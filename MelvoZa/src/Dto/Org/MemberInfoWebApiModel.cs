namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A member of the organisation (user, department, position or group) as the REST API gives it; MemberArea is its MemberType number.
    /// </summary>
    public class MemberInfoWebApiModel
    {
        public string Id { get; set; }

        public int IdentityId { get; set; }

        public string Name { get; set; }

        public int MemberArea { get; set; }
    }
}
