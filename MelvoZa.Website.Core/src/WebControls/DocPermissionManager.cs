/*
 * Exposes handlers for the document permission admin pages: each one reads posted form fields,
 * calls a back-end manager reached through WebsiteUtility.Instance with the current user token
 * where the call takes one, and writes the outcome into the dictionary the caller passes in. Most
 * handlers put a numeric status under "result" and their payload under further keys. One group
 * maintains permission categories and their localized names and summaries. The other, in the 密级
 * region, maintains security categories, their permission rows, their members and the security
 * setting of single entries. No state is kept between calls apart from the request itself, and the
 * only shared helper is GetPermListParam, which parses the permission-row text for
 * SetSecPermsOfCate.
 */
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Form;
using MelvoZa.Package.Log;
using MelvoZa.PermCtrl;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Watermark;
using Newtonsoft.Json;
using Nest;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Every handler fills the caller's dictionary in place and returns nothing, so the caller
    /// decides how that dictionary is sent back.
    /// </summary>
    public class DocPermissionManager : RichClientControl
    {
        //返回权限类型
        protected Dictionary<string, object> GetPermissionTypeDic(IDocPermissionTypeInfo permissionTypeInfo)
        {
            // Copies four fields of one permission type into keys named index, sortOrder, name and
            // level. These keys are the names the serialized list carries.
            Dictionary<string, object> returnResult = new Dictionary<string, object>
            {
                {"index",permissionTypeInfo.Index},
                {"sortOrder",permissionTypeInfo.SortOrder},
                {"name",permissionTypeInfo.Name},
                {"level",permissionTypeInfo.Level},
            };

            return returnResult;
        }

        protected List<Dictionary<string, object>> GetPermissionTypeInfoList()
        {
            //这里返回的是权限
            List<IDocPermissionTypeInfo> permissionTypeInfos;
            // Only the out list is used here, and the call's return code is not read. The output
            // keeps the order in which the manager returns the types.
            WebsiteUtility.Instance.DocumentManagement.GetDocPermissionTypes(WebsiteUtility.CurrentUserToken, out permissionTypeInfos);
            List<Dictionary<string, object>> permissionTypes = new List<Dictionary<string, object>>();
            foreach (IDocPermissionTypeInfo permissionTypeInfo in permissionTypeInfos)
            {
                permissionTypes.Add(GetPermissionTypeDic(permissionTypeInfo));
            }
            return permissionTypes;
        }

        protected void CreatePermCategory(Dictionary<string, object> result)
        {
            // The six integer fields are passed on unchanged, so their meaning is whatever the
            // back-end CreatePermCategory gives them.
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            int perm = Convert.ToInt32(Context.Request.Form["perm"]);
            int permFolders = Convert.ToInt32(Context.Request.Form["permFolders"]);
            int permFiles = Convert.ToInt32(Context.Request.Form["permFiles"]);
            int permFileVers = Convert.ToInt32(Context.Request.Form["permFileVers"]);
            int permFileAttachs = Convert.ToInt32(Context.Request.Form["permFileAttachs"]);//附件权限
            string languageCode = Context.Request.Form["languageCode"].ToString();
            string permName = Context.Request.Form["permName"].ToString();
            // The literal text "undefined" in permSummary becomes null, so a summary the client
            // never set is not stored as that word.
            string permSummary = Context.Request.Form["permSummary"].ToString() == "undefined" ? null : Context.Request.Form["permSummary"].ToString();
            string strCategory = Context.Request.Form["strCategory"].ToString();
            int cateId, instanceId;
            string repeatName;
            // The new category id, its instance id and repeatName all come back through out
            // parameters and are returned to the client together with the status code.
            int resultId = WebsiteUtility.Instance.DocumentManagement.CreatePermCategory(WebsiteUtility.CurrentUserToken
                , entryType, perm, permFolders, permFiles, permFileVers, languageCode, permName, permSummary, permFileAttachs, strCategory, out cateId, out instanceId, out repeatName);
            result["result"] = resultId;
            result["cateId"] = cateId;
            result["instanceId"] = instanceId;
            result["repeatName"] = repeatName;
        }

        protected void ChangePermCategory(Dictionary<string, object> result)
        {
            int instanceId = Convert.ToInt32(Context.Request.Form["instanceId"]);
            int cateId = Convert.ToInt32(Context.Request.Form["cateId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            int perm = Convert.ToInt32(Context.Request.Form["perm"]);
            int permFolders = Convert.ToInt32(Context.Request.Form["permFolders"]);
            int permFiles = Convert.ToInt32(Context.Request.Form["permFiles"]);
            int permFileVers = Convert.ToInt32(Context.Request.Form["permFileVers"]);
            int permFileAttachs = Convert.ToInt32(Context.Request.Form["permFileAttachs"]);
            string languageCode = Context.Request.Form["languageCode"].ToString();
            string permName = Context.Request.Form["permName"].ToString();
            string permSummary = Context.Request.Form["permSummary"].ToString() == "undefined" ? null : Context.Request.Form["permSummary"].ToString();
            string strCategory = Context.Request.Form["strCategory"].ToString();
            // repeatName starts empty and is passed by ref, so the client gets an empty string
            // unless the manager writes to it.
            string repeatName = string.Empty;

            int resultId = WebsiteUtility.Instance.DocumentManagement.ChangePermCategory(WebsiteUtility.CurrentUserToken, instanceId, cateId, entryType, perm
                , permFolders, permFiles, permFileVers, languageCode, permName, permSummary, permFileAttachs, strCategory, ref repeatName);
            result["result"] = resultId;
            result["repeatName"] = repeatName;
        }
        /// <summary>
        /// 修改权限类型页面
        /// </summary>
        /// <param name="result"></param>
        protected void DeletePermCategory(Dictionary<string, object> result)
        {
            string cateId = Context.Request.Form["cateId"].ToString();
            string languageCode = Context.Request.Form["languageCode"].ToString();
            // Ids are split on newlines but language codes on commas. The id at position i is
            // deleted with the language code at the same position, so the language list needs at
            // least as many entries as the id list.
            string[] strCateId = cateId.Split('\n');
            string[] strLangaugeCode = languageCode.Split(',');
            int resultId = 0;
            for (int i = 0; i < strCateId.Length; i++)
            {
                int id = Convert.ToInt32(strCateId[i]);
                // A category that is still in use is not deleted. It sets the status to 3802
                // instead.
                bool state = WebsiteUtility.Instance.DocumentManagement.IsPermCateUsing(id);
                if (!state)
                {
                    resultId = WebsiteUtility.Instance.DocumentManagement.DeletePermCategory(WebsiteUtility.CurrentUserToken, id, strLangaugeCode[i]);
                }
                else
                {
                    resultId = 3802;
                }

            }

            // resultId is overwritten on every pass, so the client sees only the outcome for the
            // last id. For ids "5\n6", where 5 is deleted and 6 is in use, the result is 3802.
            result["result"] = resultId;
        }
        //修改权限
        protected void GetPermCategoryList(Dictionary<string, object> result)
        {
            string language = (string)Context.Request.Form["language"];
            int resultId;
            List<PermCategory> permCategories;
            // This overload takes no user token and filters only by language.
            resultId = WebsiteUtility.Instance.EDoc2Managers.PermCategoryManager.GetPermCategoryList(language, out permCategories);
            if (resultId == 0 && permCategories != null)
            {
                // Categories with EntryType 1 go under folderPermCategories and those with 2 go
                // under filePermCategories. Any other type appears in neither list, and neither
                // key is set when the call fails.
                result["folderPermCategories"] = permCategories.Where(x => x.EntryType == 1);
                result["filePermCategories"] = permCategories.Where(x => x.EntryType == 2);
            }
            result["result"] = resultId;
        }

        protected void GetTeamPermCategoryList(Dictionary<string, object> result)
        {
            string language = (string)Context.Request.Form["language"];
            int resultId;
            List<PermCategory> permCategories;
            // Team categories are returned as one list with no split by entry type.
            resultId = WebsiteUtility.Instance.EDoc2Managers.PermCategoryManager.GetTeamPermCategoryList(language, out permCategories);
            if (resultId == 0 && permCategories != null)
            {
                result["permCategories"] = permCategories;
            }
            result["result"] = resultId;
        }
        //修改权限类型
        protected void GetPermissionCateNameAndSummary(Dictionary<string, object> result)
        {
            int cateId = Convert.ToInt32(Context.Request.Form["cateId"]);
            string language = (string)Context.Request.Form["language"];

            String permCateName;
            String permCateSummary;
            // The name and summary are for one category in one language. The requested language is
            // echoed back so the client can tell which translation it received.
            int resultId = WebsiteUtility.Instance.DocumentManagement.GetPermissionCateNameAndSummary(WebsiteUtility.CurrentUserToken, cateId, language, out permCateName, out permCateSummary);
            result["permCateName"] = permCateName;
            result["permCateSummary"] = permCateSummary;
            result["language"] = language;
            result["result"] = resultId;
        }

        /// <summary>
        /// Gives the JSON shape used by both category-list handlers below: the name, the summary
        /// and the language of one category.
        /// </summary>
        private class _pramListNmaeAndSummary
        {
            public string permCateName { get; set; }
            public string permCateSummary { get; set; }
            public string language { get; set; }
        }
        /// <summary>
        /// //点击修改权限类型首页的时候
        /// </summary>
        /// <param name="result"></param>
        protected void GetPermissionCateById(Dictionary<string, object> result)
        {
            List<PermCategory> cateList1, cateList2;
            string language = (string)Context.Request.Form["language"];
            // Fetches the type 1 and type 2 lists for the chosen language and merges them into
            // cateList1, with the type 1 entries first. Each entry is then reduced to the three
            // public fields.
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, language, out cateList1);
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 2, language, out cateList2);
            cateList1.AddRange(cateList2);
            result["cateList"] = cateList1.Select(x => new _pramListNmaeAndSummary { permCateName = x.Name, language = x.Language, permCateSummary = x.Summary });
        }
        protected void GetPermissionCateInfoById(Dictionary<string, object> result)
        {
            // int.Parse throws on a missing or non-numeric cateId, while instanceId goes through
            // Convert.ToInt32.
            int cateId = int.Parse(Context.Request.Form["cateId"].ToString());
            int instanceId = Convert.ToInt32(Context.Request.Form["instanceId"]);
            List<DmsStringResourceDataEntity> stringRes;
            // The resource keys are built as dms_permCate_{instanceId}_{cateId}_name and _summary, e.g.
            // instance 3 and category 12 give "dms_permCate_3_12_name". Both ids must match the ones
            // used when the category was created.
            string name = string.Format("dms_permCate_{0}_{1}_name", instanceId, cateId);
            WebsiteUtility.Instance.EDoc2Managers.EDoc2StringResourceManager.SelectSelectBySrName(name, out stringRes);
            // Replace turns "dms_permCate_3_12_name" into "dms_permCate_3_12_summary". The prefix
            // contains no "_name", so only the suffix changes. Summary rows are appended after the
            // name rows.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2StringResourceManager.SelectSelectBySrName(name.Replace("_name", "_summary"), out List<DmsStringResourceDataEntity> summaries);
            stringRes.AddRange(summaries);
            List<PermCategory> cateList = new List<PermCategory>();
            // One object per language slot. A slot that no row matches keeps null name, summary
            // and language.
            PermCategory en = new PermCategory();
            PermCategory zh_cn = new PermCategory();
            PermCategory zh_tw = new PermCategory();
            PermCategory ja = new PermCategory();
            // Rows with "_name" in SrName fill Name; the "_summary" rows fill Summary. Any language
            // other than zh-cn, en and ja lands in the zh_tw slot, and a later row for the same slot
            // overwrites an earlier one.
            foreach (var item in stringRes)
            {
                // IndexOf greater than 0 matches any key that contains "_name" after its first
                // character. Because the summary keys end in "_summary", they fall to the else
                // branches.
                if (item.SrName.IndexOf("_name") > 0)
                {
                    if (item.LangCode == "zh-cn")
                    {
                        zh_cn.Name = item.SrValue;
                        zh_cn.Language = item.LangCode;
                    }
                    else if (item.LangCode == "en")
                    {
                        en.Name = item.SrValue;
                        en.Language = item.LangCode;
                    }
                    else if (item.LangCode == "ja")
                    {
                        ja.Name = item.SrValue;
                        ja.Language = item.LangCode;
                    }
                    else
                    {
                        zh_tw.Name = item.SrValue;
                        zh_tw.Language = item.LangCode;
                    }
                }
                else if (item.LangCode == "zh-cn")
                {
                    zh_cn.Summary = item.SrValue;
                }
                else if (item.LangCode == "en")
                {
                    en.Summary = item.SrValue;
                }
                else if (item.LangCode == "ja")
                {
                    ja.Summary = item.SrValue;
                }
                else
                {
                    zh_tw.Summary = item.SrValue;

                }

            }
            // The list always holds four entries, in the order en, zh-cn, the catch-all slot, ja,
            // whether or not a slot received any rows.
            cateList.Add(en);
            cateList.Add(zh_cn);
            cateList.Add(zh_tw);
            cateList.Add(ja);
            result["cateList"] = cateList.Select(x => new _pramListNmaeAndSummary { permCateName = x.Name, language = x.Language, permCateSummary = x.Summary });

        }

        #region 密级
        protected void GetSecCateList(Dictionary<string, object> result)
        {
            List<SecCate> cateList;
            // secCateList is set even when resultId is non-zero, in which case it holds whatever
            // the out parameter returned.
            int resultId = WebsiteUtility.Instance.PermissionManagement.GetSecCateList(WebsiteUtility.CurrentUserToken, out cateList);
            result["secCateList"] = cateList;
            result["result"] = resultId;
        }
        protected void CreateSecCate(Dictionary<string, object> result)
        {
            SecCate cate = new SecCate();
            // Only the name is sent. The new category id comes back through the out parameter.
            cate.CateName = PageHelper.GetFormValue("cateName", "");
            int cateId;
            int resultId = WebsiteUtility.Instance.PermissionManagement.CreateSecCate(WebsiteUtility.CurrentUserToken, cate, out cateId);
            result["cateId"] = cateId;
            result["result"] = resultId;
        }
        protected void ChangeSecCate(Dictionary<string, object> result)
        {
            SecCate cate = new SecCate();
            // A changed category is identified by cateId, and only its name is replaced.
            cate.CateId = PageHelper.GetFormValue("cateId", 0);
            cate.CateName = PageHelper.GetFormValue("cateName", "");
            int resultId = WebsiteUtility.Instance.PermissionManagement.ChangeSecCate(WebsiteUtility.CurrentUserToken, cate);
            result["result"] = resultId;
        }
        protected void DeleteSecCate(Dictionary<string, object> result)
        {
            int cateId = PageHelper.GetFormValue("cateId", 0);
            int resultId = WebsiteUtility.Instance.PermissionManagement.DeleteSecCate(WebsiteUtility.CurrentUserToken, cateId);
            result["result"] = resultId;
        }
        protected void GetSecPermListOfCate(Dictionary<string, object> result)
        {
            List<SecPerm> permList;
            // Returns the permission rows stored for one security category.
            int cateId = PageHelper.GetFormValue("cateId", 0);
            int resultId = WebsiteUtility.Instance.PermissionManagement.GetSecPermList(WebsiteUtility.CurrentUserToken, cateId, out permList);
            result["secPermList"] = permList;
            result["result"] = resultId;
        }
        private List<SecPerm> GetPermListParam(string paramName)
        {
            // cateId is read from the same form field as in SetSecPermsOfCate, so every parsed row
            // is tied to the category being saved.
            List<SecPerm> permList = new List<SecPerm>();
            int cateId = PageHelper.GetFormValue("cateId", 0);
            string permListSet = PageHelper.GetFormValue(paramName, "");
            if (!string.IsNullOrEmpty(permListSet))
            {
                // Rows are separated by ';' and fields by ','. "1,2,3,4,5;2,2,3,4,5,7" gives two
                // SecPerm rows, and the second has PermCateId 7. Empty pieces, such as one after a
                // trailing ';', are skipped.
                foreach (string item in permListSet.Split(';'))
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        SecPerm perm = new SecPerm();
                        perm.CateId = cateId;
                        string[] pi = item.Split(',');
                        // The first five fields are required in the order level, folder, folders,
                        // files, file versions. A shorter row makes the index lookup throw.
                        perm.PermLevel = int.Parse(pi[0]);
                        perm.PermFolder = int.Parse(pi[1]);
                        perm.PermFolders = int.Parse(pi[2]);
                        perm.PermFiles = int.Parse(pi[3]);
                        perm.PermFileVers = int.Parse(pi[4]);
                        // A sixth field is optional. Without it PermCateId keeps its default
                        // value.
                        if (pi.Length > 5)
                        {
                            perm.PermCateId = int.Parse(pi[5]);
                        }
                        permList.Add(perm);
                    }
                }
            }
            return permList;
        }
        protected void SetSecPermsOfCate(Dictionary<string, object> result)
        {
            int cateId = PageHelper.GetFormValue("cateId", 0);
            // The parsed rows are handed to SetSecPerms with the category id.
            List<SecPerm> permList = GetPermListParam("permListSet");
            int resultId = WebsiteUtility.Instance.PermissionManagement.SetSecPerms(WebsiteUtility.CurrentUserToken, cateId, permList);
            result["result"] = resultId;
        }
        protected void GetSecMemberListOfCate(Dictionary<string, object> result)
        {
            List<SecPerm> permList;
            List<SecMember> memberList;
            int cateId = PageHelper.GetFormValue("cateId", 0);
            // The status from the permission-list call is overwritten by the member-list call, so
            // "result" reflects only the member lookup. Both lists are still returned.
            int resultId = WebsiteUtility.Instance.PermissionManagement.GetSecPermList(WebsiteUtility.CurrentUserToken, cateId, out permList);
            resultId = WebsiteUtility.Instance.PermissionManagement.GetSecMemberList(WebsiteUtility.CurrentUserToken, cateId, out memberList);
            result["secPermList"] = permList;
            result["secMemberList"] = memberList;
            result["result"] = resultId;
        }
        protected void SetSecMembersOfCate(Dictionary<string, object> result)
        {
            int cateId = PageHelper.GetFormValue("cateId", 0);
            List<SecMember> memberList = new List<SecMember>();
            string secMemberList = PageHelper.GetFormValue("secMemberList", "");
            if (!string.IsNullOrEmpty(secMemberList))
            {
                // Each row is "type,id,level". "1,42,3" gives MemberType 1, MemberId 42 and
                // MemberLevel 3. Empty pieces between ';' are skipped, and an empty field sends an
                // empty list.
                foreach (string item in secMemberList.Split(';'))
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        SecMember member = new SecMember();
                        member.CateId = cateId;
                        string[] pi = item.Split(',');
                        member.MemberType = int.Parse(pi[0]);
                        member.MemberId = int.Parse(pi[1]);
                        member.MemberLevel = int.Parse(pi[2]);
                        memberList.Add(member);
                    }
                }
            }
            // The whole parsed list is passed to SetSecMembers for the category.
            int resultId = WebsiteUtility.Instance.PermissionManagement.SetSecMembers(WebsiteUtility.CurrentUserToken, cateId, memberList);
            result["result"] = resultId;
        }
        protected void GetSecEntry(Dictionary<string, object> result)
        {
            int entryType = PageHelper.GetFormValue("entryType", 0);
            int entryId = PageHelper.GetFormValue("entryId", 0);
            SecEntry entry;
            // Loads the security setting of the entry named by entryType and entryId.
            int resultId = WebsiteUtility.Instance.PermissionManagement.GetSecEntry(WebsiteUtility.CurrentUserToken, entryType, entryId, out entry);
            result["secEntry"] = entry;
            List<SecCate> cateList;
            // The full category list is returned with the entry so the client can show the
            // choices. "result" holds the status of this second call only.
            resultId = WebsiteUtility.Instance.PermissionManagement.GetSecCateList(WebsiteUtility.CurrentUserToken, out cateList);
            result["secCateList"] = cateList;
            result["result"] = resultId;
        }
        protected void SetSecEntry(Dictionary<string, object> result)
        {
            SecEntry entry = new SecEntry();
            // All four entry fields come from the form, and the whole record is handed to
            // SetSecEntry in one call.
            entry.EntryType = PageHelper.GetFormValue("entryType", 0);
            entry.EntryId = PageHelper.GetFormValue("entryId", 0);
            entry.CateId = PageHelper.GetFormValue("cateId", 0);
            entry.EntryLevel = PageHelper.GetFormValue("entryLevel", 0);
            int resultId = WebsiteUtility.Instance.PermissionManagement.SetSecEntry(WebsiteUtility.CurrentUserToken, entry);
            result["result"] = resultId;
        }
        #endregion
    }
}
