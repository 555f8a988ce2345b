using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// The right of one member on one function.
    /// </summary>
    public class MemberFunctionWebApiModel
    {
        public MemberFunctionWebApiModel() { }

        public MemberFunctionWebApiModel(MemberFunctionInfo info)
        {
            this.functionId = info.FunctionId;
            this.memberId = info.MemberId;
            this.memberName = info.MemberName;
            this.memberType = info.MemberType;
            this.permValue = info.PermissionValue;
        }

        public string functionId { get; set; }
        public string memberId { get; set; }
        public string memberName { get; set; }
        public MemberType memberType { get; set; }
        public FunctionPermission permValue { get; set; }
    }
}
