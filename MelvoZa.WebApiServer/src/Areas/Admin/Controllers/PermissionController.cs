/*
 * Admin endpoints that store and read permission entries for a department. Set deserializes a JSON
 * list of permission rows and turns each one into a PermissionInfo through Map. For "Department"
 * and "DepartmentView" it replaces that department's stored entries of that type with the new
 * list. For any other objectType it only grants the organization-management function to members
 * whose value carries the Basic bit. Get returns the stored entries as PermissionModel JSON, and
 * an OrganizationException from Set comes back as an error ActionResultModel instead of an
 * exception.
 */
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class PermissionController : Controller
    {
        #region 视图
        public ActionResult SetDialog()
        {
            return PartialView();
        }
        #endregion

        #region 权限设置页JSON
        [HttpPost]
        public ActionResult Set(string json, string departmentId, string objectType)
        {
            ActionResultModel result = new ActionResultModel();
            try
            {
                List<PermissionModel> permissionModelList = JsonConvert.DeserializeObject<List<PermissionModel>>(json);
                List<PermissionInfo> permissionInfoList = new List<PermissionInfo>();
                foreach (var item in permissionModelList)
                {
                    // objectType is compared case-sensitively, so "department", null or any other
                    // string falls through to DepartmentOrganization.
                    if (objectType == "Department")
                        permissionInfoList.Add(Map(item, PermissionType.Department));
                    else if (objectType == "DepartmentView")
                        permissionInfoList.Add(Map(item, PermissionType.DepartmentView));
                    else
                        permissionInfoList.Add(Map(item, PermissionType.DepartmentOrganization));
                }

                if (objectType == "Department")
                {
                    // Clearing before setting makes the call a full replacement: entries left out
                    // of the posted list are dropped, so an empty list removes every Department
                    // entry for departmentId.
                    WebUtilities.PermissionService.ClearPermission(WebUtilities.CurrentUserId, PermissionType.Department, departmentId);
                    // The JSON rows carry no object id, so each entry is bound here to
                    // departmentId; ObjectType was already set by Map and is set again to the same
                    // value.
                    permissionInfoList.ForEach(x => {
                        x.ObjectType = PermissionType.Department;
                        x.ObjectId = departmentId;
                    });
                    WebUtilities.PermissionService.SetPermission(WebUtilities.CurrentUserId, PermissionType.Department, permissionInfoList);
                }
                else if (objectType == "DepartmentView")
                {
                    // Same replace-then-set order as the Department branch, applied to
                    // DepartmentView entries.
                    WebUtilities.PermissionService.ClearPermission(WebUtilities.CurrentUserId, PermissionType.DepartmentView, departmentId);
                    permissionInfoList.ForEach(x => {
                        x.ObjectType = PermissionType.DepartmentView;
                        x.ObjectId = departmentId;
                    });
                    WebUtilities.PermissionService.SetPermission(WebUtilities.CurrentUserId, PermissionType.DepartmentView, permissionInfoList);
                }
                else
                {
                    //添加组织管理的权限
                    var permissionInfoListForFunction = permissionInfoList.Where(x => (x.Value & (int)FunctionPermission.Basic) > 0);
                    // Only rows whose Value shares a bit with FunctionPermission.Basic qualify, so
                    // a row with Value 0 is skipped. This branch clears nothing and does not use
                    // departmentId.
                    if (permissionInfoListForFunction.Any())
                    {
                        // Each qualifying member is granted exactly Basic on the
                        // organization-management function, whatever other bits its Value held.
                        var memberFunctionInfoList = permissionInfoListForFunction.Select(x => new MemberFunctionInfo() { MemberId = x.MemberId, MemberType = x.MemberType, PermissionValue = FunctionPermission.Basic }).ToList();
                        WebUtilities.FunctionService.SetFunctionMembers(WebUtilities.CurrentUserId, WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE, memberFunctionInfoList);
                    }
                }

                // Reached only when every service call above returned without throwing.
                result.message = WebUtilities.CurrentUserSR.GetString("setupSucceed");
            }
            catch (OrganizationException e)
            {
                // The provider is assigned before Message is read, so the message text is built
                // through the current user's string resources.
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }

            return Json(result);
        }
        /// <summary>
        /// The enum objectType binds straight from the request; the Select is deferred and runs
        /// while the result is serialized.
        /// </summary>
        public ActionResult Get(string departmentId, PermissionType objectType)
        {
            var data = WebUtilities.PermissionService.GetDepartmentPermissionInfos(departmentId, objectType);
            var permissionModelList = data.Select(x => new PermissionModel(x));
            return Json(permissionModelList);
        }
        private PermissionInfo Map(PermissionModel model, PermissionType objectType)
        {
            PermissionInfo permissionInfo = new PermissionInfo()
            {
                MemberId = model.memberId,
                MemberType = model.memberType,
                Value = model.value,
                ObjectType = objectType
            };
            // A Role member named "everyone" in any casing, such as "Everyone", is stored as
            // MemberType.Everyone. All other members keep the type they were posted with.
            if ((permissionInfo.MemberType == MemberType.Role) && "everyone".Equals(model.memberName, StringComparison.OrdinalIgnoreCase))
            {
                permissionInfo.MemberType = MemberType.Everyone;
            }
            return permissionInfo;
        }
        #endregion
    }
}
