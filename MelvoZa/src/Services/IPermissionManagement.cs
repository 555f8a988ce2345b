using System.Collections.Generic;
using MelvoZa.Data.DataEntities;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    /// <summary>
    /// The security categories: their levels' permissions, the members' levels and the folders' and files' levels.
    /// </summary>
    public partial interface IPermissionManagement
    {
        int GetSecCateList(string token, out List<SecCate> cateList);

        int CreateSecCate(string token, SecCate cate, out int cateId);

        int ChangeSecCate(string token, SecCate cate);

        int DeleteSecCate(string token, int cateId);

        int GetSecPermList(string token, int cateId, out List<SecPerm> permList);

        int SetSecPerms(string token, int cateId, List<SecPerm> permList);

        int GetSecMemberList(string token, int cateId, out List<SecMember> memberList);

        int SetSecMembers(string token, int cateId, List<SecMember> memberList);

        int GetSecEntry(string token, int entryType, int entryId, out SecEntry entry);

        int SetSecEntry(string token, SecEntry entry);
    }
}
