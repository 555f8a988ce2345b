namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The basic facts of a user.
    /// </summary>
    public class BasicInfo : OrgBasicInfo
    {
        public virtual string Account { get; set; }

        public virtual string Email { get; set; }

        public virtual UserStatus Status { get; set; }

        public virtual UserRole Role { get; set; }
    }
}
