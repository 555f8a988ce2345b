using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Taking a member's rights on all functions away.
    /// </summary>
    public partial interface IFunctionService
    {
        void DeleteMember(string operatorId, string memberId, MemberType memberType);
    }
}
