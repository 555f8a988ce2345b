namespace MelvoZa.PermCtrl.OrgPerm
{
    /// <summary>
    /// A member that function rights can be given to as a role: its number, name and member type.
    /// </summary>
    public class EDoc2PermRole
    {
        public int RoleId { get; set; }

        public string RoleName { get; set; }

        public int RoleType { get; set; }
    }
}
