using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.Core.Services.Organization
{
    public partial class FunctionService
    {
        public void DeleteMember(string operatorId, string memberId, MemberType memberType)
        {
            int type = (int)memberType;
            Delete(m => m.MemberId == memberId && m.MemberType == type);
        }
    }
}
