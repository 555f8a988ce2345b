/*
 * Serves the admin area's user management: it lists logged-off users, activates them, creates and
 * edits accounts, resets passwords and secret keys, locks and logs off users, moves them between
 * positions, and sets security levels and personal folder, share and outgoing strategies. Most
 * actions first call WebUtilities for a signed-in check (pages) or a function-permission check
 * (data actions). They then turn request strings or JSON into organization DTOs and call the user
 * or position services. Writes report back as an ActionResultModel whose message comes from the
 * current user's string resources. The controller has no fields; all shared state is reached
 * through WebUtilities and static service accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Website;
using MelvoZa.Website.Core;
using Newtonsoft.Json.Linq;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using MelvoZa.Website.Core.Model;
using MelvoZa.Core.Services.Organization;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class UserController : Controller
    {
        #region 用户编辑

        #region 首页中查看已经登录的用户

        /// <summary>
        /// Logs off each given online session token one at a time, acting as the current user. If a
        /// call throws OrganizationException partway through, tokens handled before it stay logged
        /// off and the response carries only the error.
        /// </summary>
        [HttpPost]
        public JsonResult LogoffOnlineUsers(string[] tokens)
        {
            var result = new ActionResultModel();
            try
            {
                foreach (string s in tokens)
                {
                    WebUtilities.AuthenticationService.LogoffOnlineUsers(s, WebUtilities.CurrentUserInfo);
                }
                result.message = WebUtilities.CurrentUserSR.GetString("logoffSucceed");
            }
            catch (OrganizationException ex)
            {
                // Every OrganizationException handler in this controller assigns the current
                // user's string resources before it reads Message.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        #endregion

        #region 注销所有用户

        /// <summary>
        /// Full page for logged-off users. It needs a signed-in caller with the logged-off-user
        /// function, and it renders the view named NewLogoffedUsers rather than one matching the
        /// action name.
        /// </summary>
        public ActionResult LogoffedUsers()
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.LOGOFFED_USER_FUNCTION_CODE);
            ViewBag.FunctionCode = WebUtilities.LOGOFFED_USER_FUNCTION_CODE;
            return View("NewLogoffedUsers");
        }

        /// <summary>
        /// 被注销用户的局部视图（用于首页组件）
        /// </summary>
        /// <returns></returns>
        public ActionResult LogoffedUsersPartialView()
        {
            return PartialView("LogoffedUsers");
        }

        /// <summary>
        /// Returns one page of logged-off users as a raw JSON string of the form {total, rows} for
        /// a grid. A null model yields total 0 and an empty rows array.
        /// </summary>
        public ActionResult GetLogoffedUsers(UserQueryModel model)
        {
            #region 用户权限的判断

            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);

            #endregion

            int total = 0;
            IList<UserInfo> users = new List<UserInfo>();
            if (model != null)
            {
                string account = "";
                if (!string.IsNullOrEmpty(model.account))
                {
                    // The account filter is trimmed and lowercased, so "  Bob " matches as "bob".
                    // A null or empty account stays "".
                    account = model.account.Trim().ToLower();
                }

                OrganizationOrder order = OrganizationOrder.DefaultOrder;
                // Maps the grid's column name to a service sort order. An unrecognized or missing
                // column keeps DefaultOrder.
                if (!string.IsNullOrEmpty(model.sort))
                {
                    if (model.sort == "MainDepartmentName")
                    {
                        order = OrganizationOrder.MainDepartment;
                    }
                    else if (model.sort == "Account")
                    {
                        order = OrganizationOrder.Account;
                    }
                    else if (model.sort == "Name")
                    {
                        order = OrganizationOrder.Name;
                    }
                    else if (model.sort == "MainPositionName")
                    {
                        order = OrganizationOrder.MainPosition;
                    }
                    else if (model.sort == "Email")
                    {
                        order = OrganizationOrder.Email;
                    }
                    else if (model.sort == "Telephone")
                    {
                        order = OrganizationOrder.Telephone;
                    }
                }

                DateTime? sTime = null;
                DateTime? eTime = null;
                if (!string.IsNullOrWhiteSpace(model.startTime))
                {
                    // A bare date is widened to cover the whole day: the start gets its first
                    // millisecond appended and the end its last. Convert.ToDateTime throws
                    // FormatException on text it cannot parse, and this method does not catch it.
                    sTime = Convert.ToDateTime(model.startTime + " 00:00:00.001");
                }
                if (!string.IsNullOrWhiteSpace(model.endTime))
                {
                    eTime = Convert.ToDateTime(model.endTime + " 23:59:59.999");
                }

                // Without an orgId the search includes child organizations, matches account and
                // name with IsLike, and only returns users in Logoff status.
                OrgQueryInfo orgQueryInfo = new OrgQueryInfo
                {
                    IsChild = true,
                    IsLike = true,
                    Status = UserStatus.Logoff,
                    Account = account,
                    Name = model.name,
                    Descending = model.order == "desc",
                    OrderBy = order,
                    StartTime = sTime,
                    EndTime = eTime,
                };

                // Giving a department narrows the query to that department alone, because IsChild
                // is turned off.
                if (!string.IsNullOrWhiteSpace(model.orgId))
                {
                    orgQueryInfo.OrgId = model.orgId;
                    orgQueryInfo.OrgType = OrganizationType.Department;
                    orgQueryInfo.IsChild = false;
                }
                var result = OrgServiceFactory.UserService.GetUserInfos(orgQueryInfo, model.page, model.rows);
                // A null Info from the service becomes an empty list, so the serialized rows are
                // never null. The total still comes from the service.
                users = result.Info ?? new List<UserInfo>();
                total = result.Total;
                // For position and department ordering, the returned rows are sorted again by
                // their display names. This only reorders the current page; it does not change
                // which users the page holds.
                if (order == OrganizationOrder.MainPosition)
                {
                    users = orgQueryInfo.Descending ? users.OrderByDescending(x => x.MainPositionName).ToList() : users.OrderBy(x => x.MainPositionName).ToList();
                }
                else if (order == OrganizationOrder.MainDepartment)
                {
                    users = orgQueryInfo.Descending ? users.OrderByDescending(x => x.MainDepartmentName).ToList() : users.OrderBy(x => x.MainDepartmentName).ToList();
                }
            }
            var resultData = JsonConvert.SerializeObject(new { total, rows = users });
            return Content(resultData);
        }

        #endregion

        #region 激活用户

        /// <summary>
        /// Lists the positions held by a logged-off user so they can be chosen on activation. An
        /// empty userId returns an empty list without calling the service.
        /// </summary>
        public JsonResult GetActivateUserPosition(string userId)
        {
            List<UserPositionModel> userPositions = new List<UserPositionModel>();

            if (!string.IsNullOrEmpty(userId))
            {
                IList<UserPositionInfo> positions = WebUtilities.PositionService.GetPositionsOfLogoffUser(userId);
                if (positions.Any())
                {
                    foreach (UserPositionInfo userPositionInfo in positions)
                    {
                        userPositions.Add(new UserPositionModel(userPositionInfo));
                    }
                }
            }
            return Json(userPositions);
        }

        /// <summary>
        /// Activates users from a JSON body holding comma-separated UserIds and PositionIds plus
        /// one MainPositionId. The actiaveType argument is not read here.
        /// </summary>
        public JsonResult Activate(string json, string actiaveType)
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);

            ActivateUserModel model = JsonConvert.DeserializeObject<ActivateUserModel>(json);
            ActionResultModel result = new ActionResultModel();
            try
            {
                ActivateUserPositionInfo info = new ActivateUserPositionInfo();
                if (!string.IsNullOrEmpty(model.UserIds))
                {
                    info.UserIds = model.UserIds.Split(',');
                }
                if (!string.IsNullOrEmpty(model.PositionIds))
                {
                    info.ActivatePositions = new List<ActivatePositionInfo>();
                    var posIds = model.PositionIds.Split(',');
                    // Each position id is trimmed and flagged Main when it equals the trimmed
                    // MainPositionId. Example: PositionIds "a, b" with MainPositionId "b" gives a
                    // with Main false and b with Main true.
                    for (int i = 0; i < posIds.Length; i++)
                    {
                        var posInfo = new ActivatePositionInfo
                        {
                            PositionId = posIds[i].Trim()
                        };
                        if (posIds[i].Trim().Equals(model.MainPositionId.Trim()))
                        {
                            posInfo.Main = true;
                        }
                        info.ActivatePositions.Add(posInfo);
                    }
                }

                // UserIds and ActivatePositions stay unset when their strings are empty, and the
                // service receives them that way.
                OrgServiceFactory.UserService.Activate(WebUtilities.CurrentUserId, info);
                result.message = WebUtilities.CurrentUserSR.GetString("activateSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            catch (ArgumentException ex)
            {
                // ArgumentException is not shown to the caller; it is replaced by the generic
                // activateFailed text.
                result.message = WebUtilities.CurrentUserSR.GetString("activateFailed");
                result.result = ActionResultType.error;
            }

            return Json(result);
        }

        #endregion

        #region 查看与编辑绑定的页面
        /// <summary>
        /// 获取用户的详细信息
        /// </summary>
        /// <returns></returns>
        public ActionResult Get(string userId)
        {
            // A missing userId and an unknown user both return an empty UserDetailsModel rather
            // than an error.
            UserDetailsModel userDetailModel = new UserDetailsModel();

            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion


            // The permission check above runs before this early return, so even an empty query is
            // checked.
            if (userId == null)
            {
                return Json(userDetailModel);
            }
            UserInfo userInfo = OrgServiceFactory.UserService.GetUserById(userId);
            if (userInfo != null)
            {
                userDetailModel = new UserDetailsModel(userInfo);
            }
            return Json(userDetailModel);
        }

        /// <summary>
        /// 获取用户的基本信息
        /// </summary>
        /// <returns>用户基本信息</returns>
        public ActionResult GetBasicInfo(string userId)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            // A null userId returns an empty UserBasicInfo. Otherwise the service result is
            // serialized as it comes back.
            if (userId == null)
            {
                return Json(new UserBasicInfo());
            }
            UserBasicInfo userInfo = OrgServiceFactory.UserService.GetUserBasicInfoById(userId);
            return Json(userInfo);
        }

        /// <summary>
        /// 构建用户信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public JsonResult Create(string json)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            // These hold values from the request outside the try block, so the catch handlers can
            // still use them after the service throws.
            string code = "";
            string email = "";
            string mobile = "";
            try
            {
                //Json解析
                UserDetailsModel userDetailModel = JsonConvert.DeserializeObject<UserDetailsModel>(json);
                if (userDetailModel == null)
                {
                    throw new ArgumentNullException("json");
                }
                // A missing positions list is rejected. The ArgumentNullException lands in the
                // general Exception handler below, which returns its message.
                if (userDetailModel.positions == null)
                {
                    throw new ArgumentNullException("json");
                }
                // Groups are optional; a null list becomes empty so the ForEach below can run.
                if (userDetailModel.groups == null)
                {
                    userDetailModel.groups = new List<GroupModel>();
                }

                DateTime? birthDay = null;
                DateTime temp;
                // A blank or unparseable date string leaves the value null instead of failing the
                // request. The same holds for the expiration date and enable time.
                if (DateTime.TryParse(userDetailModel.birthday, out temp))
                {
                    birthDay = temp;
                }

                DateTime? expriyDate = null;
                if (DateTime.TryParse(userDetailModel.expirationDate, out temp))
                {
                    expriyDate = temp;
                }

                DateTime? enableTime = null;
                if (DateTime.TryParse(userDetailModel.enableTime, out temp))
                {
                    enableTime = temp;
                }

                UserCreateInfo info = new UserCreateInfo
                {
                    Name = userDetailModel.name,
                    Account = userDetailModel.account,
                    Code = userDetailModel.code,
                    Email = userDetailModel.email,
                    Gender = userDetailModel.gender,
                    Birthday = birthDay,
                    Telephone = userDetailModel.telephone,
                    Mobile = userDetailModel.mobile,
                    Fax = userDetailModel.fax,
                    ExpirationDate = expriyDate,
                    EnableTime = enableTime,
                    EnablePersonFolder = userDetailModel.EnablePersonFolder,
                    MaxFolderSzie = userDetailModel.TopPersonalMaxFolderSize,
                    UserPositions = new List<string>(),
                    UserGroups = new List<string>()
                };
                // Exactly one position is expected to be marked main. If none is, First throws
                // InvalidOperationException, which the general handler below turns into an error
                // message.
                info.MainPositionId = userDetailModel.positions.First(x => x.main).positionId;
                userDetailModel.positions.ForEach(x => info.UserPositions.Add(x.positionId));
                userDetailModel.groups.ForEach(x => info.UserGroups.Add(x.id));
                code = info.Code;
                email = info.Email;
                mobile = info.Mobile;

                // On success the new user is returned as a UserDictionaryModel. The message is
                // formatted with the password strategy's default password.
                UserInfo userInfo = OrgServiceFactory.UserService.Create(WebUtilities.CurrentUserId, info);
                result.data = new UserDictionaryModel(userInfo);
                PasswordStrategy passwordStrategy = OrganizationServiceManager.GetInstance().PasswordStrategy;
                result.message = string.Format(WebUtilities.CurrentUserSR.GetString("userCreateSucceed"),passwordStrategy.DefaultPassword);
            }
            catch (OrganizationException ex)
            {
                // For a duplicate code, the user already holding that code is looked up so the
                // message can name them. If no such user is found, control falls through to the
                // generic handling below.
                if (ex is CodeRepeatException)
                {
                    UserInfo user = OrgServiceFactory.UserService.GetUserByCode(code);
                    if (user != null)
                    {
                        result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_codeRepeat"), user.Name); 
                        result.result = ActionResultType.error;
                        return Json(result);
                    }
                }
                // Email and mobile duplicates get their own messages only when the submitted value
                // is non-blank. The exception's Message is placed into the localized format.
                if (ex is EmailReapeatException && !string.IsNullOrWhiteSpace(email))
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_emailReapeat"), ex.Message); 
                    result.result = ActionResultType.error;
                    return Json(result);
                }
                if (ex is MobileReapeatException && !string.IsNullOrWhiteSpace(mobile))
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_mobileReapeat"), ex.Message); 
                    result.result = ActionResultType.error;
                    return Json(result);
                }
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// Moves the listed users from positionId to changePositionId. Before anything changes, it
        /// checks that every listed user holds the source position.
        /// </summary>
        [HttpPost]
        public ActionResult ChangeUserPosition(string userIds, string positionId, string changePositionId)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            try
            {
                var uIds = userIds.Split(',').ToList();
                List<string> errorUserIds;
                var status = WebUtilities.PositionService.IsUserInPosition(positionId, uIds, out errorUserIds);
                // If any user is not in the source position, nothing is moved. The ids that failed
                // are joined with commas into the error message.
                if (!status)
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("opt_changePosition"),
                        String.Join(",", errorUserIds));
                    result.result = ActionResultType.error;
                    return Json(result);
                }

                WebUtilities.PositionService.ChangeUserPosition(WebUtilities.CurrentUserId, positionId,
                    changePositionId, uIds);
                result.message = WebUtilities.CurrentUserSR.GetString("changeSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// 重置用户密码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public JsonResult ResetPassword(string userIds)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            try
            {
                // string.Split always returns at least one element, so an empty userIds sends a
                // single empty id to ResetPassword.
                var ids = userIds.Split(',');
                if (ids.Length > 0)
                    OrgServiceFactory.UserService.ResetPassword(WebUtilities.CurrentUserId, ids.ToList());

                PasswordStrategy passwordStrategy;
                // The password strategy is read here to report the default password in the success
                // message.
                WebsiteUtility.Instance.SystemManagement.GetPasswordStrategy(out passwordStrategy);

                result.message = string.Format(WebUtilities.CurrentUserSR.GetString("resetPasswordSucceed"),passwordStrategy.DefaultPassword);
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// Replaces a user's secret key with a new GUID in N format (32 hex digits, no hyphens),
        /// converted to upper case. The same call sets the status flag to false.
        /// </summary>
        [HttpPost]
        public JsonResult ResetSecretKey(string userId)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            try
            {
                var user = WebUtilities.UserService.GetUserById(userId);

                // An unknown id is raised as AccountNotFoundException so that one of the two
                // handlers below reports it.
                if (user == null)
                    throw new AccountNotFoundException();

                WebUtilities.UserService.ChangeSecretKeyAndGaStatus(user, false, Guid.NewGuid().ToString("N").ToUpper());
                result.result = ActionResultType.succeed;
                result.message = WebUtilities.CurrentUserSR.GetString("changeSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// 根据状态切换
        /// </summary>
        /// <param name="userIds">用户Id</param>
        /// <param name="status">状态</param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult ToggleStatus(string userIds, int status)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            try
            {
                var ids = userIds.Split(',');
                if (status == 0)
                {
                    OrgServiceFactory.UserService.Lock(WebUtilities.CurrentUserId, ids.ToList());
                }
                else
                {
                    OrgServiceFactory.UserService.Unlock(WebUtilities.CurrentUserId, ids.ToList());
                }

                // Each user is read again after the change, so the returned models show their
                // updated state.
                List<UserDictionaryModel> data = ids.Select(x => new UserDictionaryModel(OrgServiceFactory.UserService.GetUserById(x))).ToList();
                result.data = data;
                result.message = WebUtilities.CurrentUserSR.GetString("setupSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// Logs off all listed users in one service call. Comma-separated ids are passed as they
        /// are, empty entries included.
        /// </summary>
        [HttpPost]
        public JsonResult Logoff(string userIds)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            try
            {

                var uIds = userIds.Split(',');
                OrgServiceFactory.UserService.Logoffs(WebUtilities.CurrentUserId, uIds.ToList());
                result.message = WebUtilities.CurrentUserSR.GetString("setupSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        /// <summary>
        /// Sets one personal folder size for every listed user. maxFolderSize is passed to the
        /// service unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult EditCustomizeInfo(string userIds, int maxFolderSize)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            try
            {
                var ids = userIds.Split(',');
                if (ids.Length > 0)
                {
                    WebUtilities.UserService.BatchChangePersonalFolderSize(WebUtilities.CurrentUserId, ids.ToList(),
                        maxFolderSize);
                }
                result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                // An exception whose Message is exactly "personalContent" is shown as the
                // localized string under that key. Any other message is used as is.
                result.message = ex.Message == "personalContent" ? WebUtilities.CurrentUserSR.GetString("personalContent") : ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        [HttpPost]
        public ActionResult Edit(string json)
        {
            #region 用户权限的判断
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            #endregion

            ActionResultModel result = new ActionResultModel();
            string code = "";
            string email = "";
            string mobile = "";
            try
            {
                // The contract resolver ignores the Serializable attribute and interface, so
                // UserDetailsModel is bound through its members. The model must carry an id.
                UserDetailsModel model = JsonConvert.DeserializeObject<UserDetailsModel>(json, new JsonSerializerSettings()
                {
                    ContractResolver = new DefaultContractResolver() { IgnoreSerializableAttribute = true, IgnoreSerializableInterface = true },
                });
                if (model == null || string.IsNullOrEmpty(model.id))
                {
                    throw new ArgumentNullException("model");
                }
                DateTime? birthDay = null;
                DateTime temp;
                if (DateTime.TryParse(model.birthday, out temp))
                {
                    birthDay = temp;
                }

                DateTime? expriyDate = null;
                if (DateTime.TryParse(model.expirationDate, out temp))
                {
                    expriyDate = temp;
                }

                DateTime? enableTime = null;
                if (DateTime.TryParse(model.enableTime, out temp))
                {
                    enableTime = temp;
                }
                // The stored user is loaded first. The change info starts from that record, then
                // takes the form fields over it.
                var oldUserinfo = WebUtilities.UserService.GetUserById(model.id);
                // Remark, EnablePersonFolder and MaxFolderSzie are copied from the stored record,
                // so this form cannot change them.
                UserChangeInfo info = new UserChangeInfo(oldUserinfo)
                {
                    ID = model.id,
                    Birthday = birthDay,
                    Code = model.code,
                    Email = model.email,
                    ExpirationDate = expriyDate,
                    Fax = model.fax,
                    Gender = model.gender,
                    Mobile = model.mobile,
                    Name = model.name,
                    Remark = oldUserinfo.Remark,
                    Telephone = model.telephone,
                    EnablePersonFolder = oldUserinfo.EnablePersonFolder,
                    MaxFolderSzie = oldUserinfo.MaxFolderSzie
                };
                // Positions are assigned only when the request has some. If the main position
                // differs from the current one, MainDid is cleared as well.
                if (model.positions != null && model.positions.Count > 0)
                {
                    string mainPositionId = model.positions.First(x => x.main).positionId;
                    if (mainPositionId != info.MainPositionId)
                    {
                        info.MainPositionId = mainPositionId;
                        info.MainDid = "";
                    }
                    info.UserPositions = model.positions.Select(x => new UserPositionDto
                    {
                        PositionId = x.positionId,
                        UserId = x.userId,
                        Main = x.main
                    }).ToList();
                }
                // A missing or empty group list becomes an empty list, which is sent on to
                // ChangeInfo as the user's groups.
                if (model.groups != null && model.groups.Count > 0)
                {
                    info.UserGroups = model.groups.Select(x => x.id).ToList();
                }
                else
                {
                    info.UserGroups = new List<string>();
                }
                code = info.Code;
                email = info.Email;
                mobile = info.Mobile;
                UserInfo userInfo = OrgServiceFactory.UserService.ChangeInfo(WebUtilities.CurrentUserId, info);
                result.data = new UserDictionaryModel(userInfo);
                result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
                // After a successful change, a rename is also written to every folder and file
                // tied to the user's IdentityId. The comparison uses the name read before the
                // update.
                if (oldUserinfo.Name != info.Name)
                {
                    WebsiteUtility.Instance.DocumentManagement.UpdateAllFolderAndFileUserNameByUserId(oldUserinfo.IdentityId, info.Name);
                }
            }
            catch (OrganizationException ex)
            {
                // Duplicate code, email and mobile are handled as in Create. Only
                // OrganizationException is caught here, so the ArgumentNullException above
                // propagates out of the action.
                if (ex is CodeRepeatException)
                {
                    UserInfo user = OrgServiceFactory.UserService.GetUserByCode(code);
                    if (user != null)
                    {
                        result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_codeRepeat"), user.Name);
                        result.result = ActionResultType.error;
                        return Json(result);
                    }
                }
                if (ex is EmailReapeatException && !string.IsNullOrWhiteSpace(email))
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_emailReapeat"), ex.Message); 
                    result.result = ActionResultType.error;
                    return Json(result);
                }
                if (ex is MobileReapeatException && !string.IsNullOrWhiteSpace(mobile))
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_mobileReapeat"), ex.Message); 
                    result.result = ActionResultType.error;
                    return Json(result);
                }
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }
        #endregion

        #endregion

        #region 密级管理
        /// <summary>
        /// Page for managing security levels. It needs a signed-in caller and tags the view with
        /// the organization-management function.
        /// </summary>
        public ActionResult SecLevelManager()
        {
            WebUtilities.ValidateSigned(this);
            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE;
            return View("SecLevelManager");
        }

        public ActionResult SecLevelPartialManager()
        {
            WebUtilities.ValidateSigned(this);
            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE;
            // isAdmin is 1 for the Admin role and 0 for every other role.
            if (WebUtilities.CurrentUserInfo.Role == UserRole.Admin)
            {
                ViewData["isAdmin"] = 1;
            }
            else
            {
                ViewData["isAdmin"] = 0;
            }

            long TopPersonalMaxFolderSize = 0;
            int PersonalMaxFolderSize = 0;
            InstanceConfigInfo instanceInfo;
            // A response of 0 is read as success. Any other response leaves the top size at 0.
            var responseMsg = WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceInfo);
            if (responseMsg == 0)
            {
                TopPersonalMaxFolderSize = instanceInfo.TopPersonalMaxFolderSize;
            }
            // A top size of zero or below falls back to 1024. Otherwise the top size is divided by
            // 1024 twice with integer division. Example: 2147483648 gives 2048, and 1048575 gives
            // 0.
            if (TopPersonalMaxFolderSize <= 0)
            {
                PersonalMaxFolderSize = 1024;
            }
            else
            {
                PersonalMaxFolderSize = (int)(TopPersonalMaxFolderSize / 1024 / 1024);
            }
            ViewData["PersonalMaxFolderSize"] = PersonalMaxFolderSize;

            var model = new UserSecLevelViewModel();
            return PartialView("SecLevelPartialManager", model);
        }

        /// <summary>
        /// Sets one security level for all listed users. Any exception becomes an error message.
        /// </summary>
        public JsonResult SetSecLevel(SecLevelDto info)
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            var result = new ActionResultModel();
            try
            {
                var currenUserId = WebUtilities.CurrentUserInfo.ID;
                // Empty entries are dropped, so "a,,b," yields only a and b.
                var userIds = info.UserIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                OrgServiceFactory.UserService.UpdateSecLevel(currenUserId, userIds.ToList(), info.SecLevel);
                result.result = ActionResultType.succeed;
                result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
            }
            catch (Exception e)
            {
                result.result = ActionResultType.error;
                result.message = e.Message;
            }
            return Json(result);
        }

        #endregion

        #region 个人管理
        public ActionResult PersonalStrategy()
        {
            WebUtilities.ValidateSigned(this);
            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE;
            return View("PersonalStrategy");
        }

        /// <summary>
        /// Partial view for personal library strategy. The folder size limit shown is fixed at 1000
        /// here and is not read from configuration.
        /// </summary>
        public ActionResult PersonalLibraryStrategy()
        {
            WebUtilities.ValidateSigned(this);
            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE;
            if (WebUtilities.CurrentUserInfo.Role == UserRole.Admin)
            {
                ViewData["isAdmin"] = 1;
            }
            else
            {
                ViewData["isAdmin"] = 0;
            }

            ViewData["PersonalMaxFolderSize"] = 1000;
            string text = WebUtilities.CurrentUserSR.GetString("open");
            string text2 = WebUtilities.CurrentUserSR.GetString("close");
            // The option "0" is labelled with the close text and "1" with the open text. The same
            // list fills both SecLevelNames and the SelectList.
            List<SelectListItem> secLevels = new List<SelectListItem>
            {
                new SelectListItem() { Value = "0", Text = text2 },
                new SelectListItem() { Value = "1", Text = text }
            };

            var model = new UserPersonalViewModel();
            model.SecLevelNames = secLevels;
            model.list = new SelectList(secLevels, "Value", "Text");

            return PartialView("PersonalLibraryStrategy", model);
        }

        /// <summary>
        /// Applies a share strategy of the given Type to all listed users. Success is judged by the
        /// returned status code, not by an exception.
        /// </summary>
        public JsonResult SetShare(ShareDto info)
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            var result = new ActionResultModel();
            try
            {
                var currenUserId = WebUtilities.CurrentUserInfo.ID;
                var userIds = info.userIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int responseMsg = WebUtilities.UserService.SetUserInfoStrategy(currenUserId, userIds, info.Type, info.Share);
                if (responseMsg == (int)EntityInfoServiceStatus.Success)
                {
                    result.result = ActionResultType.succeed;
                    result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
                    // The system log receives the request together with a copy whose Share holds
                    // the other state. Enable is logged as Disable; Disable or any other value is
                    // logged as Enable.
                    ShareDto shareDto = new ShareDto()
                    {
                        Type = info.Type,
                        Share = info.Share == (int)ShareFolderEnum.Enable ? (int)ShareFolderEnum.Disable : (int)ShareFolderEnum.Enable
                    };
                    WebsiteUtility.Instance.LogManagement.InsertSystemLog(WebUtilities.CurrentUserInfo.IdentityId, SystemLogOptModuelEnum.Others, SystemLogOptTypeEnum.Update, shareDto, info);

                }
                else
                {
                    // A non-success status code is reported with the generic Abnormality text, not
                    // the service's code.
                    result.result = ActionResultType.error;
                    result.message = WebUtilities.CurrentUserSR.GetString("Abnormality");
                }
            }
            catch (Exception ie)
            {
                result.result = ActionResultType.error;
                result.message = ie.Message;
            }
            return Json(result);
        }

        /// <summary>
        /// Works like SetShare for the outgoing setting. The same ShareFolderEnum values flip
        /// OutGoing for the log entry, and the same status check applies.
        /// </summary>
        public JsonResult SetOutgoning(OutGoingDto info)
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            var result = new ActionResultModel();
            try
            {
                var currenUserId = WebUtilities.CurrentUserInfo.ID;
                var userIds = info.UserIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int responseMsg = WebUtilities.UserService.SetUserInfoStrategy(currenUserId, userIds, info.Type, info.OutGoing);
                if (responseMsg == (int)EntityInfoServiceStatus.Success)
                {
                    result.result = ActionResultType.succeed;
                    result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
                    // As in SetShare, any OutGoing value other than Enable is logged as Enable.
                    OutGoingDto outGoingDto = new OutGoingDto()
                    {
                        Type = info.Type,
                        OutGoing = info.OutGoing == (int)ShareFolderEnum.Enable ? (int)ShareFolderEnum.Disable : (int)ShareFolderEnum.Enable
                    };
                    WebsiteUtility.Instance.LogManagement.InsertSystemLog(WebUtilities.CurrentUserInfo.IdentityId, SystemLogOptModuelEnum.Others, SystemLogOptTypeEnum.Update, outGoingDto, info);
                }
                else
                {
                    result.result = ActionResultType.error;
                    result.message = WebUtilities.CurrentUserSR.GetString("Abnormality");
                }
            }
            catch (Exception ie)
            {
                result.result = ActionResultType.error;
                result.message = ie.Message;
            }
            return Json(result);
        }
        #endregion

    }
}
