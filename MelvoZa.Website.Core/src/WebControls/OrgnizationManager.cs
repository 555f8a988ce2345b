namespace MelvoZa.Website.WebControls
{
    using MelvoZa;
    using MelvoZa.AppService;
    using MelvoZa.AppService.Core;
    using MelvoZa.Common;
    using MelvoZa.Core;
    using MelvoZa.Dto.Org;
    using MelvoZa.Watermark;
    using Microsoft.AspNetCore.Http;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class OrgnizationManager : RichClientControl
    {
        protected Dictionary<string, object> GetDepartmentDict(DepartmentInfo dept)
        {
            return new Dictionary<string, object>
            {
                { "id", dept.IdentityId },
                { "name", dept.Name },
                { "code", dept.Code },
                { "remark", dept.Remark },
                { "level", 0 },
                { "parentId", dept.ManagerPositionIdentityId },
                { "parentName", dept.ParentName },
                { "sortOrder", dept.Sort },
                { "positionId", dept.ManagerPositionId }
            };
        }

        #region 用户信息操作

        public static int WrapStatus(UserStatus status)
        {
            int result = -1;

            if (UserStatus.PasswordExpired == status)
            {
                result = 2;
            }
            else if (UserStatus.Disabled == status)
            {
                result = 2;
            }
            else if (UserStatus.Normal == status)
            {
                result = 1;
            }
            return result;
        }

        protected Dictionary<string, object> ToUserDict(UserInfo user)
        {
            Dictionary<string, object> userDict = new Dictionary<string, object>();
            userDict["id"] = user.IdentityId;
            userDict["guid"] = user.ID;
            userDict["memberId"] = user.IdentityId;
            userDict["memberType"] = 1;
            userDict["memberName"] = user.Name;
            userDict["deptId"] = user.MainDepartmentIdentityId;
            userDict["deptName"] = user.MainDepartmentName;
            userDict["loginName"] = user.Account;
            userDict["userRealName"] = user.Name;
            userDict["realName"] = user.Name;
            userDict["userCode"] = user.Code;
            userDict["expiredTime"] = user.ExpirationDate;
            DateTime? date = user.Birthday;
            if (date == null || date == DateTime.MinValue.Date)
            {
                userDict["birthday"] = string.Empty;
            }
            else
            {
                userDict["birthday"] = user.Birthday;
            }
            userDict["email"] = user.Email;
            userDict["gender"] = (int)user.Gender;
            userDict["telephone"] = user.Telephone;
            userDict["mobile"] = user.Mobile;
            userDict["secuQuestion"] = "";
            userDict["secuAnswer"] = "";
            userDict["userFace"] = "";
            userDict["userState"] = WrapStatus(user.Status);
            userDict["sortOrder"] = "";
            userDict["faxNumber"] = user.Fax;
            userDict["positonId"] = user.MainPositionIdentityId;
            userDict["positionName"] = user.MainPositionName;
            userDict["userRole"] = (int)user.Role;
            userDict["isOutsider"] = user.Role == UserRole.Outsider ? true : false;
            userDict["userLastLoginIP"] = "";
            userDict["userLastLoginTime"] = "";
            userDict["face"] = "";
            return userDict;
        }

        protected Dictionary<string, object> GetUserDict(UserInfo user)
        {
            Dictionary<string, object> userDict = new Dictionary<string, object>();
            userDict["id"] = user.IdentityId;
            userDict["guid"] = user.ID;
            userDict["memberId"] = user.IdentityId;
            userDict["memberType"] = 1;
            userDict["memberName"] = user.Name;
            userDict["deptId"] = user.MainDepartmentIdentityId;
            userDict["deptName"] = user.MainDepartmentName;
            userDict["loginName"] = user.Account;
            userDict["userRealName"] = user.Name;
            userDict["realName"] = user.Name;
            userDict["userCode"] = user.Code;
            userDict["expiredTime"] = user.ExpirationDate;
            DateTime? date = user.Birthday;
            if (date == null || date == DateTime.MinValue.Date)
            {
                userDict["birthday"] = string.Empty;
            }
            else
            {
                userDict["birthday"] = user.Birthday;
            }
            userDict["email"] = user.Email;
            userDict["gender"] = user.Gender;
            userDict["telephone"] = user.Telephone;
            userDict["mobile"] = user.Mobile;
            userDict["userState"] = user.Status;
            userDict["faxNumber"] = user.Fax;
            userDict["positonId"] = user.MainPositionIdentityId;
            userDict["positionName"] = user.MainPositionName;
            userDict["userRole"] = (int)user.Role;
            userDict["isOutsider"] = user.Role == UserRole.Outsider;
            return userDict;
        }

        #endregion 用户信息操作

        protected Dictionary<string, object> GetFunctionDic(FunctionInfo info)
        {
            var functionDic = new Dictionary<string, object>();
            functionDic["id"] = info.ID;
            functionDic["name"] = info.Name;
            functionDic["Command"] = info.Command;
            functionDic["cn"] = info.func_name_cn;
            functionDic["en"] = info.func_name_en;
            functionDic["ja"] = info.func_name_ja;
            functionDic["tw"] = info.func_name_tw;
            functionDic["iconclass"] = info.IconClass;
            functionDic["operation"] = info.operation;
            functionDic["parentid"] = info.ParentId;
            functionDic["parentname"] = info.ParentName;
            functionDic["sort"] = info.Sort;
            functionDic["target"] = info.Target;
            functionDic["url"] = info.Url;
            return functionDic;
        }

        protected Dictionary<string, object> GetNagationDic(FunctionShowInfo info)
        {
            var nagationDic = new Dictionary<string, object>();
            nagationDic["command"] = info.command;
            nagationDic["icon"] = info.icon;
            nagationDic["text"] = info.text;
            nagationDic["url"] = info.url;

            return nagationDic;
        }

        public Dictionary<string, object> GetCurrentUserInfo()
        {
            Dictionary<string, dynamic> currentUser = new Dictionary<string, dynamic>();
            string currentToken = WebsiteUtility.CurrentUserToken;
            int currentUserId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(currentToken);
            if (currentUserId > 0)
            {
                var userInfo = OrgServiceFactory.UserService.GetUserByIdentityId(currentUserId, true);
                currentUser = UserUtils.GetUserExtDic(userInfo, currentToken);
                currentUser["token"] = currentToken;
                var isGaValidata = false;
                var isGaConValidata = false;

                LoginStrategyInfo loginStrategy;
                WebsiteUtility.Instance.SystemManagement.GetLoginStrategy(out loginStrategy);
                if (loginStrategy.EnableValidateTwoFactor && loginStrategy.EnableValidateTwoFactorType == EnableValidateTwoFactorEnum.GoogleAuthenticator && userInfo.Role == UserRole.BasicUser)
                {
                    if (!userInfo.GAStatus)
                    {
                        isGaValidata = true;
                    }

                    isGaConValidata = true;
                }

                currentUser["isGaValidata"] = isGaValidata;
                currentUser["isGaConValidata"] = isGaConValidata;
            }

            return currentUser;
        }

        protected void GetCurrentUser(Dictionary<string, object> result)
        {
            result["user"] = this.GetCurrentUserInfo();
            result["result"] = 0;
        }

        protected void GetCurrentUserQrCode(Dictionary<string, object> result)
        {
            var userInfo = OrgServiceFactory.UserService.GetUserByAccount(WebsiteUtility.CurrentUserInfo.Account);
            if (userInfo == null)
            {
                result["result"] = 4;
                return;
            }

            if (string.IsNullOrWhiteSpace(userInfo.SecretKey))
            {
                var key = Guid.NewGuid().ToString("N").ToUpper();
                OrgServiceFactory.UserService.ChangeSecretKeyAndGaStatus(userInfo, false, key);
                userInfo.SecretKey = key;
            }

            if (userInfo.GAStatus)
            {
                //己启用动身份验证码 ，本次传入验证码验证 后更新数据
                var validataCode = PageHelper.GetRequestValue("code");
                if (string.IsNullOrWhiteSpace(validataCode))
                {
                    result["result"] = 231;
                    return;
                }

                if (!GoogleAuthenticatorCore.ValidateTwoFactorPIN(userInfo.SecretKey, validataCode))
                {
                    result["result"] = 231;
                    return;
                }
            }





            string siteName = "";
            WebsiteUtility.Instance.SystemManagement.GetConfigValue(
                    WebsiteUtility.CurrentUserToken,
                    "CompanyWebsite",
                    out siteName);

            siteName = string.IsNullOrWhiteSpace(siteName) ? "melvoza" : siteName.Replace("http://", "").Replace("https://", "");

            Dictionary<string, string> keys = GoogleAuthenticatorCore.QrCodeSetupImageUrl(siteName, userInfo.SecretKey, userInfo.Account);

            result["result"] = 0;

            foreach (var item in keys)
            {
                result[item.Key] = item.Value;
            }
        }

        protected void ValidateUserTwoFactorPIN(Dictionary<string, object> result)
        {
            var userInfo = OrgServiceFactory.UserService.GetUserByAccount(WebsiteUtility.CurrentUserInfo.Account);
            if (userInfo == null)
            {
                result["result"] = 4;
                return;
            }

            try
            {

                //己启用动身份验证码 ，本次传入验证码验证 后更新数据
                var validataCode = PageHelper.GetRequestValue("code");
                if (!GoogleAuthenticatorCore.ValidateTwoFactorPIN(userInfo.SecretKey, validataCode))
                {
                    result["result"] = 231;
                    return;
                }

                OrgServiceFactory.UserService.ChangeSecretKeyAndGaStatus(userInfo, true, userInfo.SecretKey);
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["msg"] = ex;
                return;
            }

            result["result"] = 0;
        }

        protected void ResetUserSecretKey(Dictionary<string, object> result)
        {
            var userInfo = OrgServiceFactory.UserService.GetUserByAccount(WebsiteUtility.CurrentUserInfo.Account);
            if (userInfo == null)
            {
                result["result"] = 4;
                return;
            }

            try
            {

                //己启用动身份验证码 ，本次传入验证码验证 后更新数据
                var validataCode = PageHelper.GetRequestValue("code");
                if (!GoogleAuthenticatorCore.ValidateTwoFactorPIN(userInfo.SecretKey, validataCode))
                {
                    result["result"] = 231;
                    return;
                }

                OrgServiceFactory.UserService.ChangeSecretKeyAndGaStatus(userInfo, false, Guid.NewGuid().ToString("N").ToUpper());
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["msg"] = ex;
                return;
            }

            result["result"] = 0;

        }

        protected void GetUserInfoByToken(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            var dic = new Dictionary<string, dynamic>();
            UserInfo userInfo;
            var resultValue = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(token, out userInfo, true);
            if (resultValue == 0)
            {
                dic = UserUtils.GetUserExtDic(userInfo, token);
                dic["token"] = token;
            }
            result["userInfo"] = dic;
            result["result"] = resultValue;
        }

        protected void NewGetUserInfoByToken(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            var dic = new Dictionary<string, dynamic>();
            UserInfo userInfo;
            var resultValue = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(token, out userInfo, true);
            if (resultValue == 0)
            {
                dic["token"] = token;

                //把数据转换成字符串,
                if (userInfo != null)
                {
                    result["userInfo"] = JsonConvert.SerializeObject(userInfo);
                }
            }

            result["result"] = resultValue;
        }

        protected void GetUserIcon(Dictionary<string, object> result)
        {
            var resultValue = 0;
            var token = PageHelper.GetRequestValue("token");
            var userIden = int.Parse(PageHelper.GetRequestValue("userId"));
            var userInfo = OrgServiceFactory.UserService.GetBasicInfo(userIden);
            if (userInfo != null)
            {
                string extension;
                var imageData = WebsiteUtility.Instance.OrgnizationManagement.GetUserFace(token, userIden, out extension);
                result["UserFaceData"] = imageData;
                result["Extension"] = extension;
            }
            else
            {
                resultValue = 203;
            }
            result["result"] = resultValue;
        }

        protected void UploadUserIcon(Dictionary<string, object> result)
        {
            var extension = PageHelper.GetRequestValue("Extension");
            var imagedata = PageHelper.GetRequestValue("UserFaceData");
            var userId = int.Parse(PageHelper.GetRequestValue("UserId"));
            int resultValue;
            try
            {
                var image = Convert.FromBase64String(imagedata);

                var atk = new AccessToken();

                string token;
                WebsiteUtility.Instance.OrgnizationManagement.Impersonate(userId, "", atk.GetAccessToken(), out token);
                resultValue = WebsiteUtility.Instance.OrgnizationManagement.ChangeUserFace(token, userId, image, extension);
            }
            catch (Exception)
            {
                resultValue = -1;
            }
            result["result"] = resultValue;
        }

        protected void CheckUserTokenValidity(Dictionary<string, object> result)
        {
            var checkUserToken = PageHelper.GetRequestValue("checkUserTokenValidity");
            var srv = new OrgAppService();
            result["result"] = srv.CheckUserTokenValidity(checkUserToken).Data;
        }

        protected Dictionary<string, object> GetMemberDict(GroupInfo group)
        {
            return new Dictionary<string, object>
            {
                { "id", group.IdentityId },
                { "memberId", group.IdentityId },
                { "memberType", 8 },
                { "memberName", group.Name }
            };
        }

        protected Dictionary<string, object> GetPositionDict(PositionInfo position)
        {
            return new Dictionary<string, object>
            {
                { "deptId", position.DepartmentIdentityId },
                { "id", position.IdentityId },
                { "isPrincipalPosition", false },
                { "level", position.LevelId },
                { "name", position.Name },
                { "parentId", position.ParentIdentityId },
                { "parentName", position.ParentName },
                { "remark", position.Remark },
                { "Code", position.Code },
                { "sortOrder", position.Sort },
            };
        }

        protected Dictionary<string, object> GetSecretDict(SecretInfo secretInfo, UserInfo userInfo)
        {
            Dictionary<string, object> secretDict = new Dictionary<string, object>();
            secretDict["guid"] = secretInfo.ID;
            secretDict["IsStart"] = secretInfo.IsStart;
            secretDict["LastTime"] = secretInfo.LastTime;
            secretDict["UserAccount"] = secretInfo.UserAccount;
            secretDict["UserId"] = secretInfo.UserId;

            secretDict["ClientId"] = secretInfo.ClientId;
            secretDict["ClientName"] = secretInfo.ClientName;
            secretDict["ClientType"] = secretInfo.ClientType;
            secretDict["CreateTime"] = secretInfo.CreateTime;
            if (userInfo != null)
            {
                if (userInfo.MainDepartmentName != null)
                {
                    secretDict["DepartmentName"] = userInfo.MainDepartmentName;
                }
                else
                {
                    DepartmentInfo departmentInfo = OrgServiceFactory.DepartmentService.GetDepartmentById(userInfo.MainDepartmentId);
                    if (departmentInfo != null)
                    {
                        secretDict["DepartmentName"] = departmentInfo.Name;
                    }
                    else
                    {
                        secretDict["DepartmentName"] = "";
                    }
                }
                secretDict["Name"] = userInfo.Name;
            }
            else
            {
                secretDict["DepartmentName"] = "";
                secretDict["Name"] = "";
            }




            return secretDict;
        }

        protected Dictionary<string, object> GetDeviceStartegyDict(DeviceStartegyInfo deviceStartInfo)
        {
            return new Dictionary<string, object>
            {
                { "guid", deviceStartInfo.ID },
                { "IsOpen", deviceStartInfo.IsOpen},
                { "CurTime", deviceStartInfo.CurTime },
                { "CurOpertorId", deviceStartInfo.CurOpertorId },
                {"AppNum", deviceStartInfo.AppNum },
                {"WebNum", deviceStartInfo.WebNum },
                {"VdNum", deviceStartInfo.VdNum},
                {"VBoxNum", deviceStartInfo.VBoxNum},
                {"IPadNum",deviceStartInfo.IPadNum},
                {"MacNum", deviceStartInfo.MacNum },
                {"VdMacNum", deviceStartInfo.VdMacNum },
                {"MemberId", deviceStartInfo.MemberId},
                {"MemberType", deviceStartInfo.MemberType },
                { "MemberName", deviceStartInfo.MemberName },
                { "CreateUserId", deviceStartInfo.CreateUserId },
                {"CreateTime", deviceStartInfo.CreateTime },
                {"StrType", deviceStartInfo.StrType },

            };
        }
        protected Dictionary<string, object> GetUserGroupDict(GroupInfo userGroup)
        {
            return new Dictionary<string, object>
            {
                { "id", userGroup.IdentityId },
                { "name", userGroup.Name },
                { "remark", userGroup.Remark },
                { "isSystem", userGroup.IsSystem },
                { "parentId", 0 },
                { "guid",userGroup.ID },
                { "Code",userGroup.Code }
            };
        }

        protected void GetUserBasicInfoByUserIdentityIdId(Dictionary<string, object> result)
        {
            var uid = PageHelper.GetFormValue<int>("userid", 0);
            var user = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(uid);
            result["result"] = 0;
            result["data"] = user;
        }

        protected void GetChildUsersInDepartment(Dictionary<string, object> result)
        {
            var deptId = PageHelper.GetFormValue<int>("DeptId", 0);

            var dictusers = new List<Dictionary<string, object>>();
            int r;
            List<UserInfo> users;
            r = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInDepartment(deptId, false, out users);
            if (r == 0)
            {
                dictusers.AddRange(users.Select(ToUserDict));
            }

            result["result"] = r;
            result["data"] = dictusers;
        }

        //获取成员信息
        protected void GetMemberById(Dictionary<string, object> result)
        {
            var memberType = PageHelper.GetFormValue<int>("memberType", 0);
            var memberId = PageHelper.GetFormValue<int>("memberId", 0);

            var memberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, memberId, false);

            var memberDic = new Dictionary<string, object>();
            memberDic["id"] = memberId;
            memberDic["memberType"] = memberType;
            memberDic["memberName"] = memberName;

            result["result"] = 0;
            if (string.IsNullOrEmpty(memberName))
            {
                result["result"] = 1;
            }

            result["member"] = memberDic;
        }

        protected void LoadDepartmentChildren(Dictionary<string, object> result)
        {
            var deptId = (Context.Request.Form["deptId"]).ToString();
            var loadTypeS = (Context.Request.Form["loadType"]).ToString();
            bool isDisplayUserContainChild;
            var b = bool.TryParse((Context.Request.Form["isDisplayUserContainChild"]).ToString(), out isDisplayUserContainChild);
            if (!b)
            {
                isDisplayUserContainChild = false;
            }

            int deptIdI, loadType;

            if (!int.TryParse(loadTypeS, out loadType))
            {
                return;
            }

            if (!int.TryParse(deptId, out deptIdI))
            {
                return;
            }

            result["deptId"] = deptIdI;
            var users = new List<Dictionary<string, object>>();
            int r = 1;
            List<DepartmentInfo> subDepts;
            if ((loadType & 32) > 0)
            {
                var dept = OrgServiceFactory.DepartmentService.GetDepartmentByIdentityId(deptIdI);
                if (dept != null)
                {
                    var deptUsers = OrgServiceFactory.UserService.GetUsersInDepartment(dept.ID, false).ToList();
                    if (deptUsers != null)
                    {
                        users.AddRange(deptUsers.Select(GetUserDict));
                        result["users"] = users;
                        r = 0;
                    }
                }
                else
                {
                    r = 301;
                }
                result["result"] = r;
            }

            r = WebsiteUtility.Instance.OrgnizationManagement.GetChildDepartments(deptIdI, WebsiteUtility.CurrentUserToken, out subDepts);

            var dicts = new List<Dictionary<string, object>>();
            if (r == 0)
            {
                if (isDisplayUserContainChild)
                {
                    foreach (var item in subDepts)
                    {
                        dicts.Add(GetDepartmentDict(item));
                        FillUsersOfChildrenDepartemts(item, ref users);
                    }
                }
                else
                {
                    dicts.AddRange(subDepts.Select(GetDepartmentDict));
                }
            }
            if ((loadType & 8) > 0)
            {
                if (r == 0)
                {
                    result["departments"] = dicts;
                }

                result["result"] = r;
            }

            if ((loadType & 32) > 0)
            {
                List<Dictionary<string, object>> dicPermissions;
                r = GetDeptPermByDeptId(deptIdI, out dicPermissions, ref users);
                if (r == 0)
                {
                    result["permissions"] = dicPermissions;
                }

                result["result"] = r;
            }

            result["result"] = r;
        }

        protected void LoadUserGroupChildren(Dictionary<string, object> result)
        {
            string userGroupId = ((string)Context.Request.Form["userGroupId"]);
            string loadTypeS = ((string)Context.Request.Form["loadType"] ?? string.Empty);
            int userGroupIdI, loadType;

            if (!int.TryParse(loadTypeS, out loadType))
            {
                return;
            }

            if (!int.TryParse(userGroupId, out userGroupIdI))
            {
                return;
            }

            int r = 0;
            var users = new List<Dictionary<string, object>>();
            if ((loadType & 32) > 0)
            {
                List<UserInfo> childUsers;
                r = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInUserGroup(userGroupIdI, out childUsers);
                if (r == 0)
                {
                    foreach (var user in childUsers)
                    {
                        users.Add(this.ToUserDict(user));
                    }

                    result["users"] = users;
                }
                else
                {
                    r = 9;
                }

                result["result"] = r;
            }

            if ((loadType & 64) > 0)
            {
                List<GroupInfo> childUserGroups;
                WebsiteUtility.Instance.OrgnizationManagement.GetChildUserGroups(
                        WebsiteUtility.CurrentUserToken,
                        userGroupIdI,
                        out childUserGroups);
                if (childUserGroups != null)
                {
                    var groupDics = new List<Dictionary<string, object>>();
                    foreach (var groupInfo in childUserGroups)
                    {
                        groupDics.Add(GetUserGroupDict(groupInfo));
                    }

                    result["userGroups"] = groupDics;
                }

                result["result"] = r;
            }

            if ((loadType & 32) > 0)
            {
                List<Dictionary<string, object>> dicPermissoins;
                r = GetUgPermByUgId(userGroupIdI, out dicPermissoins, ref users);
                if (r == 0)
                {
                    result["permissions"] = dicPermissoins;
                }

                result["result"] = r;
            }

            // 永远返回查询者所拥有的权限
            Dictionary<string, object> dicLogonerPerm;
            r = GetLogonerPermissionInGroup(userGroupIdI, out dicLogonerPerm);
            if (r == 0)
            {
                result["logonerPerm"] = dicLogonerPerm;
            }

            result["result"] = r;
            result["userGroupId"] = userGroupIdI;
        }

        //获取部门下的用户
        protected void GetPagedUsersInDepartment(Dictionary<string, object> result)
        {
            var forms = Context.Request.Form;
            int deptId;
            if (!int.TryParse(forms["deptId"], out deptId))
            {
                result["result"] = 7;
                return;
            }

            var userLoginName = (string)forms["userLoginName"];
            var userRealName = (string)forms["userRealName"];
            int userState;
            if (!int.TryParse(forms["userState"], out userState))
            {
                userState = -1;
            }
            bool recursive;
            if (!bool.TryParse(forms["recursive"], out recursive))
            {
                recursive = false;
            }
            int pageNum;
            if (!int.TryParse(forms["pageNum"], out pageNum))
            {
                result["result"] = 7;
                return;
            }
            var isNormalS = forms["isNormal"];
            var isNormal = false;
            if (!bool.TryParse(isNormalS, out isNormal))
            {
                isNormal = false;
            }
            int pageSize,
            pageCount;
            List<UserInfo> users;
            var r = WebsiteUtility.Instance.OrgnizationManagement.GetPagedUsersInDepartment(WebsiteUtility.CurrentUserToken, deptId, userLoginName, userRealName, userState, recursive, pageNum, isNormal, out pageSize, out pageCount, out users);
            if (r == 0)
            {
                var dcUsers = users.Select(ToUserDict).ToList();
                result["users"] = dcUsers;
            }
            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["totalCount"] = pageCount;
            result["deptId"] = deptId;
        }

        //获取用户组下成员
        protected void GetPagedUsersInUserGroup(Dictionary<string, object> result)
        {
            int userGroupId;
            if (!int.TryParse((Context.Request.Form["userGroupId"]).ToString(), out userGroupId))
            {
                result["result"] = 7;
                return;
            }

            int pageNumber;
            if (!int.TryParse((Context.Request.Form["pageNum"]).ToString(), out pageNumber))
            {
                result["result"] = 7;
                return;
            }

            int pageSize,
            totalCount;
            List<UserInfo> users;
            List<GroupInfo> childGroups;
            var r = WebsiteUtility.Instance.OrgnizationManagement.GetPagedUserinfoInUserGroupinfo(WebsiteUtility.CurrentUserToken, userGroupId, pageNumber, out pageSize, out totalCount, out users, out childGroups);
            if (r == 0)
            {
                var userDics = users.Select(GetUserDict).ToList();
                foreach (var childGroup in childGroups)
                {
                    userDics.Add(GetMemberDict(childGroup));
                }

                result["users"] = userDics;
            }
            result["pageNum"] = pageNumber;
            result["pageSize"] = pageSize;
            result["totalCount"] = totalCount;
            result["userGroupId"] = userGroupId;
        }
    }
}
