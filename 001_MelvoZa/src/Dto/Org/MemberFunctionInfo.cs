namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The right of one member on a function.
    /// </summary>
    public class MemberFunctionInfo
    {
        public string MemberId { get; set; }

        public MemberType MemberType { get; set; }

        public FunctionPermission PermissionValue { get; set; }
    }
}
