/*
 * Form-post handlers on the WebClient control that create folders (and a team when the parent is
 * the top team folder), create and list root folders, and rewrite folder, file and offline
 * permissions. Each handler reads fields from the posted form, calls a document, folder, team or
 * organization service through WebsiteUtility.Instance with a token from GetTokenByCondition, and
 * writes its outcome into the caller's result dictionary, mostly under "result". The permission
 * handlers parse newline-separated rows of comma-separated fields, sort them into lists by a type
 * column of 1, 2 or 3, and make one batch service call. Offline permissions are read back through
 * AddOfflinePermissionEntriesToDictionaryList, and CreateFolder uses UpdateFoldeStart to fill its
 * "metadataStrategy" key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Package.Log;
using MelvoZa.Watermark;
using MelvoZa.Document;
using MelvoZa.MetaData;
using MelvoZa.Team;
using JWT;
using JWT.Serializers;
using Microsoft.AspNetCore.Http;
using MelvoZa.Dto;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        /// <summary>
        /// Creates a folder under the posted parent. Under _topTeamFolderId it checks the owner's
        /// team count, creates the folder with the default team quota, then creates a team with an
        /// icon. Otherwise it creates a plain folder with the remark. All paths that reach the end
        /// share one tail that writes "result", plus "folder" and "metadataStrategy" when a folder
        /// came back, and "msg" on a non-zero code.
        /// </summary>
        protected void CreateFolder(Dictionary<string, object> result)
        {
            // The AddFolder_-prefixed fields are tried first. Each one that is empty falls back to
            // a short-named field below, so either form layout is accepted.
            string folderName = (string)Context.Request.Form["AddFolder_txtFolderName"];
            string folderRemark = (string)Context.Request.Form["AddFolder_txtFolderRemark"];
            string folderCode = (string)Context.Request.Form["AddFolder_txtFolderCode"];
            string strParentFolderId = (string)Context.Request.Form["AddFolder_txtParentFolderId"];

            if (string.IsNullOrEmpty(folderName))
            {
                // Only the name taken from the fallback field is trimmed. The remark, code and
                // parent id are used as posted.
                folderName = Code_Expand.HttpContext.Current.Request.Form["name"].ToString().Trim();
            }
            if (string.IsNullOrEmpty(folderRemark))
            {
                folderRemark = Code_Expand.HttpContext.Current.Request.Form["remark"];
            }
            if (string.IsNullOrEmpty(folderCode))
            {
                folderCode = Code_Expand.HttpContext.Current.Request.Form["folderCode"];
            }
            // If the code is still empty after the "folderCode" fallback, "code" is read and kept
            // only if it parses as an integer. For example, "12" is kept, while "A1" or a missing
            // value becomes string.Empty.
            if (string.IsNullOrEmpty(folderCode))
            {
                folderCode = Code_Expand.HttpContext.Current.Request.Form["code"];
                int intFolderCode = -1;
                if (!Int32.TryParse(folderCode, out intFolderCode))
                {
                    folderCode = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(strParentFolderId))
            {
                strParentFolderId = Code_Expand.HttpContext.Current.Request.Form["parentFolderId"];
            }
            // \p{Cs} matches UTF-16 surrogate code units, so a name containing any character
            // outside the Basic Multilingual Plane is rejected with -2007 before any service call
            // is made.
            System.Text.RegularExpressions.Regex surrogateRegex = new System.Text.RegularExpressions.Regex(@"\p{Cs}");
            if (surrogateRegex.IsMatch(folderName))
            {
                result["result"] = -2007;
                return;
            }
            // A missing or non-numeric parent id becomes -4, and that value is passed on as the
            // parent to the service call below.
            int parentFolderId = 0;
            if (!Int32.TryParse(strParentFolderId, out parentFolderId))
            {
                parentFolderId = -4;
            }
            // folder and nResult start as null and -1. If anything throws before a service call
            // returns, the tail reports -1 together with the exception text in "msg".
            IEDoc2Folder folder = null;
            int nResult = -1;
            string exMessage = null;
            try
            {
                // Creating a cabinet in the top team folder also creates a team bound to the new
                // folder.
                if (parentFolderId == _topTeamFolderId)
                {
                    // 在歸屬部門中建立文件櫃時，同時建立一個團隊
                    byte[] iconBinary = null;
                    // The icon may come as an uploaded file named "teamIcon" or as a base64 string
                    // in a form field of the same name. A blank value or the literal "undefined"
                    // counts as no icon.
                    IFormFile formFile = null;
                    if ((formFile = Code_Expand.HttpContext.Current.Request.Form.Files["teamIcon"]) != null)
                    {
                        using (System.IO.BinaryReader br = new System.IO.BinaryReader(formFile.OpenReadStream()))
                        {
                            // The whole upload is read into memory, with its length cast to int.
                            iconBinary = br.ReadBytes((int)formFile.Length);
                        }
                    }
                    else
                    {
                        string base64 = Context.Request.Form["teamIcon"];
                        if (!string.IsNullOrWhiteSpace(base64) && base64 != "undefined")
                        {
                            // Invalid base64 makes FromBase64String throw FormatException. The
                            // outer catch turns this into result -1 and the exception message, and
                            // no folder is created.
                            iconBinary = Convert.FromBase64String(base64);
                        }
                    }
                    // The same field is read a second time, this time from
                    // Code_Expand.HttpContext's request. A file found here, or a non-blank base64
                    // value, replaces iconBinary.
                    if ((formFile = Code_Expand.HttpContext.Current.Request.Form.Files["teamIcon"]) != null)
                    {
                        using (System.IO.BinaryReader br = new System.IO.BinaryReader(formFile.OpenReadStream()))
                        {
                            iconBinary = br.ReadBytes((int)formFile.Length);
                        }
                    }
                    else
                    {
                        string base64 = Code_Expand.HttpContext.Current.Request.Form["teamIcon"];
                        if (!string.IsNullOrWhiteSpace(base64) && base64 != "undefined")
                        {
                            iconBinary = Convert.FromBase64String(base64);
                        }
                    }
                    // The team remark always comes from the "remark" field, even when folderRemark
                    // was taken from AddFolder_txtFolderRemark.
                    string strTeamRemark = Context.Request.Form["remark"];

                    // 首先判断用户已创建的团队数量
                    Int64 topFolderQuota = 0;
                    // topFolderQuota is filled by ref and later passed as the new folder's size
                    // argument. The returned code is overwritten by the next call, so a failure
                    // here is not reported on its own.
                    nResult = WebsiteUtility.Instance.DocumentManagement.GetTeamFolderMaxSizeDefault(GetTokenByCondition(), ref topFolderQuota);


                    int createdTeamCount = 0;
                    // The count of teams the current user owns decides whether a team may be
                    // created. As above, nResult from this call is overwritten before it is
                    // checked.
                    nResult = WebsiteUtility.Instance.TeamManagement.GetTeamCountByOwnerId(WebsiteUtility.CurrentUser.IdentityId, out createdTeamCount);
                    // At 200 or more owned teams the request stops with 4035 and nothing is
                    // created. For example, an owner with 199 teams may still create one more.
                    if (createdTeamCount >= 200)
                    {
                        result["result"] = 4035;
                        return;
                    }
                    else
                    {
                        // The folder is created before the team and receives the default team
                        // quota. No remark is passed in this branch.
                        nResult = WebsiteUtility.Instance.DocumentManagement.CreateFolder(GetTokenByCondition(), parentFolderId, folderName,
                            folderCode, topFolderQuota, 0, 0, string.Empty, string.Empty, 0, out folder);



                        // A non-positive FolderId counts as failure even when the code is 0. In
                        // that case "result" is written as nResult, which may itself be 0, and no
                        // "folder" key is returned.
                        if (nResult != 0 || folder == null || folder.FolderId < 1)
                        {
                            result["result"] = nResult;
                            return;
                        }
                        else
                        {
                            try
                            {
                                // Without a supplied icon, the default image under the web root's
                                // Content/images/team folder is used instead.
                                if (iconBinary == null || iconBinary.Length == 0)
                                {
                                    // 如果沒有傳入頭像，則直接讀入預設頭像
                                    using (var stream = new System.IO.FileStream(System.IO.Path.Combine(WebsiteUtility.WebRootPath, "Content", "images", "team", "userinfo-photo_32.png"), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                                    {
                                        iconBinary = new byte[stream.Length];
                                        stream.Read(iconBinary, 0, iconBinary.Length);
                                    }

                                }

                                TeamInfo createdInfo = null;
                                // The team is keyed to the new folder's id, and the folder name is
                                // used as the team name.
                                nResult = WebsiteUtility.Instance.TeamManagement.CreateTeam(GetTokenByCondition(),
                                    folder.FolderId, iconBinary, folderName, strTeamRemark, out createdInfo);

                                // On a team error the method returns at once without "folder" or
                                // "metadataStrategy". The folder created above is not removed by
                                // this code.
                                if (nResult != 0)
                                {
                                    result["result"] = nResult;
                                    return;
                                }
                                else
                                {
                                    // The icon timestamp is the modify time's Ticks as a string,
                                    // or null when the team has no modify time.
                                    result["teamId"] = createdInfo.TeamId;
                                    result["teamIconTimestamp"] = createdInfo.TeamIconModifyTime?.Ticks.ToString();

                                    SaveTeamIconToSharedStorage(createdInfo);
                                }
                            }
                            catch (Exception err)
                            {
                                // Exceptions from the icon file or team creation are only logged.
                                // Control then falls through to the tail with nResult still 0 from
                                // CreateFolder, so the folder is returned as a success.
                                LogManager.Error("", "LoadChildren Team : 团队头像生成错误 : " + err, null);
                            }
                        }
                    }
                }
                else
                {

                    // A plain folder gets no quota. The remark is passed here, unlike in the team
                    // branch.
                    nResult = WebsiteUtility.Instance.DocumentManagement.CreateFolder(GetTokenByCondition(), parentFolderId, folderName,
                        folderCode, 0, 0, 0, folderRemark, string.Empty, 0, out folder);

                }
            }
            catch (Exception ex)
            {
                exMessage = ex.Message;
            }
            // Shared tail: it runs after both branches and after a caught exception, but not after
            // the early returns above.
            result["result"] = nResult;
            if (folder != null && folder.FolderId > 0)
            {
                result["folder"] = NewGetFolderDict(folder);
                // The parsed parentFolderId is used, the same value the folder was created under.
                result["metadataStrategy"] = UpdateFoldeStart(GetTokenByCondition(), parentFolderId, folder.FolderId);

            }
            // "msg" is null when the service returned a non-zero code without throwing.
            if (nResult != 0)
            {
                result["msg"] = exMessage;
            }
        }
        /// <summary>
        /// Creates a root folder from name, code and remark. retValue starts at 1, so an exception
        /// reports 1 together with its message.
        /// </summary>
        protected void CreateRootFolder(Dictionary<string, object> result)
        {
            string folderName = Code_Expand.HttpContext.Current.Request.Form["name"];
            string folderCode = Code_Expand.HttpContext.Current.Request.Form["folderCode"];
            bool isIndex = false;
            // TryParse leaves isIndex false unless the field is "true" or "false" in any letter
            // case, and "false" also gives false.
            Boolean.TryParse(Code_Expand.HttpContext.Current.Request.Form["isIndex"], out isIndex);
            string folderRemark = Code_Expand.HttpContext.Current.Request.Form["remark"];
            int retValue = 1;
            string exMessage = "";
            try
            {
                if (isIndex)//是否是公共文档
                {
                    // An index flag is carried inside the code itself. For example, code "A01"
                    // becomes "[index]|||A01", and a missing code becomes "[index]|||".
                    folderCode = "[index]|||" + folderCode;
                }
                retValue = WebsiteUtility.Instance.DocumentManagement.CreateRootFolder(GetTokenByCondition(), folderName,
                folderCode, folderRemark);
            }
            catch (Exception ex)
            {
                exMessage = ex.Message;
            }
            result["result"] = retValue;
            if (retValue != 0)
            {
                result["msg"] = exMessage;
            }
        }

        /// <summary>
        /// Returns one page of root folders filtered by name and sorted by the posted field and
        /// direction.
        /// </summary>
        protected void GetRootFolderList(Dictionary<string, object> result)
        {
            string folderName = Code_Expand.HttpContext.Current.Request.Form["folderName"];
            // The paging and sort values are converted outside the try block, so a conversion
            // exception escapes this method instead of landing in "msg".
            int pageNum = Convert.ToInt32(Code_Expand.HttpContext.Current.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(Code_Expand.HttpContext.Current.Request.Form["pageSize"]);
            string strSortField = Context.Request.Form["sortField"];
            bool bSortDesc = Convert.ToBoolean(Code_Expand.HttpContext.Current.Request.Form["sortDesc"]);

            int nRet = 1;
            string exMessage = "";
            try
            {
                int totalCount;
                List<EDoc2FolderInfo> folderList;
                nRet = WebsiteUtility.Instance.DocumentManagement.GetRootFolderList(GetTokenByCondition(), folderName,
                    pageNum, pageSize, strSortField, bSortDesc, out totalCount, out folderList);
                // totalCount and folderList are only written when the service call returns without
                // throwing, whatever code it returns. nRet starts at 1 for the exception case.
                result["totalCount"] = totalCount;
                result["folderList"] = folderList;
            }
            catch (Exception ex)
            {
                exMessage = ex.Message;
            }
            result["result"] = nRet;
            if (nRet != 0)
            {
                result["msg"] = exMessage;
            }
        }

        /// <summary>
        /// Rewrites a folder's permissions from the "permission" field. It holds rows of at least
        /// 12 comma-separated fields: member type, member id, row type, perm, start mask, end mask,
        /// an unread field, effective date, expiry date, file versions, template id and generation.
        /// Rows are sorted into three lists by row type for one SetFolderPermissions call.
        /// </summary>
        protected void SetPermission(Dictionary<string, object> result)
        {
            string permlist = Context.Request.Form["permission"];
            string strFolderId = Context.Request.Form["folderId"];
            int entryId = Convert.ToInt32(Context.Request.Form["permTemplate"]);
            string strRecursive = Context.Request.Form["recursive"];
            bool recursive;
            int nRet = -1;
            // Recursion is enabled only when the field is exactly "1". Any other value, including
            // "true", disables it.
            if (strRecursive == "1")
            {
                recursive = true;
            }
            else
            {
                recursive = false;
            }
            int nFolderId;
            // A non-numeric folder id returns without writing "result".
            if (!Int32.TryParse(strFolderId, out nFolderId))
                return;

            // With an empty permission list no service call is made, and "result" stays -1.
            if (!string.IsNullOrEmpty(permlist))
            {
                string[] lines = permlist.Split('\n');
                string[] perms;
                List<IDocPermissionEntry> entryList1 = new List<IDocPermissionEntry>();
                List<IDocPermissionEntry> entryList2 = new List<IDocPermissionEntry>();
                List<IDocPermissionEntry> entryList3 = new List<IDocPermissionEntry>();

                // The last segment after the final '\n' is never read, so every row must end with
                // a newline. "a\nb\n" splits into "a", "b", "" and both rows are processed, while
                // "a\nb" processes only "a".
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    // Blank rows, for example from "\n\n", are skipped rather than aborting the
                    // request.
                    if (lines[i] == "")
                        continue;

                    perms = lines[i].Split(',');
                    int memberType;
                    // Any non-integer numeric field abandons the whole request. Rows parsed so far
                    // are discarded, SetFolderPermissions is not called and no "result" is
                    // written. Index 11 is read unconditionally, so a shorter row throws
                    // IndexOutOfRangeException, which this method does not catch.
                    if (!Int32.TryParse(perms[0], out memberType))
                    {
                        return;
                    }
                    int memberId;
                    if (!Int32.TryParse(perms[1], out memberId))
                    {
                        return;
                    }
                    int type;
                    if (!Int32.TryParse(perms[2], out type))
                    {
                        return;
                    }
                    int perm;
                    if (!Int32.TryParse(perms[3], out perm))
                    {
                        return;
                    }
                    int startPermMask;
                    if (!Int32.TryParse(perms[4], out startPermMask))
                    {
                        return;
                    }
                    int endPermMask;
                    if (!Int32.TryParse(perms[5], out endPermMask))
                    {
                        return;
                    }
                    DateTime effectiveDate;
                    // An empty date becomes DateTime.MinValue.Date. Other text is parsed by
                    // Convert.ToDateTime with the current culture and throws FormatException if it
                    // cannot be read.
                    effectiveDate = perms[7] == ""
                        ? DateTime.MinValue.Date
                        : Convert.ToDateTime(perms[7]);
                    DateTime expirylDate;
                    expirylDate = perms[8] == ""
                        ? DateTime.MinValue.Date
                        : Convert.ToDateTime(perms[8]);
                    int fileVerNum;
                    if (!Int32.TryParse(perms[9], out fileVerNum))
                    {
                        return;
                    }
                    int permTemplateId = 0;
                    // A non-numeric template id leaves permTemplateId at 0 instead of aborting,
                    // unlike the other numeric fields.
                    if (perms.Length > 10)
                        Int32.TryParse(perms[10], out permTemplateId);
                    int folderGeneration;
                    if (!Int32.TryParse(perms[11], out folderGeneration))
                    {
                        return;
                    }

                    // The member name is looked up once per row, so a long list makes one lookup
                    // for each member.
                    string memberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, memberId, false);

                    // All three branches build the entry in the same way, with id 0, PermType 10
                    // and the same extra fields. Only the target list differs. Row types other
                    // than 1, 2 or 3 are silently dropped.
                    if (type == 1)
                    {
                        var entry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, memberType, memberId,memberName
                            ,perm, startPermMask, endPermMask, effectiveDate, expirylDate);
                        entry.PermFileVers = fileVerNum;
                        entry.PermCateId = permTemplateId;
                        entry.PermFileAttachs = folderGeneration;
                        entry.PermType = 10;
                        entryList1.Add(entry);
                    }
                    else if (type == 2)
                    {
                        var entry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, memberType, memberId,memberName,
                            perm, startPermMask, endPermMask, effectiveDate, expirylDate);
                        entry.PermFileVers = fileVerNum;
                        entry.PermCateId = permTemplateId;
                        entry.PermFileAttachs = folderGeneration;
                        entry.PermType = 10;
                        entryList2.Add(entry);
                    }
                    else if (type == 3)
                    {
                        var entry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, memberType, memberId,memberName,
                            perm, startPermMask, endPermMask, effectiveDate, expirylDate);
                        entry.PermFileVers = fileVerNum;
                        entry.PermCateId = permTemplateId;
                        entry.PermFileAttachs = folderGeneration;
                        entry.PermType = 10;
                        entryList3.Add(entry);

                    }
                }
                // The lists are passed in the order type 1, type 3, type 2.
                nRet = WebsiteUtility.Instance.DocumentManagement.SetFolderPermissions(GetTokenByCondition(), nFolderId, entryList1, entryList3
                    , entryList2, recursive);
            }
            result["result"] = nRet;
        }

        /// <summary>
        /// File version of SetPermission. Each row has at least 9 fields: member type, member id,
        /// row type, perm, effective date, expiry date, file versions, category id and attachments.
        /// Start and end masks are fixed at 0, and the change never recurses.
        /// </summary>
        protected void SetFilePermission(Dictionary<string, object> result)
        {
            string permlist = Context.Request.Form["permission"];
            string strFileId = Context.Request.Form["fileId"];
            Convert.ToInt32(Context.Request.Form["permTemplate"]);
            int nFileId;
            if (!Int32.TryParse(strFileId, out nFileId))
                return;
            int nRet = -1;
            List<IDocPermissionEntry> olderPerms, defaultPerms;
            // The file's existing entries are fetched first. When "permission" is empty, "result"
            // ends up as this call's code rather than -1.
            nRet = WebsiteUtility.Instance.EDoc2FileManagement.GetAllPermissionEntryList(GetTokenByCondition(), nFileId, out olderPerms, out defaultPerms);

            if (!string.IsNullOrEmpty(permlist))
            {
                string[] lines = permlist.Split('\n');
                string[] perms;
                int memberType;
                int memberId;
                int type;
                int perm;
                DateTime effectiveDate, expirylDate;
                int permFileVers;
                int permCateId;
                int permAttachs;
                List<IDocPermissionEntry> entryList1 = new List<IDocPermissionEntry>();
                List<IDocPermissionEntry> entryList2 = new List<IDocPermissionEntry>();
                List<IDocPermissionEntry> entryList3 = new List<IDocPermissionEntry>();

                // Same row rule as SetPermission: the segment after the last '\n' is ignored.
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    // Unlike SetPermission, blank rows are not skipped. A blank row fails to parse
                    // perms[0] and ends the request without "result".
                    perms = lines[i].Split(',');
                    if (!Int32.TryParse(perms[0], out memberType))
                    {
                        return;
                    }
                    if (!Int32.TryParse(perms[1], out memberId))
                    {
                        return;
                    }
                    if (!Int32.TryParse(perms[2], out type))
                    {
                        return;
                    }
                    if (!Int32.TryParse(perms[3], out perm))
                    {
                        return;
                    }
                    effectiveDate = perms[4] == ""
                        ? DateTime.MinValue.Date
                        : Convert.ToDateTime(perms[4]);
                    expirylDate = perms[5] == ""
                        ? DateTime.MinValue.Date
                        : Convert.ToDateTime(perms[5]);
                    if (!Int32.TryParse(perms[6], out permFileVers))
                    {
                        return;
                    }
                    permCateId = 0;
                    // A non-numeric category id leaves permCateId at 0. Index 8 is still required,
                    // so a row needs 9 fields.
                    if (perms.Length > 7)
                        Int32.TryParse(perms[7], out permCateId);
                    if (!Int32.TryParse(perms[8], out permAttachs))
                    {
                        return;
                    }

                    string memberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, memberId,false);

                    if (type == 1)
                    {
                        var entry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, memberType, memberId,memberName,
                                perm, 0, 0, effectiveDate, expirylDate);
                        entry.PermFileVers = permFileVers;
                        entry.PermCateId = permCateId;
                        entry.PermFileAttachs = permAttachs;
                        entry.PermType = 10;
                        entryList1.Add(entry);
                    }
                    // These are separate if statements rather than an else-if chain. Since type
                    // has one value, at most one list receives the entry.
                    if (type == 2)
                    {
                        var oldEntry=olderPerms.Where(p => p.MemberId == memberId).FirstOrDefault();
                        var entry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, memberType, memberId, memberName,
                                perm, 0, 0, effectiveDate, expirylDate);
                        entry.PermFileVers = permFileVers;
                        entry.PermCateId = permCateId;
                        entry.PermFileAttachs = permAttachs;
                        entry.PermType = 10;
                        entryList2.Add(entry);
                    }
                    if (type == 3)
                    {
                        var oldEntry = olderPerms.Where(p => p.MemberId == memberId).FirstOrDefault();

                        var entry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, memberType, memberId, memberName,
                                perm, 0, 0, effectiveDate, expirylDate);
                        entry.PermFileVers = permFileVers;
                        entry.PermCateId = permCateId;
                        entry.PermFileAttachs = permAttachs;
                        entry.PermType = 10;
                        entryList3.Add(entry);

                    }
                }
                // As for folders, the lists are passed in the order type 1, type 3, type 2, with
                // recursion off.
                nRet = WebsiteUtility.Instance.DocumentManagement.SetFilePermissions(GetTokenByCondition(), nFileId, entryList1, entryList3
                    , entryList2, false);
            }
            result["result"] = nRet;
        }

        /// <summary>
        /// Turns offline permission for a folder on or off and applies entry changes. When enabled,
        /// rows of 8 fields are read: entry id, member type, member id, row type, perm, effective
        /// date, expiry date and permission string. Type 1 rows become new entries, type 2 rows
        /// updates and type 3 rows deletions, each carrying the posted entry id. When disabled,
        /// stored entries whose state is not NoPatch are queued as updates.
        /// </summary>
        protected void SetOfflinePermission(Dictionary<string, object> result)
        {
            string strFolderId = Context.Request.Form["folderId"];
            var permData = Context.Request.Form["permData"];
            var offlinePerm = Context.Request.Form["offlinePerm"];

            int nRet = -1;
            bool enableOffline;
            // The flag must be "true" or "false" in any letter case. Otherwise nothing is done and
            // no "result" is written.
            if (!Boolean.TryParse(offlinePerm, out enableOffline))
                return;
            int nFolderId;
            if (!Int32.TryParse(strFolderId, out nFolderId))
                return;
            IEDoc2Folder folder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), nFolderId, out folder);
            List<IEDoc2OfflinePerm> entries = new List<IEDoc2OfflinePerm>();
            List<IEDoc2OfflinePerm> deldentries = new List<IEDoc2OfflinePerm>();
            List<IEDoc2OfflinePerm> updateentries = new List<IEDoc2OfflinePerm>();

            if (enableOffline)
            {
                // The folder's offline flag is set to 1 before any row is parsed. An abort below
                // leaves the flag set with no entries saved.
                nRet = WebsiteUtility.Instance.EDoc2FolderManagement.UpdateFolderOfflinePermission(GetTokenByCondition(), nFolderId, 1);
                if (!string.IsNullOrEmpty(permData))
                {
                    string[] lines = permData.ToString().Split('\n');

                    // As in the other handlers, the text after the last '\n' is not processed, and
                    // whitespace-only rows are skipped.
                    for (int i = 0; i < lines.Length - 1; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(lines[i]))
                        {
                            string[] perms = lines[i].Split(',');

                            // An empty entry id abandons the request even for type 1 rows, which
                            // do not use it.
                            if (string.IsNullOrWhiteSpace(perms[0]))
                                return;

                            string entryId = perms[0];

                            int memberType;
                            if (!Int32.TryParse(perms[1], out memberType))
                            {
                                return;
                            }
                            int memberId;
                            if (!Int32.TryParse(perms[2], out memberId))
                            {
                                return;
                            }
                            int type;
                            if (!Int32.TryParse(perms[3], out type))
                            {
                                return;
                            }
                            int perm;
                            if (!Int32.TryParse(perms[4], out perm))
                            {
                                return;
                            }
                            DateTime effectiveDate;
                            effectiveDate = perms[5] == ""
                                ? DateTime.MinValue.Date
                                : Convert.ToDateTime(perms[5]);
                            DateTime expirylDate;
                            expirylDate = perms[6] == ""
                                ? DateTime.MinValue.Date
                                : Convert.ToDateTime(perms[6]);
                            string permStr = perms[7];
                            if (type == 1)
                            {
                                EDoc2OfflinePerm entry = new EDoc2OfflinePerm()
                                {
                                    MemberId = memberId,
                                    MemberType = memberType,
                                    ObjectId = nFolderId,
                                    ObjectType = "FOLDEROFFLINE",
                                    PermissionBegin = effectiveDate,
                                    PermissionEnd = expirylDate,
                                    PermData = perm,
                                    PermissionStr = permStr
                                };
                                entries.Add(entry);
                            }
                            if (type == 2)
                            {
                                EDoc2OfflinePerm entry = new EDoc2OfflinePerm()
                                {
                                    PermId = entryId,
                                    MemberId = memberId,
                                    MemberType = memberType,
                                    ObjectId = nFolderId,
                                    ObjectType = "FOLDEROFFLINE",
                                    PermissionBegin = effectiveDate,
                                    PermissionEnd = expirylDate,
                                    PermData = perm,
                                    PermissionStr = permStr
                                };
                                updateentries.Add(entry);
                            }
                            if (type == 3)
                            {
                                EDoc2OfflinePerm entry = new EDoc2OfflinePerm()
                                {
                                    PermId = entryId,
                                    MemberId = memberId,
                                    MemberType = memberType,
                                    ObjectId = nFolderId,
                                    ObjectType = "FOLDEROFFLINE",
                                    PermissionBegin = effectiveDate,
                                    PermissionEnd = expirylDate,
                                    PermData = perm,
                                    PermissionStr = permStr
                                };
                                deldentries.Add(entry);
                            }
                        }
                    }
                }
                // Before deletion, each entry to delete is filled with the stored entry's id,
                // permission data and time range. The first stored entry with the same member id
                // and member type is used.
                if (deldentries.Count > 0)
                {
                    List<IEDoc2OfflinePerm> list;
                    WebsiteUtility.Instance.DocumentManagement.GetOfflineAllPerms(GetTokenByCondition(), "FOLDEROFFLINE",
                        nFolderId, out list);
                    // When no stored entry matches, the Original* fields keep their defaults.
                    foreach (IEDoc2OfflinePerm docPermissionEntry in deldentries)
                    {
                        foreach (IEDoc2OfflinePerm orgPerm in list)
                        {
                            if (docPermissionEntry.MemberId == orgPerm.MemberId && docPermissionEntry.MemberType == orgPerm.MemberType)
                            {
                                docPermissionEntry.OriginalPermCateId = orgPerm.PermId;
                                docPermissionEntry.OriginalPermData = orgPerm.PermData;
                                docPermissionEntry.OriginalExpiredTime = orgPerm.PermissionEnd;
                                docPermissionEntry.OriginalStartTime = orgPerm.PermissionBegin;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Disabling sets the folder flag to 2. Only if that succeeds are the stored
                // entries reread and re-queued.
                nRet = WebsiteUtility.Instance.EDoc2FolderManagement.UpdateFolderOfflinePermission(GetTokenByCondition(), nFolderId, 2);
                if (nRet == 0)
                {
                    List<IEDoc2OfflinePerm> list;
                    WebsiteUtility.Instance.DocumentManagement.GetOfflineAllPerms(GetTokenByCondition(), "FOLDEROFFLINE",
                        nFolderId, out list);
                    foreach (IEDoc2OfflinePerm p in list)
                    {
                        if (p.state != DocPermissionState.NoPatch)
                        {
                            // The stored values are copied unchanged, except PermissionStr, which
                            // is not copied.
                            EDoc2OfflinePerm entry = new EDoc2OfflinePerm()
                            {
                                PermId = p.PermId,
                                MemberId = p.MemberId,
                                MemberType = p.MemberType,
                                ObjectId = nFolderId,
                                ObjectType = "FOLDEROFFLINE",
                                PermissionBegin = p.PermissionBegin,
                                PermissionEnd = p.PermissionEnd,
                                PermData = p.PermData
                            };
                            updateentries.Add(entry);
                        }
                    }
                }
            }
            // SetOfflinePerms runs only when there is something to save. Otherwise "result" is the
            // code from UpdateFolderOfflinePermission.
            if (entries.Count > 0 || updateentries.Count > 0 || deldentries.Count > 0)
            {
                nRet = WebsiteUtility.Instance.DocumentManagement.SetOfflinePerms(GetTokenByCondition(), "FOLDEROFFLINE",
                    entries, deldentries, updateentries);
            }

            result["result"] = nRet;
        }

        /// <summary>
        /// Returns the folder's offline flag and its stored offline entries. "folderOfflinePerm" is
        /// written even when the entry lookup fails, while "offlinePerm" is written only on
        /// success.
        /// </summary>
        protected void GetFolderOfflinePermission(Dictionary<string, object> result)
        {
            string langId = WebsiteUtility.CurUserLanguage;
            int folderId = 0;
            if (Context.Request.Form["folderId"].ToString() != null)
            {
                // Convert.ToInt32 throws on a non-numeric id, and that exception is not caught
                // here.
                folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            }
            List<IEDoc2OfflinePerm> entriesOut;
            int nRet = WebsiteUtility.Instance.DocumentManagement.GetOfflineAllPerms(GetTokenByCondition(), "FOLDEROFFLINE", folderId, out entriesOut);
            bool offlineEnable;
            WebsiteUtility.Instance.DocumentManagement.GetFolderOfflinePerm(GetTokenByCondition(), folderId, out offlineEnable);
            result["folderOfflinePerm"] = offlineEnable;
            if (nRet == 0)
            {
                List<Dictionary<string, object>> permList = new List<Dictionary<string, object>>();
                AddOfflinePermissionEntriesToDictionaryList(entriesOut, permList);
                result["offlinePerm"] = permList;
            }

            result["result"] = nRet;
        }

        /// <summary>
        /// Flattens offline entries into dictionaries for the response, each with current and
        /// original permission data. "entryId" holds ObjectId, which is the folder id for entries
        /// saved by SetOfflinePermission. PermissionStr and OriginalPermissionStr are split without
        /// a null check, so both must be non-null.
        /// </summary>
        private void AddOfflinePermissionEntriesToDictionaryList(List<IEDoc2OfflinePerm> entries, List<Dictionary<string, object>> list)
        {
            foreach (var entry in entries)
            {
                Dictionary<string, object> fpei = new Dictionary<string, object>();
                fpei["permId"] = entry.PermId;
                fpei["entryId"] = entry.ObjectId;
                fpei["memberType"] = (int)entry.MemberType;
                fpei["memberId"] = (int)entry.MemberId;
                fpei["memberName"] = entry.MemberName;
                fpei["origPermCateId"] = entry.OriginalPermCateId;
                fpei["state"] = (int)entry.state;
                int parentId = 0;
                string parentName = "";

                // Member types 2 and 4 get their parent department or parent position as parentId
                // and parentName. Other types keep 0 and "".
                if (entry.MemberType == 2)
                {
                    DepartmentInfo department = OrgServiceFactory.DepartmentService.GetParentDepartmentByIdentityId(entry.MemberId);
                    if (department != null)
                    {
                        parentId = department.IdentityId;
                        parentName = department.Name;
                    }
                }
                else if (entry.MemberType == 4)
                {
                    PositionInfo position = OrgServiceFactory.PositionService.GetParentPositionByIdentityId(entry.MemberId);
                    if (position != null)
                    {
                        parentId = position.IdentityId;
                        parentName = position.Name;
                    }
                }
                fpei["parentId"] = parentId;
                fpei["parentName"] = parentName;

                fpei["perm"] = entry.PermData;
                // Each set bit adds a true flag. Cleared bits leave the key absent rather than
                // false. For example, PermData 18 (16 + 2) yields permRead and permPrint only.
                if (Convert.ToInt32(2 & entry.PermData) == 2)
                {
                    fpei["permRead"] = true;
                }
                if (Convert.ToInt32(4 & entry.PermData) == 4)
                {
                    fpei["permCopy"] = true;
                }
                if (Convert.ToInt32(8 & entry.PermData) == 8)
                {
                    fpei["permEdit"] = true;
                }
                if (Convert.ToInt32(16 & entry.PermData) == 16)
                {
                    fpei["permPrint"] = true;
                }
                if (Convert.ToInt32(32 & entry.PermData) == 32)
                {
                    fpei["permDistribution"] = true;
                }
                if (Convert.ToInt32(64 & entry.PermData) == 64)
                {
                    fpei["permManage"] = true;
                }

                // The count fields default to "" so the keys are present even when the permission
                // string has no matching pair. permReadTime is never filled.
                fpei["permPrintNum"] = "";
                fpei["permReadNum"] = "";
                fpei["permReadTime"] = "";

                fpei["startTime"] = entry.PermissionBegin;
                fpei["expiredTime"] = entry.PermissionEnd;
                // The permission string is a ';'-separated list of "key:value" pairs, where key 1
                // sets permReadNum and key 2 sets permPrintNum. For example, "1:5;2:3" gives
                // permReadNum "5" and permPrintNum "3". A non-numeric key makes Int32.Parse throw.
                string[] perms = entry.PermissionStr.Split(';');

                for (int i = 0; i < perms.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(perms[i]))
                    {
                        string[] tpls = perms[i].Split(':');
                        if (Int32.Parse(tpls[0]) == 2)
                        {
                            fpei["permPrintNum"] = tpls[1];
                        }
                        if (Int32.Parse(tpls[0]) == 1)
                        {
                            fpei["permReadNum"] = tpls[1];
                        }
                    }
                }


                // 保存用于比较的离线权限基础数据
                fpei["origPerm"] = entry.OriginalPermData;
                // Same bit layout as above, applied to the original permission data.
                if (Convert.ToInt32(2 & entry.OriginalPermData) == 2)
                {
                    fpei["origPermRead"] = true;
                }
                if (Convert.ToInt32(4 & entry.OriginalPermData) == 4)
                {
                    fpei["origPermCopy"] = true;
                }
                if (Convert.ToInt32(8 & entry.OriginalPermData) == 8)
                {
                    fpei["origPermEdit"] = true;
                }
                if (Convert.ToInt32(16 & entry.OriginalPermData) == 16)
                {
                    fpei["origPermPrint"] = true;
                }
                if (Convert.ToInt32(32 & entry.OriginalPermData) == 32)
                {
                    fpei["origPermDistribution"] = true;
                }
                if (Convert.ToInt32(64 & entry.OriginalPermData) == 64)
                {
                    fpei["origPermManage"] = true;
                }

                fpei["origPermPrintNum"] = "";
                fpei["origPermReadNum"] = "";

                fpei["origPermReadTime"] = "";
                fpei["origPermStartTime"] = entry.OriginalStartTime;
                fpei["origPermExpiredTime"] = entry.OriginalExpiredTime;
                // Parsed with the same "key:value" rules as PermissionStr, filling the
                // orig-prefixed count keys.
                string[] operms = entry.OriginalPermissionStr.Split(';');

                for (int i = 0; i < operms.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(operms[i]))
                    {
                        string[] tpls = operms[i].Split(':');
                        if (Int32.Parse(tpls[0]) == 2)
                        {
                            fpei["origPermPrintNum"] = tpls[1];
                        }
                        if (Int32.Parse(tpls[0]) == 1)
                        {
                            fpei["origPermReadNum"] = tpls[1];
                        }
                    }
                }

                fpei["parentId"] = parentId;
                fpei["parentName"] = parentName;

                fpei["perm"] = entry.PermData;
                list.Add(fpei);
            }
        }

        /// <summary>
        /// Decides the "metadataStrategy" flag for a folder just created under ParentFolderId. It
        /// returns false when the parent is not found or its path does not begin with "1"; only the
        /// first character is compared, so "15" passes too. Otherwise it asks for the parent's
        /// metadata types with argument 4, and the ref flag may already come back true from that
        /// call. It is forced true when any returned type has bit 8 set in ObjData. A non-zero
        /// service result skips the scan, and the flag is returned as the call left it.
        /// </summary>
        private bool UpdateFoldeStart(string token, int ParentFolderId, int folderId)
        {
            IEDoc2Folder folder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(ParentFolderId, out folder);
            if (folder == null || !folder.FolderPath.StartsWith("1"))
            {
                return false;
            }

            List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
            bool updateFoldeStart = false;
            if (WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(ParentFolderId, 4, ref metaObjTypes, false, ref updateFoldeStart) == 0)
            {
                foreach (IEDoc2MetaObjType type in metaObjTypes)
                {
                    if ((type.ObjData & 8) == 8)
                    {
                        updateFoldeStart = true;
                        break;
                    }
                }
            }
            return updateFoldeStart;
        }
    }
}
