using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    /// <summary>
    /// The security categories, kept in tables SecCate, SecPerm, SecMember and DmsSecEntry. Any signed-in user reads
    /// them; only a system administrator changes them.
    /// </summary>
    public partial class PermissionManagement : EDoc2ServiceBase, IPermissionManagement, IBaseManagement
    {
        private DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        public int GetSecCateList(string token, out List<SecCate> cateList)
        {
            int result = CheckUser(token, false);
            cateList = result == (int)EDocErrorCode.Success ? Data.SecCateDataProvider.Select().OrderBy(c => c.CateId).ToList() : null;
            return result;
        }

        /// <summary>
        /// Makes the category; an empty name is refused (InvalidArgument), so is one another category has.
        /// </summary>
        public int CreateSecCate(string token, SecCate cate, out int cateId)
        {
            cateId = 0;
            int result = CheckName(token, cate);
            if (result == (int)EDocErrorCode.Success)
            {
                cateId = Convert.ToInt32(Data.SecCateDataProvider.Insert(new SecCate { CateName = cate.CateName.Trim() }));
            }
            return result;
        }

        public int ChangeSecCate(string token, SecCate cate)
        {
            int result = CheckName(token, cate);
            SecCate stored = Data.SecCateDataProvider.SelectFirstOrDefault(c => c.CateId == cate.CateId);
            if (result == (int)EDocErrorCode.Success && stored == null)
            {
                result = (int)EDocErrorCode.Unsuccessful;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                stored.CateName = cate.CateName.Trim();
                Data.SecCateDataProvider.Update(stored);
            }
            return result;
        }

        /// <summary>
        /// Deletes the category with its levels' permissions, its members' levels and the levels set with it.
        /// </summary>
        public int DeleteSecCate(string token, int cateId)
        {
            int result = CheckUser(token, true);
            if (result == (int)EDocErrorCode.Success)
            {
                Data.SecPermDataProvider.Query(p => p.CateId == cateId).ToList().ForEach(p => Data.SecPermDataProvider.Delete(p));
                Data.SecMemberDataProvider.Query(m => m.CateId == cateId).ToList().ForEach(m => Data.SecMemberDataProvider.Delete(m));
                Data.DmsSecEntryDataProvider.Query(e => e.CateId == cateId).ToList().ForEach(e => Data.DmsSecEntryDataProvider.Delete(e));
                Data.SecCateDataProvider.DeleteByPrimaryKeys(cateId);
            }
            return result;
        }

        public int GetSecPermList(string token, int cateId, out List<SecPerm> permList)
        {
            int result = CheckUser(token, false);
            permList = result == (int)EDocErrorCode.Success ? Data.SecPermDataProvider.Query(p => p.CateId == cateId).OrderBy(p => p.PermLevel).ToList() : null;
            return result;
        }

        /// <summary>
        /// The category's levels' permissions become those given.
        /// </summary>
        public int SetSecPerms(string token, int cateId, List<SecPerm> permList)
        {
            int result = CheckCate(token, cateId);
            if (result == (int)EDocErrorCode.Success)
            {
                Data.SecPermDataProvider.Query(p => p.CateId == cateId).ToList().ForEach(p => Data.SecPermDataProvider.Delete(p));
                permList.ForEach(p => Data.SecPermDataProvider.Insert(p));
            }
            return result;
        }

        public int GetSecMemberList(string token, int cateId, out List<SecMember> memberList)
        {
            int result = CheckUser(token, false);
            memberList = result == (int)EDocErrorCode.Success ? Data.SecMemberDataProvider.Query(m => m.CateId == cateId).ToList() : null;
            return result;
        }

        /// <summary>
        /// The category's members and their levels become those given.
        /// </summary>
        public int SetSecMembers(string token, int cateId, List<SecMember> memberList)
        {
            int result = CheckCate(token, cateId);
            if (result == (int)EDocErrorCode.Success)
            {
                Data.SecMemberDataProvider.Query(m => m.CateId == cateId).ToList().ForEach(m => Data.SecMemberDataProvider.Delete(m));
                memberList.ForEach(m => Data.SecMemberDataProvider.Insert(m));
            }
            return result;
        }

        public int GetSecEntry(string token, int entryType, int entryId, out SecEntry entry)
        {
            int result = CheckUser(token, false);
            DmsSecEntryDataEntity stored = result == (int)EDocErrorCode.Success ? Data.DmsSecEntryDataProvider.SelectFirstOrDefault(e => e.EntryType == entryType && e.EntryId == entryId) : null;
            entry = stored == null ? null : new SecEntry { EntryType = stored.EntryType, EntryId = stored.EntryId, CateId = stored.CateId, EntryLevel = stored.EntryLevel };
            return result;
        }

        /// <summary>
        /// Sets (adds or replaces) the folder's or file's level in a category (category 0: it has none).
        /// </summary>
        public int SetSecEntry(string token, SecEntry entry)
        {
            int result = entry.CateId == 0 ? CheckUser(token, true) : CheckCate(token, entry.CateId);
            if (result == (int)EDocErrorCode.Success)
            {
                Data.DmsSecEntryDataProvider.Query(e => e.EntryType == entry.EntryType && e.EntryId == entry.EntryId).ToList().ForEach(e => Data.DmsSecEntryDataProvider.Delete(e));
                if (entry.CateId != 0)
                {
                    Data.DmsSecEntryDataProvider.Insert(new DmsSecEntryDataEntity { EntryType = entry.EntryType, EntryId = entry.EntryId, CateId = entry.CateId, EntryLevel = entry.EntryLevel });
                }
            }
            return result;
        }

        private int CheckUser(string token, bool administrator)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success && administrator && user.Role != UserRole.SystemAdministrator)
            {
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            return result;
        }

        private int CheckCate(string token, int cateId)
        {
            int result = CheckUser(token, true);
            if (result == (int)EDocErrorCode.Success && Data.SecCateDataProvider.SelectFirstOrDefault(c => c.CateId == cateId) == null)
            {
                result = (int)EDocErrorCode.Unsuccessful;
            }
            return result;
        }

        private int CheckName(string token, SecCate cate)
        {
            int result = CheckUser(token, true);
            string name = (cate.CateName ?? string.Empty).Trim();
            if (result == (int)EDocErrorCode.Success && name.Length == 0)
            {
                result = (int)EDocErrorCode.InvalidArgument;
            }
            if (result == (int)EDocErrorCode.Success && Data.SecCateDataProvider.QueryCount(c => c.CateName == name && c.CateId != cate.CateId) > 0)
            {
                result = (int)EDocErrorCode.DuplicatedObject;
            }
            return result;
        }
    }
}
