/*
 * Serves the admin area's group management: page views, JSON endpoints that list, search, create,
 * edit and delete groups and their members, and an .xls export of groups. Mutating actions turn
 * posted JSON text into service DTOs and call WebUtilities.GroupService with the current user id.
 * They wrap the outcome in an ActionResultModel, and an OrganizationException becomes an error
 * result whose message comes from the current user's string resources. Listing endpoints filter
 * groups by code, group type and the current user's role, and most of them return only models
 * whose canEdit is true. Index and ExprotGroups check sign-in and the manage-group function
 * permission before doing any work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Mvc;
using MelvoZa.Core;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Website.Core;
using MelvoZa.Website.WebControls;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling;
using NPOI;
using NPOI.HSSF.UserModel;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class GroupController : Controller
    {
        /// <summary>
        /// 得到当前所有用户组
        /// </summary>
        public ActionResult Groups()
        {
            // The data list stays empty when the service returns null or no groups, so the client
            // always receives a DojoDataModel, possibly with no items.
            List<GroupModel> data = new List<GroupModel>();

            IList<GroupInfo> groups = WebUtilities.GroupService.GetGroups();
            if (groups != null && groups.Any())
            {
                // The code match is case-sensitive, so only a group whose code is exactly "ISODCC"
                // is dropped; unlike the other listing actions, no canEdit filter is applied here.
                groups = groups.Where(x => x.Code != "ISODCC").ToList();
                foreach (GroupInfo group in groups)
                {
                    data.Add(new GroupModel(group));
                }
            }
            return Json(new DojoDataModel(data));
        }

        /// <summary>
        /// 查看角色管理页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // The sign-in check runs before the permission check, because the permission check is
            // made for the signed-in user.
            WebUtilities.ValidateSigned(this);

            var manageFunction = WebUtilities.ORGANIZATION_MANAGE_GROUP_CODE;
            WebUtilities.ValidateFunctionPermission(manageFunction);

            // The view reads the function code from ViewBag.
            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_GROUP_CODE;
            return View();
        }

        /// <summary>
        /// 查看角色管理操作
        /// </summary>
        /// <returns></returns>
        public ActionResult GroupManager()
        {
            return PartialView();
        }

        /// <summary>
        /// 查看角色编辑弹出页面
        /// </summary>
        /// <returns></returns>
        public ActionResult CreateDialog()
        {
            return PartialView();
        }

        /// <summary>
        /// 创建角色操作
        /// </summary>
        /// <param name="jsonGroupInfo"></param>
        /// <returns></returns>
        public ActionResult CreateGroup(string jsonGroupInfo)
        {
            // Only the catch block sets result to error; on success result keeps its default value
            // and gets data and message.
            var result = new ActionResultModel();
            try
            {
                // Only code, name and remark from the posted JSON reach the create call; any other
                // fields in it are ignored.
                var groupModel = JsonConvert.DeserializeObject<GroupModel>(jsonGroupInfo);
                var groupInfo = new GroupCreateInfo
                {
                    Code = groupModel.code,
                    Name = groupModel.name,
                    Remark = groupModel.remark
                };
                // Create returns the stored group, which is converted to a GroupTreeModel so the
                // client can insert it as a tree node.
                var temp = WebUtilities.GroupService.Create(WebUtilities.CurrentUserId, groupInfo);
                result.data = new GroupTreeModel(temp);
                result.message = WebUtilities.CurrentUserSR.GetString("createSucceed");

            }
            catch (OrganizationException e)
            {
                // The resource provider is assigned before Message is read, so the message can be
                // resolved in the current user's language.
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            // EscapeHtml writes characters such as < and > in strings as unicode escapes; of the
            // JSON actions here, only CreateGroup uses these settings.
            var jsonSettings = new JsonSerializerSettings() { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
            return Json(result, jsonSettings);
        }

        /// <summary>
        /// 获取可编辑的角色
        /// </summary>
        /// <returns></returns>
        public JsonResult GetGroups()
        {
            // The filters run in order. Three codes are removed first. For a user whose role is
            // not JalvetoAdmin, system groups are then removed and the "JalvetoAdmin" group may be
            // appended. "WCMAdmin" is removed for every user, and only editable models are
            // returned.
            IList<GroupInfo> groups = WebUtilities.GroupService.GetGroups();
            List<GroupModel> result = new List<GroupModel>();
            groups = groups.Where(x => x.Code != "ISODCC" && x.Code != "Everyone" && x.Code != "Creators").ToList();
            // The "JalvetoAdmin" group is captured before the IsSystem filter, so it can be
            // re-added even when it is a system group.
            List<GroupInfo> wcmGroups = groups.Where(x => x.Code == "JalvetoAdmin").ToList();
            if (WebUtilities.CurrentUserInfo.Role != UserRole.JalvetoAdmin)
            {
                groups = groups.Where(x => !x.IsSystem).ToList();

                //当系统为EDrms,ERms产品时,加载系统管理员用户组
                LicenseInfo licenseInfo = SystemManager.LicenseInfo;
                // ProductType is lower-cased, so "EDRMS" or "ERms" also match.
                if (licenseInfo.ProductType.ToLower() == "edrms" || licenseInfo.ProductType.ToLower() == "erms")
                {
                    if (wcmGroups != null && wcmGroups.Count > 0)
                    {
                        // Only the first matching group is added, and it goes to the end of the
                        // list.
                        groups.Add(wcmGroups[0]);
                    }
                }
            }
            groups = groups.Where(x => x.Code != "WCMAdmin").ToList();
            foreach (GroupInfo group in groups)
            {
                result.Add(new GroupTreeModel(group));
            }
            // canEdit is computed by GroupTreeModel, so the filter can only run after the
            // conversion.
            return Json(result.Where(x => x.canEdit));
        }

        /// <summary>
        /// 通过角色Id获取角色信息
        /// </summary>
        /// <param name="groupId">角色Id</param>
        /// <returns>返回角色信息</returns>
        public ActionResult GetGroupInfoById(string groupId)
        {
            // This returns a plain GroupModel rather than a GroupTreeModel, so no canEdit
            // filtering applies.
            GroupInfo groupInfo = WebUtilities.GroupService.GetGroupById(groupId);
            GroupModel data = new GroupModel(groupInfo);
            return Json(data);
        }

        /// <summary>
        /// 编辑角色操作
        /// </summary>
        /// <param name="jsonGroupInfo"></param>
        /// <returns></returns>
        public ActionResult EditGroup(string jsonGroupInfo)
        {
            var result = new ActionResultModel();
            try
            {
                // The edit reads the stored group, overlays name, remark and code from the JSON,
                // saves, and reads the group again. Fields not set in the initializer keep their
                // stored values through the GroupChangeInfo(temp) constructor.
                var groupModel = JsonConvert.DeserializeObject<GroupModel>(jsonGroupInfo);
                var temp = WebUtilities.GroupService.GetGroupById(groupModel.id);//查看该角色信息
                // 封装试图更新的角色信息
                GroupChangeInfo groupInfo = new GroupChangeInfo(temp)
                {
                    Name = groupModel.name,
                    Remark = groupModel.remark,
                    Code = groupModel.code
                };
                WebUtilities.GroupService.ChangeGroupInfo(WebUtilities.CurrentUserId, groupInfo);
                // The group is re-read after the change so the response shows what was actually
                // stored, not what was posted.
                temp = WebUtilities.GroupService.GetGroupById(groupModel.id);
                result.data = new GroupTreeModel(temp);
                result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// 删除角色操作
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public ActionResult DeleteGroup(string groupId)
        {
            var result = new ActionResultModel();
            try
            {
                // The current user id is passed so the service can act on behalf of the caller;
                // success only sets a message, with no data.
                WebUtilities.GroupService.DeleteGroupById(WebUtilities.CurrentUserId, groupId);
                result.message = WebUtilities.CurrentUserSR.GetString("deleteSucceed");
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// 添加角色成员操作
        /// </summary>
        /// <param name="jsonMembersInfo"></param>
        /// <returns>返回结果信息</returns>
        public ActionResult AddMembers(string jsonMembersInfo)
        {
            // Each element of the posted JSON array becomes one GroupMemberInfo, and the whole
            // batch goes to the service in one call; an empty array sends an empty list.
            var result = new ActionResultModel();
            try
            {
                // 封装试图添加成员的信息
                List<GroupMemberModel> memberModels = JsonConvert.DeserializeObject<List<GroupMemberModel>>(jsonMembersInfo);
                List<GroupMemberInfo> membersInfo = new List<GroupMemberInfo>();
                foreach (GroupMemberModel memberModel in memberModels)
                {
                    membersInfo.Add(new GroupMemberInfo
                    {
                        GroupId = memberModel.groupId,
                        MemberId = memberModel.id,
                        MemberType = memberModel.memberType,
                        MemberName = memberModel.name
                    });
                }
                WebUtilities.GroupService.AddMemberToGroup(WebUtilities.CurrentUserId, membersInfo);
                result.message = WebUtilities.CurrentUserSR.GetString("addSucceed");

            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }


        /// <summary>
        /// 删除角色成员操作
        /// </summary>
        /// <param name="jsonMembersInfo"></param>
        /// <returns>返回结果信息</returns>
        public ActionResult RemoveMembers(string jsonMembersInfo)
        {
            var result = new ActionResultModel();
            try
            {
                // The mapping mirrors AddMembers: the groupId, id, memberType and name of each
                // element identify the membership to remove.
                List<GroupMemberInfo> membersInfo = new List<GroupMemberInfo>();
                List<GroupMemberModel> memberModels = JsonConvert.DeserializeObject<List<GroupMemberModel>>(jsonMembersInfo);
                foreach (GroupMemberModel memberModel in memberModels)
                {
                    membersInfo.Add(new GroupMemberInfo
                    {
                        GroupId = memberModel.groupId,
                        MemberId = memberModel.id,
                        MemberType = memberModel.memberType,
                        MemberName = memberModel.name
                    });
                }
                WebUtilities.GroupService.RemoveMemberFromGroup(WebUtilities.CurrentUserId, membersInfo);
                result.message = WebUtilities.CurrentUserSR.GetString("removeSucceed");
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// 根据可模糊匹配的组名称查询组信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public JsonResult SearchByName(string name)
        {
            // A null or empty name lists all groups, while any other name is trimmed and used for
            // a fuzzy search by the service.
            List<GroupModel> result = new List<GroupModel>();
            IList<GroupInfo> groups = !string.IsNullOrEmpty(name) ? WebUtilities.GroupService.SearchByName(name.Trim()) : WebUtilities.GroupService.GetGroups();
            if (groups != null && groups.Any())
            {
                // RoleArea and WcmArea groups and code "ISODCC" are dropped for every caller. With
                // no current user, nothing is added and the result is an empty array.
                groups = groups.Where(x => x.GroupType != GroupType.RoleArea && x.GroupType != GroupType.WcmArea).ToList();
                groups = groups.Where(x => x.Code != "ISODCC").ToList();
                if (WebUtilities.CurrentUserInfo != null)
                {
                    IEnumerable<GroupInfo> temp = groups.Where(x => x.GroupType != GroupType.Wcm_Manager && x.GroupType != GroupType.Function && x.GroupType != GroupType.RoleArea);
                    if (WebUtilities.CurrentUserInfo.Role != UserRole.JalvetoAdmin)
                    {
                        // For non-JalvetoAdmin users, Class groups survive only if their
                        // upper-cased name contains "ISODCC". For example, a Class group named
                        // "isodcc-team" is kept, while one named "Finance" is dropped; non-Class
                        // groups are unaffected.
                        temp = temp.Where(x => x.GroupType != GroupType.Class || (x.GroupType == GroupType.Class && x.Name.ToUpper().Contains("ISODCC")));
                    }
                    foreach (GroupInfo group in temp)
                    {
                        result.Add(new GroupTreeModel(group));
                    }
                }
            }
            return Json(result.Where(x => x.canEdit));
        }

        /// <summary>
        /// 查询角色下的成员
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public ActionResult SearchUserInGroup(string groupId, string organizationType, string userNme, string order)
        {
            // organizationType must be an integer string, because int.Parse throws on text or
            // null; a null name is sent as an empty string.
            var searchInfo = new GroupMemberSearchInfo { GroupId = groupId, MemberType = int.Parse(organizationType), MemberName = userNme != null ? userNme.Trim() : "" };
            IList<GroupMemberInfo> searchResults = WebUtilities.GroupService.SearchGroupMember(searchInfo);
            List<GroupMemberModel> data = new List<GroupMemberModel>();
            foreach (GroupMemberInfo searchResult in searchResults)
            {
                data.Add(new GroupMemberModel(searchResult));
            }
            // A missing order, or "asc" in any case with surrounding spaces, sorts ascending; any
            // other value sorts descending. So "DESC " and "xyz" both give descending order.
            var result = string.IsNullOrEmpty(order) || "asc".Equals(order.Trim().ToLower()) ? data.OrderBy(s => s.name) : data.OrderByDescending(s => s.name);
            return Json(result);
        }


        /// <summary>
        /// 分页查询角色下的成员
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public ActionResult SearchUserInGroupPage(string groupId, string organizationType, string userNme, string order, int page, int rows)
        {
            // Here only "desc", after trimming and lower-casing, sorts descending; any other
            // value, including "xyz", sorts ascending.
            var isDescending = !string.IsNullOrEmpty(order) && "desc".Equals(order.Trim().ToLower());
            // Paging and sorting are done by the service; rows is the page size and page the page
            // number, passed in that order after isDescending.
            var searchResult = WebUtilities.GroupService.GetGroupMembersOfUserAndContact(WebUtilities.CurrentToken, groupId, userNme, isDescending, rows, page);
            var data = new List<GroupMemberModel>();
            var total = searchResult.Total;
            foreach (var model in searchResult.Info)
            {
                data.Add(new GroupMemberModel(model));
            }
            // The { total, rows } shape gives a paged grid the full match count alongside the
            // current page.
            return new JsonResult(new { total, rows = data });
        }

        /// <summary>
        /// 导出用户组
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ActionResult ExprotGroups(string name)
        {
            // The sign-in and permission checks sit outside the try, so an OrganizationException
            // from them is not turned into a JSON error here.
            WebUtilities.ValidateSigned(this);

            var manageFunction = WebUtilities.ORGANIZATION_MANAGE_GROUP_CODE;
            WebUtilities.ValidateFunctionPermission(manageFunction);
            try
            {
                string MimeType = "application/octet-stream";
                // The workbook is built from a template stored under the content root's Res
                // folder; the client receives it with the fixed name UserGroupInfo.xls.
                string path = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}UserGroupImportTemplate.xls");
                string responseFilename = "UserGroupInfo.xls";
                List<GroupModel> data = new List<GroupModel>();

                // Group selection mirrors SearchByName: the same name rule, the same type and code
                // exclusions, the Class rule for non-JalvetoAdmin users, and later the canEdit
                // filter.
                IList<GroupInfo> groups = !string.IsNullOrEmpty(name) ? WebUtilities.GroupService.SearchByName(name.Trim()) : WebUtilities.GroupService.GetGroups();
                if (groups != null & groups.Any())
                {
                    groups = groups.Where(x => x.GroupType != GroupType.RoleArea && x.GroupType != GroupType.WcmArea).ToList();
                    groups = groups.Where(x => x.Code != "ISODCC").ToList();
                }
                // With no current user, data stays empty, and the file holds only the template
                // rows left after the removal below.
                if (WebUtilities.CurrentUserInfo != null)
                {
                    IEnumerable<GroupInfo> temp = groups.Where(x => x.GroupType != GroupType.Wcm_Manager && x.GroupType != GroupType.Function);
                    if (WebUtilities.CurrentUserInfo.Role != UserRole.JalvetoAdmin)
                    {
                        temp = temp.Where(x => x.GroupType != GroupType.Class || (x.GroupType == GroupType.Class && x.Name.ToUpper().Contains("ISODCC")));
                    }
                    foreach (GroupInfo group in temp)
                    {
                        data.Add(new GroupTreeModel(group));
                    }
                }

                //读取EXCEL
                HSSFWorkbook hssfWorkbookTemp;
                using (FileStream templateExcelFileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    //创建FileStream文件流
                    hssfWorkbookTemp = new HSSFWorkbook(templateExcelFileStream);
                }
                // Only the first sheet is used, and the template's row at index 1 is removed
                // before data rows are appended.
                NPOI.SS.UserModel.ISheet sheet = hssfWorkbookTemp.GetSheetAt(0);
                NPOI.SS.UserModel.IRow row = sheet.GetRow(1);
                sheet.RemoveRow(row);
                foreach (GroupModel user in data.Where(x => x.canEdit))
                {
                    // Each row is placed just after the current last row. If only header row 0
                    // remains, LastRowNum is 0, so the first group goes to row 1 and the next to
                    // row 2.
                    row = sheet.CreateRow(sheet.LastRowNum + 1);
                    var cell0 = row.CreateCell(0);
                    // The columns are, in order, name, code and remark.
                    cell0.SetCellValue(user.name);
                    var cell1 = row.CreateCell(1);
                    cell1.SetCellValue(user.code);
                    var cell2 = row.CreateCell(2);
                    cell2.SetCellValue(user.remark);
                }

                //创建文件流，将数据写入Excel中
                string path2 = Path.Combine(WebUtilities.ContentRootPath, $@"wwwroot{Path.DirectorySeparatorChar}external{Path.DirectorySeparatorChar}temp");
                // A new GUID names each temp file, so concurrent exports write to different files
                // under wwwroot/external/temp.
                string filePath = $"{path2}{Path.DirectorySeparatorChar}{Guid.NewGuid().ToString() + ".xls"}";

                //生成文件夹的绝对全路径
                string dirPath = Path.GetDirectoryName(filePath);
                // The temp directory is created on first use, because the FileStream in Create
                // mode would fail if the folder did not exist.
                if (!Directory.Exists(dirPath))//目录不存在,先创建目录
                {
                    Directory.CreateDirectory(dirPath);
                }
                using (FileStream file = new FileStream(filePath, FileMode.Create))
                {
                    hssfWorkbookTemp.Write(file);
                }
                // 获得文件流
                FileStream fs = new FileStream(filePath, FileMode.Open);
                // The stream opened on the written file is handed to the FileStreamResult, which
                // disposes it after sending the response as application/octet-stream.
                return File(fs, MimeType, responseFilename);
            }
            catch (OrganizationException e)
            {
                // A service failure during the export returns a JSON error result instead of a
                // file, matching the other actions' error shape.
                ActionResultModel result = new ActionResultModel();
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
                return Json(result);
            }
        }
    }
}
