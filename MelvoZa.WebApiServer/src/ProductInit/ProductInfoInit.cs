/*
 * Performs product setup against the organisation, permission and portal services. AddUserGroup
 * creates an "<name>Admin" group and calls UpdateFunction, which grants it functions filtered
 * through OrgFunctionLicense.IsModuleEnable. AddUser then takes that group to create a matching
 * "<name>Admin" user, give the group folder, form-designer and top-department permissions, and
 * finally replace the built-in administrator's password. The remaining methods adjust the portal:
 * a main navigation entry, sub navigation permissions, client-type settings and preview buttons.
 * Several methods first impersonate the "admin" login to obtain the access token their calls use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;


using MelvoZa.Api.Conversion;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using MelvoZa.PermCtrl;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.UI;
using MelvoZa.Website;
using static MelvoZa.WebApiServer.Common.WebUtilities;
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.ProductInit
{
    /// <summary>
    /// 产品的各种初始化
    /// </summary>
    public class ProductInfoInit
    {
        /// <summary>
        /// Creates the group only when no group has the code "&lt;name&gt;Admin". It returns null
        /// if the group already existed or creation failed, so a caller passing the result straight
        /// to AddUser gets a false result there.
        /// </summary>
        public GroupInfo AddUserGroup(string productType, string name)
        {
            GroupInfo group = null;
            var groupInfoByCode = GroupService.GetGroupByCode(name + "Admin");
            if (groupInfoByCode == null)
            {
                var groupInfo = new GroupCreateInfo { Code = name + "Admin", Name = name + "管理员组", Remark = name + "管理员组" };
                // Only the name "InWriter" yields this code, making that group a
                // security-administrator group; all others keep the default type.
                if (groupInfo.Code == "InWriterAdmin")
                {
                    groupInfo.GroupType = GroupType.SecurityAdministratorGroup;
                }
                // UpdateFunction runs only for a freshly created group, so an existing group's
                // function grants are left as they were.
                group = GroupService.Create("system", groupInfo);
                if (group != null)
                {
                    UpdateFunction(productType,group);
                }
            }

            return group;
        }

        /// <summary>
        /// Creates the "&lt;userAccount&gt;Admin" user cloned from the built-in administrator, then
        /// wires permissions for groupInfo. It returns true only when every step completes; msg
        /// holds the success text, the existing-account text or the exception.
        /// </summary>
        public bool AddUser(string userAccount, GroupInfo groupInfo, out string msg)
        {
            bool result = false;
            var account = userAccount + "Admin";
            // msg starts as the success text and is left unchanged when Create returns null, so
            // only the return value shows whether setup ran.
            msg = "创建用户：" + account + " 成功";
            var userInfo = UserService.GetUserByAccount(account);
            if (userInfo == null)
            {
                try
                {
                    var adminUser = OrgServiceFactory.UserService.GetAdministrator();
                    // Email, gender, expiry, main department, position and folder settings are
                    // copied from the administrator; Code is a new GUID in 32-digit hex form
                    // without hyphens.
                    var userInfo2 = new UserCreateInfo
                    {
                        Name = account,
                        Account = account,
                        Code = Guid.NewGuid().ToString("N"),
                        Email = adminUser.Email,
                        Gender = adminUser.Gender,
                        Telephone = "",
                        Mobile = "",
                        Fax = "",
                        ExpirationDate = adminUser.ExpirationDate,
                        EnableTime = adminUser.EnableTime,
                        EnablePersonFolder = adminUser.EnablePersonFolder,
                        MainDid = adminUser.MainDepartmentId,
                        MainPositionId = adminUser.MainPositionId,
                        MaxFolderSzie = adminUser.MaxFolderSzie
                    };
                    var createUserResult = OrgServiceFactory.UserService.Create("system", userInfo2);
                    if (createUserResult != null)
                    {
                        var account1 = "admin";
                        var password = "";

                        var code = ImpersonateHelper.GetAccessToken();
                        // The admin access token obtained here is used by the folder permission
                        // and config calls below.
                        var errorCore = WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(account1, password, code, out var accessToken);
                        var cates = new List<PermCategory>();
                        WebsiteUtility.Instance.EDoc2Managers.PermCategoryManager.GetPermCategoryList(1, "zh-cn", out cates);
                        var cateId = 0;
                        if (cates != null && cates.Any())
                        {
                            // Picks the category with the highest Perm value, e.g. categories with
                            // Perm 3 and 15 give the one with 15; the constant below is used when
                            // the list is empty or the chosen id is not positive.
                            cateId = cates.OrderByDescending(x => x.Perm).First().CateId;
                        }
                        if (cateId <= 0)
                        {
                            cateId = 12;
                        }
                        // Grants that category on the top public folder to the group, identified
                        // by its IdentityId rather than its ID.
                        WebsiteUtility.Instance.DocumentManagement.SetFolderPermissions(accessToken, WebsiteUtility.Instance.TopPublicFolderId, new List<IDocPermissionEntry>() { new DocPermissionEntry { MemberId = groupInfo.IdentityId, MemberType = 8, PermCateId = cateId } });
                        OrgServiceFactory.GroupService.AddUserToGroup(adminUser.ID, groupInfo.ID, createUserResult.ID);

                        //添加到系统管理组
                        OrgServiceFactory.GroupService.AddUserToGroup(adminUser.ID, @"551d47e8c4e344b3a1afbb3cf6019e98", createUserResult.ID);



                        // A fixed permission on one object of the form designer list, applied
                        // further down by SetSpecifiedPermissions.
                        var pList = new List<PermissionEntry>()
                        {
                            new PermissionEntry{
                                AssignerId = adminUser.ID,
                                MemberId = groupInfo.ID,
                                MemberType = PermissionMemberType.Group,
                                ObjectId = "791dca19-e3d0-43d6-8e31-d6e926c9a0af",
                                ObjectType = "melvoza.form.desingerList",
                                PermissionValue = 32
                            }
                        };

                        var departMent = OrgServiceFactory.DepartmentService.GetTopDepartment();
                        var models2 = new List<PermissionModel>
                        {
                            new PermissionModel{
                                memberId = groupInfo.ID,
                                memberType = Dto.Org.MemberType.Group,
                                value = 7,
                                memberName =groupInfo.Name,
                                isInherit = false
                            },
                        };
                        var list2 = new List<PermissionInfo>();
                        // Map is given the group's own name, so its Everyone conversion applies
                        // only when the group itself is named "everyone".
                        list2.Add(Map(models2[0], PermissionType.DepartmentOrganization));
                        PermissionService.ClearPermission(adminUser.ID, PermissionType.DepartmentOrganization, departMent.ID);
                        list2.ForEach(x =>
                        {
                            // Map already set ObjectType; this loop adds the ObjectId of the top
                            // department, which Map does not set.
                            x.ObjectType = PermissionType.DepartmentOrganization;
                            x.ObjectId = departMent.ID;
                        });
                        PermissionService.SetPermission(adminUser.ID, PermissionType.DepartmentOrganization, list2);

                        WebsiteUtility.Instance.AccessControlModule.SetSpecifiedPermissions("melvoza.form.desingerList", pList);

                        // The built-in administrator's password is replaced with a new random GUID
                        // string, and that value is written to the "adminNewPassWord" setting;
                        // this comes after every call that uses the earlier access token.
                        var adminNewPassWord = Guid.NewGuid().ToString("N");
                        OrgServiceFactory.UserService.ChangePasswordForFex(adminUser.ID, adminNewPassWord, adminUser.Password);
                        WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "adminNewPassWord", adminNewPassWord, true);
                        result = true;

                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the steps above, including one from a null groupInfo, lands
                    // here; result stays false and msg carries the full exception text.
                    msg = ex.ToString();
                }
            }
            else
            {
                msg = "用户：" + account + " 已存在";
            }
            return result;
        }

        /// <summary>
        /// Copies member id, member type and value from the UI model into a PermissionInfo for the
        /// given object type.
        /// </summary>
        private PermissionInfo Map(PermissionModel model, PermissionType objectType)
        {
            var pi = new PermissionInfo
            {
                MemberId = model.memberId,
                MemberType = model.memberType,
                Value = model.value,
                ObjectType = objectType
            };
            // A group whose name is "everyone" in any letter case is stored with the Everyone
            // member type instead of Group.
            if (pi.MemberType == Dto.Org.MemberType.Group && "everyone".Equals(model.memberName, StringComparison.OrdinalIgnoreCase))
            {
                pi.MemberType = Dto.Org.MemberType.Everyone;
            }
            return pi;
        }
        /// <summary>
        /// Multiplies each of the GUID's 16 bytes plus one into a long, so a zero byte cannot zero
        /// the product. Unless checked arithmetic is enabled the product wraps on overflow. It then
        /// subtracts the current tick count and prints the difference as lowercase hex without
        /// padding; a negative difference gives a 16-digit two's-complement string.
        /// </summary>
        private string GuidTo16String()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= (b + 1);
            }

            return $"{i - DateTime.Now.Ticks:x}";
        }

        /// <summary>
        /// Adds a plugin main navigation entry with fixed Chinese, Traditional Chinese and Japanese
        /// labels and the given English label, unless any label already matches an existing entry.
        /// </summary>
        public void AddMainNavigate(string enName)
        {
            var account = "admin";
            string password = "";
            var errorCore = WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(account, password, ImpersonateHelper.GetAccessToken(), out var accessToken);
            var nav = new MainNavigateInfoOfAdd();
            nav.ZhCn = "档案系统";
            nav.Route = "";
            nav.Hash = "";
            nav.ModuleId = "";
            nav.Icon = "";
            nav.ZhTw = "檔案系統";
            nav.En = enName;
            nav.Jp = "ファイルシステム";
            nav.Type = 2; //1=>自定义导航菜单 2=>插件导航菜单
            nav.Setting = "{\"url\":\"/wcm/edrms/index\",\"target\":\"blank\",\"parameter\":\"\"}";
            nav.token = accessToken;
            nav.Nav = 1;
            nav.Active = true;
            nav.IsShow = true;
            nav.IsSystem = true;
            nav.Sort = 1;
            IList<MainNavigateOfList> list = null;
            // list must not be null here, because mainNavDeDuplication calls Where on it.
            WebsiteUtility.Instance.SystemManagement.GetAllMainNavigates(accessToken, out list);
            if (!mainNavDeDuplication(nav, list))
            {
                // UpdateMainNav runs before AddMainNavigate, so the entry being added is not among
                // those it deactivates.
                UpdateMainNav(accessToken, enName);
                string newNavId = null;
                var result = WebsiteUtility.Instance.SystemManagement.AddMainNavigate(accessToken, nav, out newNavId);
                // Only a result of 0 with a non-empty id counts as success, and only then does the
                // new entry get its permission.
                if (result == 0 && !string.IsNullOrEmpty(newNavId))
                {
                    var permInfoList = new List<MainNavigatePermInfo>();
                    permInfoList.Add(new MainNavigatePermInfo { Id = "1", Type = 6, Value = 1 });

                    WebsiteUtility.Instance.SystemManagement.SetPermission(accessToken, newNavId, permInfoList);
                }
            }
            else
            {
                LogManager.Info("导入授权>>>addMainNavigate>>>>>>该主导航已存在:" + enName);
            }
        }



        /// <summary>
        /// Acts only for exactly "ERMS". Every active main navigation is deactivated, and every one
        /// except the system and document home modules gets permission value 0, in place of the 1
        /// given to a newly added entry.
        /// </summary>
        private void UpdateMainNav(string token, string enName)
        {
            if (enName == "ERMS")
            {
                var constraints = new List<MainNavigatePermInfo>();
                constraints.Add(new MainNavigatePermInfo { Id = "1", Type = 6, Value = 0 });
                IList<MainNavigateOfList> navigateOfLists = null;
                WebsiteUtility.Instance.SystemManagement.GetAllMainNavigates(token, out navigateOfLists);
                if (navigateOfLists != null && navigateOfLists.Count > 0)
                {
                    foreach (var item in navigateOfLists)
                    {
                        if (item.Active)
                        {
                            WebsiteUtility.Instance.SystemManagement.ChangeMainNavActive(item.NavId, false);
                        }
                        if (item.ModuleId != "system/index" && item.ModuleId != "doc/index")
                        {
                            WebsiteUtility.Instance.SystemManagement.SetPermission(token, item.NavId, constraints);
                        }
                    }
                }
            }
        }
        private bool mainNavDeDuplication(MainNavigateInfoOfAdd model, IList<MainNavigateOfList> list)
        {
            // An entry counts as a duplicate when any one language label matches. Empty labels
            // become "-1" on existing entries and "-2" on the new one, so two empty labels never
            // match: existing En "" and new En "" compare "-1" with "-2".
            var navigateOfList = list.Where(w => (string.IsNullOrEmpty(w.ZhCn) ? "-1" : w.ZhCn) == (string.IsNullOrEmpty(model.ZhCn) ? "-2" : model.ZhCn) || (string.IsNullOrEmpty(w.ZhTw) ? "-1" : w.ZhTw) == (string.IsNullOrEmpty(model.ZhTw) ? "-2" : model.ZhTw) || (string.IsNullOrEmpty(w.En) ? "-1" : w.En) == (string.IsNullOrEmpty(model.En) ? "-2" : model.En) || (string.IsNullOrEmpty(w.Jp) ? "-1" : w.Jp) == (string.IsNullOrEmpty(model.Jp) ? "-2" : model.Jp)).FirstOrDefault();
            if (navigateOfList != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets the Client, Ipad, Mac, Outlook, VDrive, VDriveMac and mobileterminal settings to
        /// "false"; only the last call passes the extra true argument.
        /// </summary>
        public void UpdateClient()
        {
            var account = "admin";
            string password = "";
            var errorCore = WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(account, password, ImpersonateHelper.GetAccessToken(), out var accessToken);

            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "Client", "false");
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "Ipad", "false");
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "Mac", "false");
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "Outlook", "false");
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "VDrive", "false");
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "VDriveMac", "false");
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(accessToken, "mobileterminal", "false", true);

        }

        /// <summary>
        /// Walks each child of every top-level function and rebuilds its member list. Existing
        /// members are reset to None except under func_code_inbiz_manage. userGroup gets an
        /// Authorized entry when IsModuleEnable returns false or the function sits under
        /// func_code_inbiz_manage. The method returns true in every case.
        /// </summary>
        public bool UpdateFunction(string productType, GroupInfo userGroup)
        {
            var topFuncList = OrgServiceFactory.FunctionService.GetTopFunctionInfos();
            if (topFuncList != null && topFuncList.Count > 0)
            {
                foreach (var topFuncInfo in topFuncList)
                {
                    var functions = OrgServiceFactory.FunctionService.GetChildren(topFuncInfo.ID); 
                    foreach (var functionInfo in functions)
                    {
                        var memberFunction = OrgServiceFactory.FunctionService.GetMemberFunction(functionInfo.ID);
                        if (memberFunction == null)
                        {
                            memberFunction = new List<MemberFunctionInfo>();
                        }
                        else
                        {
                            // Entries under func_code_inbiz_manage keep their values; elsewhere
                            // every existing member, not only the new group, loses its grant.
                            for (var i = 0; i < memberFunction.Count; i++)
                            {

                                if (functionInfo.ParentId != "func_code_inbiz_manage")
                                {
                                    memberFunction[i].PermissionValue = FunctionPermission.None;
                                }
                            }
                        }
                        // Example: for productType "edrms" a function named
                        // pi_admin_formManagement is on the list, so unless its parent is
                        // func_code_inbiz_manage the group gets nothing and the existing members
                        // stay reset to None.
                        if (!OrgFunctionLicense.IsModuleEnable(productType, functionInfo.Name))
                        {
                            memberFunction.Add(new MemberFunctionInfo
                            {
                                MemberId = userGroup.ID,
                                MemberType = MemberType.Group,
                                PermissionValue = FunctionPermission.Authorized,
                            });
                        }
                        else
                        {
                            if (functionInfo.ParentId == "func_code_inbiz_manage")
                            {
                                memberFunction.Add(new MemberFunctionInfo
                                {
                                    MemberId = userGroup.ID,
                                    MemberType = MemberType.Group,
                                    PermissionValue = FunctionPermission.Authorized,
                                });
                            }
                        }

                        // Skipped only when the function had no existing members and the group was
                        // not added; the Select copies each entry with just member id, member type
                        // and permission value.
                        if (memberFunction.Count > 0)
                        {
                            //授权
                            OrgServiceFactory.FunctionService.SetFunctionMembers("90eb0c6350ce4284828e633304decc01", functionInfo.ID, memberFunction.Select(x => new MemberFunctionInfo
                            {
                                MemberId = x.MemberId,
                                MemberType = x.MemberType,
                                PermissionValue = x.PermissionValue
                            }).ToList());
                        }

                    }
                }
            }
            return true;

        }
        public void EditSubNavActivity()
        {
            var account = "admin";
            string password = "";
            var errorCore = WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(account, password, ImpersonateHelper.GetAccessToken(), out var accessToken);
            var cache = new EDoc2CacheManager("navs", false);
            var subNavigationInfos = new List<ISubNavigation>();
            // Permissions change and the cache is cleared only when the fetch returns 0 with a
            // list.
            var navResult = WebsiteUtility.Instance.SystemManagement.GetSubNav(1, accessToken, out subNavigationInfos);
            if (navResult == 0 && subNavigationInfos != null)
            {
                foreach (var item in subNavigationInfos)
                {
                    var permInfoList2 = new List<MainNavigatePermInfo>();
                    // The sub navigation with class "nav-mymesage" gets value 1 and is also marked
                    // active; every other one gets 0.
                    permInfoList2.Add(new MainNavigatePermInfo { Id = "1", Type = 6, Value = item.className == "nav-mymesage" ? 1 : 0 });
                    WebsiteUtility.Instance.SystemManagement.SetPermission(accessToken, item.id.ToString(), permInfoList2, "sub");
                    if (item.className == "nav-mymesage")
                    {
                        WebsiteUtility.Instance.SystemManagement.EditSubNavActivity(accessToken, item.id, 1);
                    }
                }
                // The "navs" cache is cleared once, after all updates, so later reads see the new
                // settings.
                cache.ClearAll();
            }
        }

        /// <summary>
        /// Hides the preview buttons for setting ids 1 to 11 except 3 and 5, nine in all, each with
        /// SettingValue equal to its id.
        /// </summary>
        public void SetPreviewBtnSetting()
        {
            for (var i = 1; i < 12; i++)
            {
                if (i == 3 || i == 5)
                {
                    continue;
                }
                var info = new PreviewSetting();
                info.IsShow = false;
                info.SettingId = i;
                info.SettingValue = i;
                WebsiteUtility.Instance.ConversionManagement.EditPreviewSetting(info,"");
            }
        }
    }
}
