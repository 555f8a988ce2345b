/*
 * Handlers on the WebClient partial class that read request form fields, call the document, team,
 * organisation and annotation services, and write status codes and row dictionaries into a
 * dictionary supplied by the caller. Tagging runs in two passes: it first checks every file id and
 * permission, and only then applies tag changes file by file against a configured per-file limit.
 * The usage-band methods turn a comma-separated list of percentage bounds into a comma-separated
 * string of counts. The team and personal-space listings add owner names, department names,
 * remarks and child counts to each service row. Most handlers catch exceptions and log only the
 * message, which can leave the result partly filled.
 */
using MelvoZa;
using MelvoZa.Document;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
		/// <summary>
		/// 设置文件的标签
		/// </summary>
		/// <param name="fileIds">文档Id列表</param>
		/// <param name="strTagNameList">标签名列表</param>
		/// <param name="strTagIdList">标签Id列表</param>
		/// <param name="result"></param>
		private void SetFilesTags(string[] fileIds, string strTagNameList, string strTagIdList, ref Dictionary<string, object> result)
		{
			// ret holds the status of the latest service call made in either loop, and that status
			// is what the final "result" reports.
			int ret = 0;
			// outLimit becomes true once any file would go over the tag limit; tagOverSetCount
			// counts how many files were skipped for that reason.
			bool outLimit = false;
			int tagOverSetCount = 0;
			string token = GetTokenByCondition();
			// The identity id is passed to UpdateFileTags as the acting user for every file.
			int userId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
			// CalculatePermission fills this through ref for each file in turn.
			int permitValue = 0;
			// The first pass checks every id and its permission before any tag is changed, so one
			// bad entry rejects the whole batch and nothing is written.
			foreach (var id in fileIds)
			{
				int fid;
				// Values such as "", "abc", "0" or "-3" all fail here and end the call with 5401.
				if (string.IsNullOrWhiteSpace(id) || !int.TryParse(id, out fid) || fid <= 0)
				{
					result["result"] = 5401;
					return;
				}
				IEDoc2File Efile;
				ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fid, out Efile);
				if (ret != 0 || Efile == null)
				{
					result["result"] = 5401; return;
				}
				WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, Efile, ref permitValue);
				// The file needs the 256 bit in its permission value. Without it the call returns
				// 5 together with the name of the first file that failed.
				if ((permitValue & 256) != 256)
				{
					result["result"] = 5;
					result["fileName"] = Efile.FileName;
					return;
				}
			}
			//设置的最大数量
			int maxTagSetCount = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("fileTagsLimit", 5);
			List<IEDoc2ObjTags> fileTagsList = null;
			// The second pass repeats the parse and lookup, but here a failing file is skipped
			// instead of ending the call.
			foreach (var id in fileIds)
			{
				int fid;
				if (string.IsNullOrWhiteSpace(id) || !int.TryParse(id, out fid) || fid <= 0)
					continue;
				IEDoc2File Efile;
				ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fid, out Efile);
				if (ret != 0 || Efile == null)
					continue;
				// fileTagsList is declared outside the loop and passed by ref, so the joins below
				// narrow whatever this call leaves in it for the current file.
				ret = WebsiteUtility.Instance.EDoc2FileManagement.GetFileTags(fid, ref fileTagsList);
				if (ret != 0)
					continue;
				// These lists are rebuilt for each file because the joins below narrow them to
				// what the current file already holds.
				var tagIdList = new List<string>();
				var tagNameList = new List<string>();
				var fileTags = new List<IEDoc2ObjTags>();

				if (!String.IsNullOrEmpty(strTagIdList))
				{
					tagIdList = strTagIdList.Split(',').ToList();
				}
				if (!String.IsNullOrEmpty(strTagNameList))
				{
					tagNameList = strTagNameList.Split(',').ToList();
					// Each name is trimmed, surrogate code units (\p{Cs}) are removed, which
					// strips characters outside the Basic Multilingual Plane such as emoji, and
					// duplicates are dropped. For example, " a ,a,b" becomes ["a","b"].
					tagNameList = tagNameList.Select((s) => Regex.Replace(s.Trim(), @"\p{Cs}", "")).Distinct().ToList();
				}

				// joinId counts the passed ids that the file already carries.
				var joinId = 0;
				var totalTagIdListCount = tagIdList.Count();
				var totalTagNameListCount = tagNameList.Count();
				if (fileTagsList != null)
				{
					//获取文件已有并且是传值过来的标签ID
					if (totalTagIdListCount > 0)
					{
						// Only the passed ids that the file already has are kept. For example, ids
						// "1,2" against file tags 1, 3 and 4 leave [1].
						tagIdList = tagIdList.Join(fileTagsList, a => a, b => b.TagId, (a, b) => a).ToList();
						// From here on, fileTagsList holds only the file's tags whose ids were
						// passed, and TagExistCount below counts this narrowed list.
						fileTagsList = tagIdList.Join(fileTagsList, c => c, d => d.TagId, (c, d) => d).ToList();
						joinId = tagIdList.Count();
					}
					//获取不存在数据库并且是传值过来的标签名称
					if (totalTagNameListCount > 0)
					{
						// Names are compared with the tag names of the narrowed list, so a name
						// drops out only if it matches one of those tags.
						var tagNames = tagNameList.Join(fileTagsList, a => a, b => b.TagName, (a, b) => a);
						tagNameList = tagNameList.Except(tagNames).ToList();
						// Only the name count is refreshed here, because TagDifference below uses
						// it as the number of names still to be added.
						totalTagNameListCount = tagNameList.Count();
					}
				}

				// lessCount marks that this file went over the limit and got no update.
				bool lessCount = false;
				//TagExistCount文件已存在标签数量
				int TagExistCount = fileTagsList == null ? 0 : fileTagsList.Count;
				//TagDifference标签差异
				int TagDifference = TagExistCount - joinId + totalTagNameListCount;
				//TagOffset 偏移量
				int TagOffset = maxTagSetCount - (TagExistCount - joinId);

				// The check uses a strict greater-than, so a result exactly at the limit (5 of 5)
				// is still applied.
				if (TagDifference > maxTagSetCount)
				{
					outLimit = true;
					lessCount = true;
				}
				else
				{
					// TagOffset is clamped to the number of names. In the example, min(2, 2) = 2.
					// With no names left it becomes 0 or less.
					TagOffset = TagOffset > tagNameList.Count() ? tagNameList.Count() : TagOffset;
					// Each name and kept id is paired with 0 to form the tuple arrays. The
					// update's return status is not stored in ret.
					WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileTags(WebsiteUtility.CurrentUserToken, userId, fid, tagNameList.ToArray().Select(s => (s, 0)).ToArray(), tagIdList.ToArray().Select(s => (s, 0)).ToArray());
				}
				if (lessCount)
				{
					// For a single file, going over the limit returns at once with result 0,
					// outlimit true and count 1.
					if (fileIds.Count() == 1)
					{
						result["result"] = 0;
						result["outlimit"] = outLimit;
						result["count"] = 1;
						return;
					}
					// For several files, the one over the limit is counted and the loop moves on
					// to the next file.
					outLimit = true;
					lessCount = true;
					tagOverSetCount++;
				}
				else
				{
					// After the clamp, TagOffset is positive only when at least one new name
					// remains and there was room for it. A request with no matched id and no new
					// name therefore leaves the file's modifier unchanged.
					if (joinId > 0 || TagOffset > 0)
					{
						WebsiteUtility.Instance.DocumentManagement.UpdateFileModifyOperator(token, fid);
					}
				}
			}
			// count reports how many files were skipped for the limit, and result carries the last
			// lookup status, not the status of any update.
			result["outlimit"] = outLimit;
			result["result"] = ret;
			result["count"] = tagOverSetCount;
		}

		/// <summary>
		/// 获取所有个人空间列表（查询任何包含+指定组织机构关键字的用户）
		/// </summary>
		/// <param name="result"></param>
		protected void GetUserPersonalSize(Dictionary<string, object> result)
        {
            // On an exception only the message is logged. If it happens before "result" is set,
            // the caller gets a dictionary without that key.
            try
            {
                int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
                int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
                string userIds = Context.Request.Form["userIds"];//用户Id列表
                string sortField = Context.Request.Form["sortField"];//排序字段
                string strPercentStart = Context.Request.Form["firstPercent"];
                string strPercentEnd = Context.Request.Form["secondPercent"];
                bool sortDesc = Convert.ToBoolean(Context.Request.Form["sortDesc"]);
                string deptId = Context.Request.Form["deptId"];
                // When "all" is set the department query passes the Cancelled status instead of
                // Normal. That status is used only on the department path.
                bool All = PageHelper.GetFormValue("all", false);
                int rptUserPersonalSizeCount = 0;
                int ret;
                List<Dictionary<string, object>> rptList = new List<Dictionary<string, object>>();
                List<MelvoZa.Document.IEDoc2Folder> list;
                // A non-empty deptId picks the department query. Otherwise the userIds list drives
                // the query and the department fields are ignored.
                if (!string.IsNullOrEmpty(deptId))
                {
                    int deptIdInt = Convert.ToInt32(deptId);
                    ret = WebsiteUtility.Instance.DocumentManagement.
                            GetDeptUsersPersonalSpaceList(GetTokenByCondition(), 
                            sortField, sortDesc, pageNum, pageSize, deptIdInt, 
                            strPercentStart, strPercentEnd, false, 
                            All ? (int)MelvoZa.Dto.Org.UserStatus.Cancelled : (int)MelvoZa.Dto.Org.UserStatus.Normal, 
                            out rptUserPersonalSizeCount, out list);
                }
                else {
                    ret = WebsiteUtility.Instance.DocumentManagement.GetUserPersonalSpaceList(GetTokenByCondition(),
                                                                                       sortField, sortDesc, pageNum,
                                                                                       pageSize, userIds, strPercentStart,
                                                                                       strPercentEnd,
                                                                                       out rptUserPersonalSizeCount,
                                                                                       out list, "");
                }
                // Each personal-space folder becomes one row, starting with its size, quota and
                // owner id.
                foreach (var item in list)
                {
                    Dictionary<string, object> rptUserPersonalSize = new Dictionary<string, object>();
                    rptUserPersonalSize["folderId"] = item.FolderId;
                    rptUserPersonalSize["folderMaxFolderSize"] = item.FolderMaxFolderSize;
                    rptUserPersonalSize["folderSize"] = item.FolderSize;
                    rptUserPersonalSize["folderOwnerId"] = item.FolderOwnerId;
                    // If the owner is not found, the row keeps only the folder fields and has no
                    // name, state or deptName keys.
                    MelvoZa.Dto.Org.UserInfo info = OrgServiceFactory.UserService.GetUserByIdentityId(item.FolderOwnerId, true);
                    if (info != null)
                    {
                        rptUserPersonalSize["userRealName"] = info.Name;
                        rptUserPersonalSize["userLoginName"] = info.Account;
                        rptUserPersonalSize["userState"] = (int)info.Status;
                        // The owner's main department supplies deptName, and an empty string is
                        // used when that department is not found.
                        MelvoZa.Dto.Org.DepartmentInfo infoDept = OrgServiceFactory.DepartmentService.GetDepartmentById(info.MainDepartmentId);
                        if (infoDept != null)
                        {
                            rptUserPersonalSize["deptName"] = infoDept.Name;
                        }
                        else
                        {
                            rptUserPersonalSize["deptName"] = "";
                        }
                    }
                    rptList.Add(rptUserPersonalSize);
                }
                result["result"] = ret;
                // The deptName sort runs in memory over the page already fetched, so it orders
                // only that page. Rows without a deptName key sort as "".
                if (sortField == "deptName")
                {
                    if (!sortDesc)
                        rptList = rptList.OrderBy(a => a.TryGetValue("deptName", out var d) ? d : "").ToList();
                    else
                        rptList = rptList.OrderByDescending(a => a.TryGetValue("deptName", out var d) ? d : "").ToList();
                }
                // Despite its name, this key holds the row list, while totalCount carries the
                // service's count.
                result["rptUserPersonalSizeCount"] = rptList;
                result["totalCount"] = rptUserPersonalSizeCount;
            }
            catch (Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 获取所有个人空间列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetAllUserPersonalSizeCount(Dictionary<string, object> result)
        {
            try
            {
                // The form gives ascending percentage bounds, and each pair of neighbours forms
                // one band.
                string[] strPercentLists = Context.Request.Form["strPercentList"].ToString().Split(',');
                List<Dictionary<string, int>> rptList = new List<Dictionary<string, int>>();
                string strCountList = "";
                int user = 0;
                // For bounds ["0","50","80"] the loop makes four calls, (0,""), (0,50), (50,80)
                // and (80,""), and the joined string is "c1,c2,c3,c4". A single bound ["50"] gives
                // (50,"") twice.
                for (int j = 0; j < strPercentLists.Length; j++)
                {
                    Dictionary<string, int> rptUserPersonalSize = new Dictionary<string, int>();
                    // The service writes into user through ref, and the value is appended right
                    // after each call.
                    if (j > 0 && j <= strPercentLists.Length - 1)
                    {
                        WebsiteUtility.Instance.DocumentManagement.GetUserPersonalSpaceCountByUsagePercent(
                            GetTokenByCondition(),
                            strPercentLists[j - 1],
                            strPercentLists[j],
                            ref user
                        );
                        strCountList += user.ToString() + ",";
                    }
                    // The first bound is paired with an empty second argument, and its count comes
                    // first in the string.
                    if (j == 0)
                    {
                        WebsiteUtility.Instance.DocumentManagement.GetUserPersonalSpaceCountByUsagePercent(
                           GetTokenByCondition(),
                           strPercentLists[j],
                            "",
                           ref user);
                        strCountList += user.ToString() + ",";
                    }
                    // The last bound is also paired with an empty second argument. Its count ends
                    // the string without a trailing comma.
                    if (j == strPercentLists.Length - 1)
                    {
                        WebsiteUtility.Instance.DocumentManagement.GetUserPersonalSpaceCountByUsagePercent(
                            GetTokenByCondition(),
                            strPercentLists[j],
                            "",
                            ref user
                        );
                        strCountList += user.ToString();
                    }
                }
                // The result is always 0 here, because the counting calls' return statuses are not
                // checked.
                result["result"] = 0;
                result["rptStrUserPersonalSizeCountList"] = strCountList;
            }
            catch (Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 获取团队列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetTopTeamList(Dictionary<string, object> result)
        {
            try
            {
                string token = string.Empty;
                token = GetTokenByCondition();
                int rootTeamId;
                // A rootTeamId that is not an integer ends the call with nothing written to
                // result. A valid value only lets the call go on.
                if (!int.TryParse(Context.Request.Form["rootTeamId"], out rootTeamId))
                {
                    return;
                }
                var list = new List<MelvoZa.Team.TeamInfo>();
                // Every team from GetAllTeamList is listed, whatever the rootTeamId value.
                WebsiteUtility.Instance.TeamManagement.GetAllTeamList(token, out list);
                List<Dictionary<string, object>> rptList = new List<Dictionary<string, object>>();
                foreach (var item in list)
                {
                    Dictionary<string, object> rptDeadLine = new Dictionary<string, object>();
                    rptDeadLine["TeamId"] = item.TeamId;
                    rptDeadLine["TeamName"] = item.TeamName;
                    rptDeadLine["TeamCreateTime"] = item.TeamCreateTime;
                    rptDeadLine["TeamOwner"] = item.TeamOwner;
                    rptDeadLine["TeamOwnerName"] = item.TeamOwnerName;
                    rptDeadLine["TeamCreateOPerator"] = item.TeamCreateOPerator;
                    rptDeadLine["TeamCreateOPeratorName"] = item.TeamCreateOPeratorName;
                    rptDeadLine["TeamRemark"] = item.TeamRemark;
                    rptList.Add(rptDeadLine);
                }
                // Only teamList is set, and no "result" status key is written.
                result["teamList"] = rptList;
            }
            catch (System.Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 按使用率统计团队空间数量
        /// </summary>
        /// <param name="result"></param>
        protected void GetTeamSpaceSizeCountByUsagePercent(Dictionary<string, object> result)
        {
            try
            {
                // Uses the same banding as the personal-space count. For bounds ["0","50","80"] it
                // gives four counts in the order (0,""), (0,50), (50,80), (80,"").
                string[] strPercentLists = Context.Request.Form["strPercentList"].ToString().Split(',');
                List<Dictionary<string, int>> rptList = new List<Dictionary<string, int>>();
                string strCountList = "";
                int teamSpaceCount = 0;
                for (int j = 0; j < strPercentLists.Length; j++)
                {
                    Dictionary<string, int> rptUserPersonalSize = new Dictionary<string, int>();
                    if (j > 0 && j <= strPercentLists.Length - 1)
                    {
                        // teamSpaceCount is filled through ref, and the value is appended right
                        // after each call.
                        WebsiteUtility.Instance.DocumentManagement.GetTeamSpaceCountByUsagePercent(
                            GetTokenByCondition(),
                            strPercentLists[j - 1],
                            strPercentLists[j],
                            ref teamSpaceCount
                        );
                        strCountList += teamSpaceCount.ToString() + ",";
                    }
                    if (j == 0)
                    {
                        WebsiteUtility.Instance.DocumentManagement.GetTeamSpaceCountByUsagePercent(
                           GetTokenByCondition(),
                           strPercentLists[j],
                            "",
                           ref teamSpaceCount);
                        strCountList += teamSpaceCount.ToString() + ",";
                    }
                    if (j == strPercentLists.Length - 1)
                    {
                        WebsiteUtility.Instance.DocumentManagement.GetTeamSpaceCountByUsagePercent(
                            GetTokenByCondition(),
                            strPercentLists[j],
                            "",
                            ref teamSpaceCount
                        );
                        strCountList += teamSpaceCount.ToString();
                    }
                }
                // The result is always 0, because the statuses of the counting calls are ignored.
                result["result"] = 0;
                result["rptStrTeamSpaceSizeCountList"] = strCountList;
            }
            catch (Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 团队列表模糊查询
        /// </summary>
        /// <param name="result"></param>
        protected void SearchTeamListByName(Dictionary<string, object> result)
        {
            // The filters here are fixed: all role states, Normal user status, no user keyword,
            // and quit members not excluded. Only the team name and the paging come from the form.
            int strRoleState = 0;//角色状态(0-包括禁用或启用，1-只包括启用，2-只包括禁用)
            int userState = (int)MelvoZa.Dto.Org.UserStatus.Normal;
            string userKeyWord = "";//指定用户组的关键字
            bool isExcludeQuitedMember = false;//是否排除已离职的成员用户

            string teamName = Context.Request.Form["teamName"];
            int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);

            List<Dictionary<string, object>> rptList = new List<Dictionary<string, object>>();
            List<MelvoZa.Statistics.IRptTeamFolderAndUserCount> list;
            int count1 = 0;
            // This handler has no try/catch, so a service exception or a bad pageNum reaches the
            // caller.
            int ret = WebsiteUtility.Instance.DocumentManagement.GetTeamSpaceListExceptQuited(
                GetTokenByCondition(),
                pageNum,
                pageSize,
                userKeyWord,
                isExcludeQuitedMember,
                teamName,
                strRoleState, //角色状态(0-包括禁用或启用，1-只包括启用，2-只包括禁用)
                userState,
                out count1,
                out list);
            foreach (var item in list)
            {
                Dictionary<string, object> rptDeadLine = new Dictionary<string, object>();
                rptDeadLine["TeamId"] = item.TeamId;
                rptDeadLine["TeamName"] = item.TeamName;
                rptDeadLine["TeamOwner"] = item.TeamOwner;
                //给ownerName
                MelvoZa.Dto.Org.BasicInfo modelTmpBeingRplUser = OrgServiceFactory.UserService.GetBasicInfo(item.TeamOwner);
                if (modelTmpBeingRplUser != null)
                {
                    rptDeadLine["TeamOwnerName"] = modelTmpBeingRplUser.Name;
                }
                else
                {
                    rptDeadLine["TeamOwnerName"] = "";
                }
                rptDeadLine["TeamCreateTime"] = item.TeamCreateTime;
                rptDeadLine["TeamModifyTime"] = item.TeamModifyTime;
                MelvoZa.Team.TeamInfo model = null;
                // ret is overwritten for each team, so with a non-empty list "result" reports the
                // last remark lookup. A failed lookup leaves out the TeamRemark key.
                ret = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(item.FolderId, out model);
                if (ret == 0 && model != null)
                {
                    rptDeadLine["TeamRemark"] = model.TeamRemark;
                }
                rptDeadLine["FolderId"] = item.FolderId;
                // For example, 2 external and 3 internal users give 2 + 3 + 1 = 6.
                rptDeadLine["AllUserCount"] = item.ExternalUserCount + item.InternalUserCount + 1;
                rptDeadLine["ExternalUserCount"] = item.ExternalUserCount;
                rptDeadLine["InternalUserCount"] = item.InternalUserCount;
                rptDeadLine["FolderMaxSize"] = item.FolderMaxSize;
                rptDeadLine["FolderSize"] = item.FolderSize;
                rptDeadLine["TeamStatus"] = item.TeamStatus;
                rptList.Add(rptDeadLine);
            }
            result["result"] = ret;
            result["rptTeamSpaceList"] = rptList;
            result["totalCount"] = count1;
        }

        /// <summary>
        /// 获取团队列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetTeamPersonalSize_ExtendForQuery(Dictionary<string, object> result)
        {
            try
            {
                int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
                int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
                string teamName = Context.Request.Form["teamName"];
                string teamId = Context.Request.Form["teamId"];
                string ownerId = Context.Request.Form["userId"];//生成人Id
                string sortField = Context.Request.Form["sortField"];//排序字段
                bool sortDesc = Convert.ToBoolean(Context.Request.Form["sortDesc"]);//排序
                // startSize and endSize bound the team size passed to the search. Convert.ToInt64
                // is used so large byte counts fit.
                long startTeamSize = Convert.ToInt64(Context.Request.Form["startSize"]);
                long endTeamSize = Convert.ToInt64(Context.Request.Form["endSize"]);

                int curUserId = 0;
                int count = 0;
                List<Dictionary<string, object>> rptList = new List<Dictionary<string, object>>();
                // The owner filter stays 0 when userId is absent.
                if (!string.IsNullOrEmpty(ownerId)) curUserId = Convert.ToInt32(ownerId);
                List<MelvoZa.Statistics.IRptTeamFolderAndUserCount> list;
                DateTime? createBgDate = null;
                DateTime? createEndDate = null;
                var teamState = Context.Request.Form["teamState"];
                var createBTime = PageHelper.GetFormValue("startTime", "");
                var createETime = PageHelper.GetFormValue("endTime", "");
                // A start day becomes that day at 00:00:00.001, and an end day becomes that day at
                // 23:59:59.999, so the whole end day is included.
                if (createBTime != String.Empty)
                    createBgDate = Convert.ToDateTime(createBTime + " 00:00:00.001");

                if (createETime != String.Empty)
                    createEndDate = Convert.ToDateTime(createETime + " 23:59:59.999");

                var userIds = PageHelper.GetFormValue("creatorIds", "");

                // int.Parse(teamState) throws when the field is missing or not numeric. The catch
                // then logs the message and result stays unset.
                int ret = WebsiteUtility.Instance.DocumentManagement.SearchTeamSpaceListExceptQuited(
                    GetTokenByCondition(), pageNum, pageSize, sortField, sortDesc, teamName,
                    userIds, curUserId, createBgDate,
                    createEndDate, startTeamSize, endTeamSize, int.Parse(teamState), out count, out list);
                foreach (var item in list)
                {
                    Dictionary<string, object> rptDeadLine = new Dictionary<string, object>();
                    IFolderSizeChildCacheEntity folderSizeChildCacheEntity;
                    // Child folder and file counts are fetched for each team. ret is overwritten
                    // here and again by the remark lookup, so "result" reflects the last call made
                    // in the loop.
                    ret = WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(item.FolderId, out folderSizeChildCacheEntity, false);
                    var folderTotalCount = folderSizeChildCacheEntity.ChildFolders;
                    var fileTotalCount = folderSizeChildCacheEntity.ChildFiles;
                    rptDeadLine["folderTotalCount"] = folderTotalCount;
                    rptDeadLine["fileTotalCount"] = fileTotalCount;
                    rptDeadLine["TeamId"] = item.TeamId;
                    rptDeadLine["TeamName"] = item.TeamName;
                    rptDeadLine["TeamOwner"] = item.TeamOwner;
                    //给ownerName
                    MelvoZa.Dto.Org.BasicInfo modelTmpBeingRplUser = OrgServiceFactory.UserService.GetBasicInfo(item.TeamOwner);
                    if (modelTmpBeingRplUser != null)
                    {
                        // The owner shows as "Name (Account)", and TeamCreatName holds only the
                        // owner's account.
                        rptDeadLine["TeamOwnerName"] = $"{modelTmpBeingRplUser.Name} ({modelTmpBeingRplUser.Account})";
                        rptDeadLine["TeamCreatName"] = $"{modelTmpBeingRplUser.Account}";
                    }
                    else
                    {
                        rptDeadLine["TeamOwnerName"] = "";
                        rptDeadLine["TeamCreatName"] = "";
                    }
                    rptDeadLine["TeamCreateTime"] = item.TeamCreateTime;
                    rptDeadLine["TeamModifyTime"] = item.TeamModifyTime;
                    // The icon timestamp is the modify time's Ticks as a string, or null when
                    // there is no icon modify time.
                    rptDeadLine["TeamIconTimestamp"] = item.TeamIconModifyTime?.Ticks.ToString();
                    MelvoZa.Team.TeamInfo model = null;
                    ret = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(item.FolderId, out model);
                    if (ret == 0 && model != null)
                    {
                        rptDeadLine["TeamRemark"] = model.TeamRemark;
                    }
                    rptDeadLine["FolderId"] = item.FolderId;
                    // For example, 2 external and 3 internal users give 6.
                    rptDeadLine["AllUserCount"] = item.ExternalUserCount + item.InternalUserCount+1;
                    rptDeadLine["ExternalUserCount"] = item.ExternalUserCount;
                    rptDeadLine["InternalUserCount"] = item.InternalUserCount;
                    rptDeadLine["FolderMaxSize"] = item.FolderMaxSize;
                    rptDeadLine["FolderSize"] = item.FolderSize;
                    rptDeadLine["TeamStatus"] = item.TeamStatus;
                    rptList.Add(rptDeadLine);
                }
                result["result"] = ret;
                result["rptTeamSpaceList"] = rptList;
                result["totalCount"] = count;
            }
            catch (Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 团队空间管理（不含已解散团队）查询
        /// </summary>
        /// <param name="result"></param>
        protected void GetTeamPersonalSize(Dictionary<string, object> result)
        {
            try
            {
                int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
                int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
                string teamName = Context.Request.Form["teamName"];
                string teamId = Context.Request.Form["teamId"];
                // ownerId and userId are separate filters. Each stays 0 when its field is empty.
                string ownerId = Context.Request.Form["ownerId"];
                string userId = Context.Request.Form["userId"];
                string sortField = Context.Request.Form["sortField"];//排序字段
                bool sortDesc = Convert.ToBoolean(Context.Request.Form["sortDesc"]);//排序
                int curUserId = 0;
                int count1 = 0;
                int curOwnerId = 0;
                List<Dictionary<string, object>> rptList = new List<Dictionary<string, object>>();
                if (!string.IsNullOrEmpty(userId)) curUserId = Convert.ToInt32(userId);
                if (!string.IsNullOrEmpty(ownerId)) curOwnerId = Convert.ToInt32(ownerId);
                List<MelvoZa.Statistics.IRptTeamFolderAndUserCount> list;
                // This overload takes the sort field and the owner and user filters, unlike the
                // keyword-based call in SearchTeamListByName.
                int ret = WebsiteUtility.Instance.DocumentManagement.GetTeamSpaceListExceptQuited(GetTokenByCondition(), pageNum, pageSize,
                        sortField, //排序字段（文件夹名称）
                        sortDesc, teamName, curOwnerId, curUserId, out count1, out list);
                foreach (var item in list)
                {
                    Dictionary<string, object> rptDeadLine = new Dictionary<string, object>();
                    rptDeadLine["TeamId"] = item.TeamId;
                    rptDeadLine["TeamName"] = item.TeamName;
                    rptDeadLine["TeamOwner"] = item.TeamOwner;
                    //给ownerName
                    MelvoZa.Dto.Org.BasicInfo modelTmpBeingRplUser = OrgServiceFactory.UserService.GetBasicInfo(item.TeamOwner);
                    if (modelTmpBeingRplUser != null)
                    {
                        rptDeadLine["TeamOwnerName"] = modelTmpBeingRplUser.Name;
                    }
                    else
                    {
                        rptDeadLine["TeamOwnerName"] = "";
                    }
                    rptDeadLine["TeamCreateTime"] = item.TeamCreateTime;
                    rptDeadLine["TeamModifyTime"] = item.TeamModifyTime;
                    MelvoZa.Team.TeamInfo model = null;
                    // ret is overwritten by each remark lookup, so "result" reports the last one
                    // when the list is not empty.
                    ret = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(item.FolderId, out model);
                    if (ret == 0 && model != null)
                    {
                        rptDeadLine["TeamRemark"] = model.TeamRemark;
                    }
                    rptDeadLine["FolderId"] = item.FolderId;
                    // For example, 4 external and 1 internal user give 4 + 1 + 1 = 6.
                    rptDeadLine["AllUserCount"] = item.ExternalUserCount + item.InternalUserCount + 1;
                    rptDeadLine["ExternalUserCount"] = item.ExternalUserCount;
                    rptDeadLine["InternalUserCount"] = item.InternalUserCount;
                    rptDeadLine["FolderMaxSize"] = item.FolderMaxSize;
                    rptDeadLine["FolderSize"] = item.FolderSize;
                    rptDeadLine["TeamStatus"] = item.TeamStatus;
                    rptList.Add(rptDeadLine);
                }
                result["result"] = ret;
                result["rptTeamSpaceList"] = rptList;
                result["totalCount"] = count1;
            }
            catch (Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 获取用户个人空间的文件夹Id
        /// </summary>
        /// <param name="result"></param>
        protected void GetTopFolderId(Dictionary<string, object> result)
        {
            // The value comes straight from WebsiteUtility with no service call and no status key.
            result["topFolderId"] = WebsiteUtility.Instance.TopPersonalFolderId;
        }

        /// <summary>
        /// 获取团队空间统计
        /// </summary>
        /// <param name="result"></param>
        protected void GetTeamPersonalSizeCount(Dictionary<string, object> result)
        {
            try
            {
                int inUserCount = 0;
                int outUserCount = 0;
                int ret = 0;
                int teamId = -1;//传-1 表示查询所有团队，大于0表示查询指定团队（团队Id）
                ret = WebsiteUtility.Instance.DocumentManagement.GetTeamUserCount(GetTokenByCondition(), teamId, out inUserCount, out outUserCount);
                // The counts cover all teams, because -1 is passed as the team id.
                result["result"] = ret;
                result["inUserCount"] = inUserCount;
                result["outUserCount"] = outUserCount;
            }
            catch (System.Exception e)
            {
                WebsiteUtility.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// 获取团队空间默认的大小上限
        /// </summary>
        /// <param name="result"></param>
        protected void GetTeamFolderMaxSizeDefault(Dictionary<string, object> result)
        {
            int ret = 0;
            long maxSize = 0;
            // The default limit is written through ref, and "result" carries the service status.
            ret = WebsiteUtility.Instance.DocumentManagement.GetTeamFolderMaxSizeDefault(GetTokenByCondition(), ref maxSize);
            result["result"] = ret;
            result["maxSize"] = maxSize;
        }

        /// <summary>
        /// 批量设置团队大小
        /// </summary>
        /// <param name="result"></param>
        protected void SetAllTeamFolderSize(Dictionary<string, object> result)
        {
            // The same limit goes to UpdateTeamFolderMaxSizeExceptSet, which is given only this
            // size and the token.
            long maxSize = Convert.ToInt64(Context.Request.Form["folderMaxSize"]);
            int teamId = Convert.ToInt32(Context.Request.Form["teamId"]);
            int ret = 0;
            ret = WebsiteUtility.Instance.DocumentManagement.UpdateTeamFolderMaxSizeExceptSet(GetTokenByCondition(), maxSize);
            result["result"] = ret;
        }

        /// <summary>
        /// 保存团队编辑基本信息
        /// </summary>
        /// <param name="result"></param>
        protected void SaveTeamEdit(Dictionary<string, object> result)
        {
            // A maxSize of 0 passes the size check below.
            long maxSize = Convert.ToInt64(Context.Request.Form["folderMaxSize"]);
            int teamId = Convert.ToInt32(Context.Request.Form["teamId"]);
            int folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            string teamName = Context.Request.Form["teamName"];
            string teamRemark = Context.Request.Form["teamRemark"];
            var teamIconFile = Context.Request.Form.Files["teamIcon"];

            byte[] iconData = null;
            // A non-empty uploaded file is used first. Otherwise a base64 string in the same form
            // field supplies the icon.
            if (teamIconFile != null && teamIconFile.Length > 0)
            {
                // A file name with no dot has no extension and is rejected.
                var dotPos = teamIconFile.FileName.LastIndexOf('.');

                // invalid type
                if (dotPos < 0)
                {
                    result["errormsg"] = "teamIcon:err_type";
                    result["result"] = -1;
                    return;
                }

                // invalid type
                var ext = teamIconFile.FileName.Substring(dotPos + 1);
                // The comparison with _imageType is exact and case-sensitive, so "icon.PNG" passes
                // only if "PNG" itself is listed.
                if (this._imageType.Where(w => w == ext).FirstOrDefault() == null)
                {
                    result["errormsg"] = "teamIcon:err_type";
                    result["result"] = -1;
                    return;
                }

                // The using declaration disposes the reader at the end of this if block, after all
                // bytes are read.
                using var br = new BinaryReader(teamIconFile.OpenReadStream());
                iconData = br.ReadBytes((int)teamIconFile.Length);
            }
            else
            {
                var teamIcon = Context.Request.Form["teamIcon"];
                // The strings "undefined" and "null" count as no icon. Text that is not valid
                // base64 makes FromBase64String throw, and nothing here catches it.
                if (!string.IsNullOrWhiteSpace(teamIcon) && teamIcon != "undefined" && teamIcon != "null") iconData = Convert.FromBase64String(teamIcon);
            }

            // The checks run in a fixed order: icon type, empty name, illegal characters, folder
            // id, then team id. Only the first failure is reported.
            if (string.IsNullOrWhiteSpace(teamName))
            {
                result["errormsg"] = "teamName:err_empty";
                result["result"] = -1;
                return;
            }

            // A name is rejected if it contains any of ／ ＼ ＊ ｜ \ * | # $ %.
            var regex = new Regex($"[／＼＊｜\\\\*|#$%]+");
            if(regex.IsMatch(teamName))
            {
                result["errormsg"] = "teamName:err_invalid";
                result["result"] = -1;
                return;
            }

            // A missing or non-positive folder id fails here, before any service call.
            if (folderId <= 0)
            {
                result["errormsg"] = "teamFolderId:err_nodata";
                result["result"] = -1;
                return;
            }
            if (teamId <= 0)
            {
                result["errormsg"] = "teamId:err_nodata";
                result["result"] = -1;
                return;
            }

            int ret = 0;
            MelvoZa.Document.IEDoc2Folder folder = null;
            ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folder);
            // If the folder lookup fails, nothing is edited and "result" carries the lookup
            // status.
            if (ret == 0 && folder != null && folder.FolderId > 0)
            {
                // The new limit must be 0 or larger than the current folder size. For example, a
                // folder of 100 bytes with maxSize 100 is rejected as too small.
                if (maxSize == 0 || folder.FolderSize < maxSize)
                {
                    ret = WebsiteUtility.Instance.TeamManagement.EditTeam(GetTokenByCondition(), teamId, folderId, iconData, teamName, teamRemark);
                    if (ret == 0 && iconData != null)
                    {
                        // After a successful edit that changed the icon, the team is read back and
                        // passed to SaveTeamIconToSharedStorage.
                        WebsiteUtility.Instance.TeamManagement.GetTeamInfoByTeamId(WebsiteUtility.CurrentUserToken, teamId, out var team);
                        SaveTeamIconToSharedStorage(team);
                    }
                    // The quota update runs only after a successful edit, and its status then
                    // replaces ret, so "result" reports the quota update.
                    if (ret == 0)
                        ret = WebsiteUtility.Instance.DocumentManagement.UpdateTeamFolderMaxSize(GetTokenByCondition(), teamId, maxSize, folderId);
                }
                else
                {
                    result["errormsg"] = "teamSize:err_sizeTooSmall";
                    result["result"] = -1;
                    return;
                }
            }
            // At this point ret holds the folder lookup status, the edit status, or the quota
            // update status, depending on how far the call got.
            result["result"] = ret;
        }
        #region 批注

        private void AddAnnotation(Dictionary<string, object> result)
        {
            var sectionJson = Context.Request.Form["sectionJson"];
            // The raw sectionJson form value is handed to AddAnnotation unchanged, and whatever it
            // returns goes into "obj".
            var obj = WebsiteUtility.Instance.AnnotationManagement.AddAnnotation(GetTokenByCondition(), sectionJson);
            result["obj"] = obj;
        }

        #endregion 批注
    }
}
