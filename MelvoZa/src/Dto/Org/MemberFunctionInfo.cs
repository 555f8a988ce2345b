namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The right of one member on a function.
    /// </summary>
    public class MemberFunctionInfo
    {
        public string FunctionId { get; set; }

        public string MemberName { get; set; }

        public string MemberId { get; set; }

        public MemberType MemberType { get; set; }

        public FunctionPermission PermissionValue { get; set; }
    }
}
