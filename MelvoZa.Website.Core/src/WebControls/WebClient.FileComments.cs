/*
 * These handlers belong to the WebClient partial class and share one pattern. Each reads form or
 * request values from the current HTTP context, calls a document, file, folder, system or search
 * service with the token from GetTokenByCondition, and writes what it learns into the result
 * dictionary the caller passes in. None of them returns a value. Most report the service status
 * code under "result", where branches treat 0 as success, and add payload keys beside it. The
 * handlers cover file offline permissions, comments and replies, grades, a folder's version
 * strategy with its auto-delete plan, file templates, and paged mobile search results whose root
 * names are rewritten for display.
 */
using MelvoZa.Core;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.ICore;
using MelvoZa.Package.Log;
using MelvoZa.TaskPlan;
using MelvoZa.Utils;
using MelvoZa.Watermark;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using MelvoZa.PermCtrl;
using DocPerm = MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 此类主要针对ASP.NET Core中Controller层的业务逻辑，加工处理返回给View的数据
    /// </summary>
    public partial class WebClient : RichClientControl
    {
        /// <summary>
        /// Applies offline permission changes for one file. If offlinePerm parses as true, the file
        /// is marked as included and the permData rows are sorted into add, edit and delete lists.
        /// If it is false, the file is marked as excluded and its existing non-Offline entries are
        /// sent back as edits. All three lists then go to SetOfflinePerms in one call.
        /// result["result"] holds that call's code, or the inclusion update's code when all three
        /// lists are empty.
        /// </summary>
        protected void SetFileOfflinePermission(Dictionary<string, object> result)
        {
            string fileId = Context.Request.Form["fileId"];
            var permData = Context.Request.Form["permData"];
            var offlinePerm = Context.Request.Form["offlinePerm"];
            int iResult = -1;
            bool bofflinePerm = false;
            // If offlinePerm or fileId does not parse, the method returns before any service call,
            // and result gets no "result" key.
            if (!bool.TryParse(offlinePerm, out bofflinePerm))
            {
                return;
            }

            int iFileId;
            if (!int.TryParse(fileId, out iFileId))
            {
                return;
            }
            IEDoc2File file;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(this.GetTokenByCondition(), iFileId, out file);

            // The rows are split by change state so that SetOfflinePerms receives additions,
            // deletions and edits as separate lists. Note that the call below takes them in the
            // order add, delete, edit, not in the order they are declared here.
            List<IEDoc2OfflinePerm> addList = new List<IEDoc2OfflinePerm>();
            List<IEDoc2OfflinePerm> editList = new List<IEDoc2OfflinePerm>();
            List<IEDoc2OfflinePerm> deleteList = new List<IEDoc2OfflinePerm>();
            
            if (bofflinePerm)
            {//需要离线权限
                //更改数据库一下文件为纳入离线   1   纳入   2 不纳入
                iResult=WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileOfflinePermission(GetTokenByCondition(), iFileId, 1);

                if (!string.IsNullOrEmpty(permData))
                {
                    // permData holds one permission per newline-terminated row. Because the loop
                    // stops at Length - 1, the piece after the last '\n' is never read. For
                    // example, "a\nb\n" splits into ["a","b",""], so rows a and b are processed,
                    // while a final row without a trailing newline is not processed.
                    var dong = permData.ToString().Split('\n');

                    for (int i = 0; i < dong.Length - 1; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(dong[i]))
                        {

                            // Each row has comma-separated fields in this order: permId,
                            // memberType, memberId, changeState, permData, start, expiry, reason.
                            // For example, "12,1,305,2,7,,," splits into eight fields and edits
                            // perm 12 for member 305 of type 1 with data 7 and empty dates. A
                            // reason containing a comma is cut at that comma, and a row with fewer
                            // than eight fields throws when a missing index is read.
                            var data = dong[i].Split(',');

                            // A blank permId or a non-numeric memberType, memberId, changeState or
                            // permData makes the method return at once. By then the file has
                            // already been marked as included above, but none of the rows parsed
                            // so far reach SetOfflinePerms, and no "result" key is written.
                            if (string.IsNullOrWhiteSpace(data[0]))
                            {
                                return;
                            }

                            string permId = data[0];

                            int iMemberType;
                            if (!int.TryParse(data[1], out iMemberType))
                            {
                                return;
                            }

                            int iMemberId;
                            if (!int.TryParse(data[2], out iMemberId))
                            {
                                return;
                            }

                            int iChangeState;//0 没有变化  1 来自前台added  2 来自前台 modified  3 来自前台 deleted
                            if (!int.TryParse(data[3], out iChangeState))
                            {
                                return;
                            }
                            int iPermData;
                            if (!int.TryParse(data[4], out iPermData))
                            {
                                return;
                            }

                            // An empty date field is sent as DateTime.MinValue.Date. A non-empty
                            // field goes through Convert.ToDateTime, which throws if the text is
                            // not a date.
                            DateTime startTime = (data[5] == "" ? DateTime.MinValue.Date : Convert.ToDateTime(data[5]));
                            DateTime expiredTime = (data[6] == "" ? DateTime.MinValue.Date : Convert.ToDateTime(data[6]));

                            string reason = data[7];


                            // New entries leave PermId unset, while edited and deleted entries
                            // carry the row's permId. A row with state 0, or any value other than
                            // 1, 2 or 3, is parsed and validated but added to no list.
                            if(iChangeState==1)//added
                            {
                                EDoc2OfflinePerm perm = new EDoc2OfflinePerm
                                {
                                    MemberId = iMemberId,
                                    MemberType = iMemberType,
                                    ObjectId = iFileId,
                                    ObjectType = "FILEOFFLINE",
                                    PermissionBegin = startTime,
                                    PermissionEnd = expiredTime,
                                    PermData = iPermData,
                                    PermissionStr = reason,
                                };
                                addList.Add(perm);
                            }
                            if (iChangeState == 2)//modified
                            {
                                EDoc2OfflinePerm perm = new EDoc2OfflinePerm
                                {
                                    PermId=permId,
                                    MemberId = iMemberId,
                                    MemberType = iMemberType,
                                    ObjectId = iFileId,
                                    ObjectType = "FILEOFFLINE",
                                    PermissionBegin = startTime,
                                    PermissionEnd = expiredTime,
                                    PermData = iPermData,
                                    PermissionStr = reason,
                                };
                                editList.Add(perm);
                            }
                            if(iChangeState==3)//deleted
                            {
                                EDoc2OfflinePerm perm = new EDoc2OfflinePerm
                                {
                                    PermId= permId,
                                    MemberId = iMemberId,
                                    MemberType = iMemberType,
                                    ObjectId = iFileId,
                                    ObjectType = "FILEOFFLINE",
                                    PermissionBegin = startTime,
                                    PermissionEnd = expiredTime,
                                    PermData = iPermData,
                                    PermissionStr = reason,
                                };
                                deleteList.Add(perm);
                            }
                        }

                    }
                    //填充离线权限起止时间
                    if (deleteList.Count > 0)//总有一些要删除的离线记录 删除记录时候需要提供start和end
                    {
                        List<IEDoc2OfflinePerm> list;//当前所有离线权限
                        WebsiteUtility.Instance.DocumentManagement.GetOfflineAllPerms(GetTokenByCondition(), "FILEOFFLINE", iFileId, out list);
                        // For each deleted row, the file's current stored permissions are searched
                        // for the first entry with the same MemberId and MemberType. That entry's
                        // PermId, PermData, begin and end are copied into the row's Original*
                        // fields. A deleted row with no matching member keeps those fields unset
                        // but is still sent for deletion.
                        foreach (var item in deleteList)//找到记录意向的离线权限
                        {
                            foreach (var item2 in list)
                            {
                                if (item.MemberId==item2.MemberId &&
                                    item.MemberType==item2.MemberType)
                                {
                                    item.OriginalPermCateId = item2.PermId;
                                    item.OriginalPermData = item2.PermData;
                                    item.OriginalExpiredTime = item2.PermissionEnd;
                                    item.OriginalStartTime = item2.PermissionBegin;
                                    break;
                                } 
                            }
                        }
                    }
                }
            }
            else
            {//不需要离线权限  删除所有离线权限
                //更改数据库一下文件夹为不纳入
                iResult = WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileOfflinePermission(GetTokenByCondition(), iFileId, 2);
                // Existing entries are revisited only when the exclusion update returns 0. Each
                // entry whose state is not Offline is copied into editList with its own PermId,
                // member, data and time range, and without PermissionStr. SetOfflinePerms
                // therefore receives them as edits with their stored values.
                if (iResult == 0)//如果不需要离线权限  直接更改现在文件的离线权限为正常 添加到editList
                {
                    List<IEDoc2OfflinePerm> list;
                    WebsiteUtility.Instance.DocumentManagement.GetOfflineAllPerms(GetTokenByCondition(), "FILEOFFLINE", iFileId, out list);
                    foreach (var item in list)
                    {
                        if (item.state != DocPerm.DocPermissionState.Offline)
                        {
                            EDoc2OfflinePerm perm = new EDoc2OfflinePerm
                            {
                                PermId = item.PermId,
                                MemberId = item.MemberId,
                                MemberType = item.MemberType,
                                ObjectId = iFileId,
                                ObjectType = "FILEOFFLINE",
                                PermissionBegin = item.PermissionBegin,
                                PermissionEnd = item.PermissionEnd,
                                PermData = item.PermData
                            };
                            editList.Add(perm);
                        }
                    }
                }
            }
            // SetOfflinePerms runs only when at least one list has entries. For an included file
            // with empty permData, the reported code stays the one from
            // UpdateFileOfflinePermission.
            if (addList.Count > 0 ||editList.Count>0||deleteList.Count>0)
            {
                iResult = WebsiteUtility.Instance.DocumentManagement.SetOfflinePerms(GetTokenByCondition(), "FILEOFFLINE"
                    , addList, deleteList, editList);
            }

            result["result"] = iResult;
        }

        /// <summary>
        /// Reports a file's offline permission entries and its inclusion flag.
        /// result["fileOfflinePerm"] is written whatever GetOfflineAllPerms returns. "offlinePerm"
        /// is built through AddOfflinePermissionEntriesToDictionaryList only when that call returns
        /// 0.
        /// </summary>
        protected void GetFileOfflinePermission(Dictionary<string, object> result)
        {
            _ = WebsiteUtility.CurUserLanguage;
            int fileId = 0;
            if (Context.Request.Form["fileId"].ToString() != null)
            {
                // Convert.ToInt32 throws on a fileId that is not a number.
                fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            }

            List<IEDoc2OfflinePerm> list;
            int iResult = WebsiteUtility.Instance.DocumentManagement.GetOfflineAllPerms(GetTokenByCondition(), "FILEOFFLINE", fileId, out list);
            bool bfileOFflinePerm;
            // The return code of GetFileOfflinePerm is not checked. The reported "result" comes
            // from GetOfflineAllPerms alone.
            WebsiteUtility.Instance.DocumentManagement.GetFileOfflinePerm(GetTokenByCondition(), fileId, out bfileOFflinePerm);
            result["fileOfflinePerm"] = bfileOFflinePerm;
            if (iResult == 0)
            {
                var offlinePerm = new List<Dictionary<string, object>>();
                AddOfflinePermissionEntriesToDictionaryList(list, offlinePerm);
                result["offlinePerm"] = offlinePerm;
            }
            result["result"] = iResult;
        }
        /// <summary>
        /// Adds a top-level comment to a file (entryType 2) or a folder (entryType 1). In both
        /// cases the form field fId holds that entry's id. The service fills commentId by ref with
        /// the new comment's id. Any other entryType calls nothing and reports result 0 with
        /// commentId -1.
        /// </summary>
        protected void AddFileComment(Dictionary<string, object> result)
        {
            int folderId = Convert.ToInt32(Context.Request.Form["fId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            string commentContent = Context.Request.Form["commentContent"];
            bool anonymous = Convert.ToBoolean(Context.Request.Form["anonymous"]);

            //XSS过滤
            commentContent = WebsiteUtility.FilterXss(commentContent);

            int commentId = -1;
            int iResult = 0;
            string token = GetTokenByCondition();
            if (entryType == 2)
            {//file
                iResult = WebsiteUtility.Instance.DocumentManagement.AddFileComment(token,
                    folderId, commentContent, anonymous, ref commentId);
            }
            else if (entryType == 1)
            {//folder
                iResult = WebsiteUtility.Instance.DocumentManagement.AddFolderComment(token,
                    folderId, commentContent, anonymous, ref commentId);
            }
            // entryType is echoed back so the response shows which kind of entry the comment was
            // added to.
            result["entryType"] = entryType;
            result["result"] = iResult;
            result["commentId"] = commentId;
        }

        /// <summary>
        /// Works like AddFileComment, but calls the overloads that also take commentParentId from
        /// the form. entryId names the file or folder. As there, the content passes through
        /// FilterXss before it is stored. An entryType other than 1 or 2 reports 0 and -1.
        /// </summary>
        protected void AddFileCommentReply(Dictionary<string, object> result)
        {
            int entryId = Convert.ToInt32(Context.Request.Form["entryId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            string commentContent = Context.Request.Form["commentContent"];
            //XSS过滤
            commentContent = WebsiteUtility.FilterXss(commentContent);
            bool anonymous = System.Convert.ToBoolean(Context.Request.Form["anonymous"]);
            // Convert.ToInt32 throws on a non-numeric commentParentId. A missing field converts to
            // 0.
            int commentParentId = Convert.ToInt32(Context.Request.Form["commentParentId"]);

            int commentId = -1;
            int iResult = 0;
            if (entryType == 2)
            {//file
                iResult = WebsiteUtility.Instance.DocumentManagement.AddFileComment(GetTokenByCondition(), entryId, commentContent, commentParentId, anonymous, ref commentId);
            }
            else if (entryType == 1)
            {//folder
                iResult = WebsiteUtility.Instance.DocumentManagement.AddFolderComment(GetTokenByCondition(), entryId, commentContent, commentParentId, anonymous, ref commentId);
            }
            result["entryType"] = entryType;
            result["result"] = iResult;
            result["commentId"] = commentId;
        }


        /// <summary>
        /// Looks up the current user's identity id from the token and reports under "checkeduser"
        /// whether CheckUseradmin accepts that user. GetTokenByCondition is called once for the id
        /// lookup and again for the check.
        /// </summary>
        protected void CheckedUserADMIN(Dictionary<string, object> result)
        {
            var token = GetTokenByCondition();
            int userid = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);

            //权限判断
            bool checkuser = WebsiteUtility.Instance.DocumentManagement.CheckUseradmin(GetTokenByCondition(), userid);

            result["checkeduser"] = checkuser;
        }

        /// <summary>
        /// Deletes one comment by id through the file or folder service, chosen by entryType.
        /// entryType and commentId are echoed back with the code. An entryType other than 1 or 2
        /// deletes nothing and reports 0.
        /// </summary>
        protected void DelFileComment(Dictionary<string, object> result)
        {
            int commentId = Convert.ToInt32(Context.Request.Form["commentId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            int iResult = 0;
            string token = GetTokenByCondition();
            if (entryType == 2)
            {//file
                iResult = WebsiteUtility.Instance.DocumentManagement.DeleteFileComment(token, commentId);
            }
            else if (entryType == 1)
            {//folder
                iResult = WebsiteUtility.Instance.DocumentManagement.DeleteFolderComment(token, commentId);
            }
            result["entryType"] = entryType;
            result["commentId"] = commentId;
            result["result"] = iResult;
        }

        /// <summary>
        /// Returns one page of comments and the caller's permission value for the entry. fId is a
        /// file id when entryType is 2 and a folder id when it is 1. pageNum and pageSize go
        /// straight to the list call, which fills totalPageNum by ref.
        /// </summary>
        protected void GetFileComment(Dictionary<string, object> result)
        {
            IFormCollection formRequest = Context.Request.Form;
            int folderId = Convert.ToInt32(formRequest["fId"]);
            int pageNum = Convert.ToInt32(formRequest["pageNum"]);
            int pageSize = Convert.ToInt32(formRequest["pageSize"]);
            int entryType = Convert.ToInt32(formRequest["entryType"]);
            int iResult = 0;
            int totalPageNum = 0;
            string token = GetTokenByCondition();
            int perm = 0;
            if (entryType == 2)
            {//file
                List<IEDoc2FileComment> comments = null;
                // The final true argument is passed only on the file path. The folder list call
                // has no such argument.
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFileCommentListByFileId(token, folderId, pageNum, pageSize, ref comments, ref totalPageNum, true);

                IEDoc2File file = null;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(token, folderId, out file);
                // The permission is calculated only when the file exists (FileId > 0); otherwise
                // "perm" stays 0. When it is calculated, its code replaces the list call's code.
                // So a failed list call followed by a successful permission calculation reports 0.
                if (file != null && file.FileId > 0)
                {
                    //计算文件权限
                    iResult = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, folderId, out perm, "");
                }
                result["perm"] = perm;
                result["comments"] = comments;
            }
            else if (entryType == 1)
            {//folder
                List<IEDoc2FolderComment> comments = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFolderCommentListByFolderId(token, folderId, pageNum, pageSize, ref comments, ref totalPageNum);

                IEDoc2Folder folder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out folder);
                // Same rule as the file branch: "perm" stays 0 for a missing folder, and the
                // CalculatePermission code overwrites the list code.
                if (folder != null && folder.FolderId > 0)
                {
                    iResult = WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folderId, out perm);
                }
                result["perm"] = perm;
                result["comments"] = comments;
            }
            result["totalPageNum"] = totalPageNum;
            result["result"] = iResult;
            result["entryType"] = entryType;
        }

        /// <summary>
        /// Reports the grade totals of a file or folder. The entry is looked up first, and only if
        /// that lookup returns 0 are gradeSum and gradeCount read through GetGrade and written
        /// along with "result". If the lookup fails, only entryType is written.
        /// </summary>
        protected void GetFileGradeCase(Dictionary<string, object> result)
        {
            int entryId = Convert.ToInt32(Context.Request.Form["fId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            int iResult = 0;
            if (entryType == 2)
            {//file
                IEDoc2File file = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), entryId, out file);
                if (iResult == 0)
                {
                    int gradeSum = -1;
                    int gradeCount = -1;
                    // gradeSum and gradeCount start at -1 and are passed by ref. A response with
                    // -1 means GetGrade left that value unchanged.
                    iResult = WebsiteUtility.Instance.EDoc2FileManagement.GetGrade(GetTokenByCondition(), entryId, ref gradeSum, ref gradeCount);
                    result["gradeSum"] = gradeSum;
                    result["gradeCount"] = gradeCount;
                    result["result"] = iResult;
                }
            }
            else if (entryType == 1)
            {//folder
                IEDoc2Folder folder = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), entryId, out folder);
                if (iResult == 0)
                {
                    int gradeSum = -1;
                    int gradeCount = -1;
                    iResult = WebsiteUtility.Instance.EDoc2FolderManagement.GetGrade(GetTokenByCondition(), entryId, ref gradeSum, ref gradeCount);
                    result["gradeSum"] = gradeSum;
                    result["gradeCount"] = gradeCount;
                    result["result"] = iResult;
                }
            }
            result["entryType"] = entryType;
        }

        /// <summary>
        /// Records the grade from the form field "grade", then returns the sum and count that
        /// SetGrade fills by ref. The file call takes grade before entryId, while the folder call
        /// below takes entryId before grade, so keep each order when editing either call.
        /// </summary>
        protected void CommentFileGrade(Dictionary<string, object> result)
        {
            int entryId = Convert.ToInt32(Context.Request.Form["fId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            int iResult = 0;
            if (entryType == 2)
            {//file
                IEDoc2File file = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), entryId, out file);
                if (iResult == 0)
                {
                    // grade is read only after the entry has been found. A non-numeric value
                    // throws at this point, not earlier.
                    int grade = Convert.ToInt32(Context.Request.Form["grade"]);
                    int gradeSum = -1;
                    int gradeCount = -1;
                    iResult = WebsiteUtility.Instance.EDoc2FileManagement.SetGrade(GetTokenByCondition(), grade, entryId, ref gradeSum, ref gradeCount);
                    result["gradeSum"] = gradeSum;
                    result["gradeCount"] = gradeCount;
                    result["result"] = iResult;
                }
            }
            else if (entryType == 1)
            {//folder
                IEDoc2Folder folder = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), entryId, out folder);
                if (iResult == 0)
                {
                    int grade = Convert.ToInt32(Context.Request.Form["grade"]);
                    int gradeSum = -1;
                    int gradeCount = -1;
                    iResult = WebsiteUtility.Instance.EDoc2FolderManagement.SetGrade(GetTokenByCondition(), entryId, grade, ref gradeSum, ref gradeCount);
                    result["gradeSum"] = gradeSum;
                    result["gradeCount"] = gradeCount;
                    result["result"] = iResult;
                }
            }
            result["entryType"] = entryType;
        }

        /// <summary>
        /// Asks whether the current token may grade the entry and writes the answer to
        /// "canSetGrade". As in the other grade handlers, a failed entry lookup leaves both
        /// "canSetGrade" and "result" unset.
        /// </summary>
        protected void IsCanCommentFileGrade(Dictionary<string, object> result)
        {
            int entryId = Convert.ToInt32(Context.Request.Form["fId"]);
            int entryType = Convert.ToInt32(Context.Request.Form["entryType"]);
            int iResult = 0;
            if (entryType == 2)
            {//file
                IEDoc2File file = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), entryId, out file);
                if (iResult == 0)
                {
                    bool isCan = false;
                    iResult = WebsiteUtility.Instance.EDoc2FileManagement.CanSetGrade(GetTokenByCondition(), entryId, ref isCan);
                    result["canSetGrade"] = isCan;
                    result["result"] = iResult;
                }
            }
            else if (entryType == 1)
            {//folder
                IEDoc2Folder folder = null;
                iResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), entryId, out folder);
                if (iResult == 0)
                {
                    bool isCan = false;
                    iResult = WebsiteUtility.Instance.EDoc2FolderManagement.CanSetGrade(GetTokenByCondition(), entryId, ref isCan);
                    result["canSetGrade"] = isCan;
                    result["result"] = iResult;
                }
            }
            result["entryType"] = entryType;
        }

        /// <summary>
        /// Returns a folder's version strategy under "verStrategy". When automatic deletion of old
        /// versions is on, it also returns, under "plan", the scheduled plan of the nearest folder
        /// from this one up to the root that has one. A missing or zero folderId, or a folder that
        /// cannot be loaded, reports 801 and returns early.
        /// </summary>
        protected void GetFolderPropertyVerStrategy(Dictionary<string, object> result)
        {
            int iFolderId = PageHelper.GetFormValue("folderId", 0);
            if (iFolderId == 0)
            {
                result["result"] = 801;
                return;
            }
            IVersionStrategy vs;
            IEDoc2Folder curFolder;
            int iResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), iFolderId, out curFolder);
            if (curFolder == null)
            {
                result["result"] = 801;
                return;
            }

            //获取文件夹的版本策略
            WebsiteUtility.Instance.EDoc2FolderManagement.GetVersionStrategy(curFolder.FolderPath, out vs);
            // This is the GetFolderById code. iResult is reassigned later by the task lookup, but
            // that value is never written back, so this stays the reported code.
            result["result"] = iResult;
            //读取文件夹配置的版本策略
            var folder = new Dictionary<string, object>
            {
                ["FolderId"] = curFolder.FolderId,
                ["NeedApprove"] = vs.NeedApprove,
                ["MainVersionCount"] = vs.MainVersionCount,
                ["SubVersionCount"] = vs.SubVersionCount,
                ["VersionType"] = vs.VersionType,
                ["NeedCheckOut"] = vs.VerStrategyCheckOut,
                ["StrategyEnableMetaVer"] = vs.StrategyEnableMetaVer,
                ["StrateAutoPubNewFile"] = vs.AutoPubNewFile,
                ["StrategyAutoDelOldVers"] = vs.AutoDelOldVers,
                ["overlayStrategy"] = vs.OverlayStrategy,
                ["enableSubVer"] = vs.EnbleSubVer

            };
            result["verStrategy"] = folder;

            if (vs.AutoDelOldVers)//如果自动删除版本策略存在 从最下层文件夹开始往上查找任务计划
            {
                // FolderPath is split on backslashes into folder ids from the root down, and every
                // piece goes through int.Parse below. One trailing backslash is removed first so
                // the last piece is not empty, which would make int.Parse throw. For example,
                // "1\\5\\12\\" gives ["1","5","12"].
                string[] sFolderId = curFolder.FolderPath.EndsWith("\\") ? curFolder.FolderPath.Remove(curFolder.FolderPath.Length - 1).Split('\\') : curFolder.FolderPath.Split('\\');
                int[] folderIds = new int[sFolderId.Length];//最下层文件夹开始为0 往上依次增加
                // The ids are reversed so the current folder comes first: ["1","5","12"] becomes
                // {12, 5, 1}.
                for (int i = folderIds.Length - 1; i >= 0; i--)
                {
                    folderIds[folderIds.Length - i - 1] = int.Parse(sFolderId[i]);
                }
                // Each folder is checked for a plan named "AutoDelOldVer_" followed by its id,
                // starting at the current folder and moving up. The first plan found is reported
                // and the loop stops, so a nearer folder's plan hides any plan above it. If no
                // folder has one, "plan" is not written.
                foreach (var id in folderIds)
                {
                    string planName = $"AutoDelOldVer_{ id}";
                    IEDoc2Plan plan = null;
                    WebsiteUtility.Instance.SystemManagement.GetPlanByName(GetTokenByCondition(), planName, ref plan);
                    if (plan != null)
                    {
                        //存在计划任务构建信息
                        var taskplan = new Dictionary<string, object>
                        {
                            ["planId"] = plan.PlanId,
                            ["planName"] = plan.PlanName,
                            ["planPeriods"] = plan.PlanPeriods,
                            ["planDay"] = plan.PlanExecuteTime.Day,
                            ["planTime"] = plan.PlanExecuteTime.Hour,
                            ["execTime"] = new DateTime(plan.PlanExecuteTime.Year, plan.PlanExecuteTime.Month, plan.PlanExecuteTime.Day, 0, 0, 0, 0)
                        };
                        List<IEDoc2Task> taskInfo = new List<IEDoc2Task>();
                        iResult = WebsiteUtility.Instance.SystemManagement.GetTashInfo(GetTokenByCondition(), planName, ref taskInfo);
                        if (iResult == 0)
                        {

                            // Only the first task of the plan is reported, and only when
                            // GetTashInfo returns 0.
                            taskplan["taskInfo"] = taskInfo[0].TaskInfo;
                            taskplan["taskName"] = taskInfo[0].TaskName;
                            taskplan["taskId"] = taskInfo[0].TaskId;
                            taskplan["taskAssembly"] = taskInfo[0].TaskAssembly;
                        }
                        result["plan"] = taskplan;

                        break;//计划找到跳出
                    }
                }

            }

        }
    
        /// <summary>
        /// Lists the available file templates under "fileTemplate". The empty list created here is
        /// replaced by the one the out parameter returns.
        /// </summary>
        protected void GetFileTemplateList(Dictionary<string, object> result)
        {
            string kToken = GetTokenByCondition();
            List<IFileTemplate> aFileTemplate = new List<IFileTemplate>();
            int iResult = WebsiteUtility.Instance.DocumentManagement.GetFileTemplates(kToken, out aFileTemplate);

            result["fileTemplate"] = aFileTemplate;
            result["result"] = iResult;
        }
        #region GetDocListInfo
        protected void GetSearchResultList(Dictionary<string, object> result)
        {
        }
        #endregion
        /// <summary>
        /// AJAX方式获取搜索结果列表数据
        /// </summary>
        /// <param name="result">返回的列表数据</param>
        protected void GetMapSearchResultListByMobile(Dictionary<string, object> result)
        {
            var strSearchArea = PageHelper.GetRequestValue("searchArea");
            var strSearchField = PageHelper.GetRequestValue("searchField");
            var strSearchContent = PageHelper.GetRequestValue("searchContent");
            var strCurFolderId = PageHelper.GetRequestValue("curFolderId");
            var strNotLike = PageHelper.GetRequestValue("isLike");
            var strDocType = PageHelper.GetRequestValue("docType");
            var strPerWhere = PageHelper.GetRequestValue("perWhere");
            var strPreTag = PageHelper.GetRequestValue("preTag");
            var strPostTag = PageHelper.GetRequestValue("postTag");
            var strDocViewId = PageHelper.GetRequestValue("docViewId");
            int iDocViewId;
            // If docViewId is not an integer, the method returns before anything is written. If
            // isLike is missing or not a bool, bLike defaults to true.
            if (!int.TryParse(strDocViewId, out iDocViewId))
            {
                return;
            }
            bool bLike;
            if (!bool.TryParse(strNotLike, out bLike))
            {
                bLike = true;
            }
            string[] fieldNames;
            // When searchField is empty, the search covers the fields filename and filecontent.
            if (!string.IsNullOrEmpty(strSearchField))
            {
                fieldNames = strSearchField.Split(',');
            }
            else
            {
                fieldNames = "filename,filecontent".Split(',');
            }

            //默认情况下的起始页码为1
            var iPageIndex = 1;
            // A missing or invalid pageIndex gives page 1. A missing or invalid pageSize falls
            // back to the configured SearchPageSize. Any integer index, including 0 or a negative
            // one, is used as it is.
            var pageIndexStr = PageHelper.GetRequestValue("pageIndex");
            if (!int.TryParse(pageIndexStr, out iPageIndex))
            {
                iPageIndex = 1;
            }
            //默认分页的每页条数
            var iPageSize = WebsiteUtility.InstanceConfig.SearchPageSize;
            var pageSizeStr = PageHelper.GetRequestValue("pageSize");
            if (string.IsNullOrWhiteSpace(pageSizeStr) || !int.TryParse(pageSizeStr, out iPageSize))
            {
                iPageSize = WebsiteUtility.InstanceConfig.SearchPageSize;
            }
            // iStartNum is the zero-based first row of the page. For example, page 3 at 20 rows
            // per page gives (3-1)*20 = 40. Page 1 gives 0, the same result the formula would
            // give.
            int iStartNum;//开始行
            if (iPageIndex == 1)
            {
                iStartNum = 0;
            }
            else
            {
                iStartNum = (iPageIndex - 1) * iPageSize;
            }
            // The same page number and size are sent twice: once in this XML argument and once as
            // the start-row and size parameters of FileSearch.
            string sPara = string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize></GetListArgs>", iPageIndex, iPageSize);

            // searchType defaults to "File" and is passed by ref to GetSearchCondition, which may
            // change it before FileSearch receives it.
            var strSearchType = PageHelper.GetRequestValue("searchType");
            if (string.IsNullOrWhiteSpace(strSearchType))
            {
                strSearchType = "File";
            }
            //构建搜索表达式
            string searchCondition = GetSearchCondition
                (
                    strSearchArea,
                    fieldNames,
                    bLike,
                    strCurFolderId,
                    strSearchContent,
                    strPerWhere,
                    strDocType,
                    iPageIndex,
                    iPageSize,
                    strPreTag,
                    strPostTag,
                    ref strSearchType
                );
            int endNum = 0;
            IDocListInfo docListInfo = null;
            int iResult = WebsiteUtility.Instance.SearchManagement.FileSearch(
                 GetTokenByCondition(),
                 searchCondition,
                 iDocViewId
                ,
                 sPara
                , iStartNum
                , iPageSize
                , ref endNum
                , ref docListInfo
                , strSearchType
                );
            // If the returned Settings contain "endNum", that value replaces the one FileSearch
            // set by ref. int.Parse throws if it is not an integer.
            if (docListInfo != null && docListInfo.Settings != null && docListInfo.Settings.ContainsKey("endNum"))
            {
                endNum = int.Parse(docListInfo.Settings["endNum"].ToString());
            }
            // With no list, the response still carries the paging fields and the code, with
            // docListInfo set to null.
            if (docListInfo == null)
            {
                result["docListInfo"] = docListInfo;
                result["endNum"] = endNum;
                result["startNum"] = iStartNum;
                result["result"] = iResult;
                return;
            }
            //对data中的公共空间和个人空间名字与datavalue值做下转换
            if (docListInfo.FilesInfo != null)
            {
                for (int i = 0; i < docListInfo.FilesInfo.Count; i++)
                {
                    // Public paths show the company name in place of PublicRoot. Replace changes
                    // every occurrence of PublicRoot in the string, not only the leading one.
                    if (docListInfo.FilesInfo[i].ContainsKey("relativePath") && docListInfo.FilesInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FilesInfo[i]["relativePath"] = docListInfo.FilesInfo[i]["relativePath"].ToString().Replace("PublicRoot", WebsiteUtility.GetCompanyName());
                    }
                    // Personal paths lose the segment right after the root. Writing P for the
                    // personal space name: "PersonalRoot\\A\\B\\c.doc" becomes "P\\A\\B\\c.doc",
                    // then "A\\B\\c.doc", then "B\\c.doc", and finally "P\\B\\c.doc". With
                    // "PersonalRoot\\A" there is no second backslash, so the path becomes just P.
                    if (docListInfo.FilesInfo[i].ContainsKey("relativePath") && docListInfo.FilesInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        docListInfo.FilesInfo[i]["relativePath"] = docListInfo.FilesInfo[i]["relativePath"].ToString().Replace("PersonalRoot", WebsiteUtility.GetPersonalSpaceName());
                        string pathStr = docListInfo.FilesInfo[i]["relativePath"].ToString();
                        pathStr = pathStr.Substring(pathStr.IndexOf('\\') + 1);
                        if (pathStr.IndexOf('\\') > 0)
                        {
                            pathStr = pathStr.Substring(pathStr.IndexOf('\\') + 1);
                            docListInfo.FilesInfo[i]["relativePath"] = WebsiteUtility.GetPersonalSpaceName() + "\\" + pathStr;
                        }
                        else
                        {
                            docListInfo.FilesInfo[i]["relativePath"] = WebsiteUtility.GetPersonalSpaceName();
                        }
                    }
                }
            }
            if (docListInfo.FoldersInfo != null)
            {
                for (int i = 0; i < docListInfo.FoldersInfo.Count; i++)
                {
                    // Folder rows get the same rewriting, but with no ContainsKey check, so a row
                    // without "relativePath" or "name" throws. The else branch below also reads
                    // "id" and "parentFolderId".
                    if (docListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FoldersInfo[i]["relativePath"] = docListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PublicRoot", WebsiteUtility.GetCompanyName());
                    }
                    if (docListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        docListInfo.FoldersInfo[i]["relativePath"] = docListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PersonalRoot", WebsiteUtility.GetPersonalSpaceName());
                        string pathStr = docListInfo.FoldersInfo[i]["relativePath"].ToString();
                        pathStr = pathStr.Substring(pathStr.IndexOf('\\') + 1);
                        if (pathStr.IndexOf('\\') > 0)
                        {
                            pathStr = pathStr.Substring(pathStr.IndexOf('\\') + 1);
                            docListInfo.FoldersInfo[i]["relativePath"] = WebsiteUtility.GetPersonalSpaceName() + "\\" + pathStr;
                        }
                        else
                        {//父文件夹是根文件夹
                            // When the path has nothing after the segment that follows the
                            // personal root, the displayed name is replaced as well. If
                            // parentFolderId differs from the top personal folder, the name of the
                            // folder loaded by the row's own id is used; otherwise the personal
                            // space name is used.
                            docListInfo.FoldersInfo[i]["relativePath"] = WebsiteUtility.GetPersonalSpaceName();
                            string parentFolder = string.Empty;

                            //增加搜索到的个人文件夹的父文件夹的名字，如果父不是根文件夹则显示父文件夹的名字，否者显示个人文件夹的名字

                            int id, parentId;
                            // If either value fails to parse, it is left at 0. An id of 0 skips
                            // the folder lookup, so the personal space name is used.
                            int.TryParse(docListInfo.FoldersInfo[i]["id"].ToString(), out id);
                            int.TryParse(docListInfo.FoldersInfo[i]["parentFolderId"].ToString(), out parentId);
                            IEDoc2Folder topPersonalFolder = null;
                            // Any exception here is logged and the name falls back to the personal
                            // space name. That includes the top personal folder lookup leaving
                            // topPersonalFolder null.
                            try
                            {
                                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolder(GetTokenByCondition(), ref topPersonalFolder);

                                if (parentId != topPersonalFolder.FolderId && id > 0)
                                {
                                    IEDoc2Folder semenFolder;
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(id, out semenFolder);
                                    // Only a folder that loads with a positive FolderId supplies
                                    // the name. Otherwise parentFolder stays empty and the
                                    // fallback applies.
                                    if (semenFolder != null && semenFolder.FolderId > 0)//数据库里面可能会存在脏数据
                                    {
                                        parentFolder = semenFolder.FolderName;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.Error("", "GetMapSearchResultList : search folder error : " + ex.Message, null);
                            }
                            docListInfo.FoldersInfo[i]["name"] = (string.IsNullOrEmpty(parentFolder) ? WebsiteUtility.GetPersonalSpaceName() : parentFolder);
                        }
                    }
                    // PublicRoot in a folder's name is also replaced with the company name,
                    // independently of the path rewriting above.
                    if (docListInfo.FoldersInfo[i]["name"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FoldersInfo[i]["name"] = docListInfo.FoldersInfo[i]["name"].ToString().Replace("PublicRoot", WebsiteUtility.GetCompanyName());
                    }
                }
            }
            //去掉不必要的信息
            docListInfo.InfoItems = null;
            // Settings is cleared only after endNum has been read from it. The response therefore
            // carries just the file and folder rows along with endNum, startNum and the code.
            docListInfo.Settings = null;
            result["docListInfo"] = docListInfo;
            result["endNum"] = endNum;
            result["startNum"] = iStartNum;
            result["result"] = iResult;
        }

     
    }
}
