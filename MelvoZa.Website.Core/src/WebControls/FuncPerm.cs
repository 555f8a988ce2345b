/*
 * Serves a function-permission page. Handlers read fields from the posted form and call the
 * system-management service through WebsiteUtility with the current user token. Each writes its
 * output into the shared result dictionary under fixed keys. Private helpers turn the returned
 * function, user-grant, group-grant and role lists into string-keyed dictionaries, passing
 * function names through SR.GetString. Function lists are filtered to entries where
 * CheckFuncLicense returns 0. Multi-item requests carry ids as newline-, '$'- or '|'-separated
 * text, and most write handlers report status in result["result"], using 2 for missing input and
 * -1 when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelvoZa.PermCtrl.OrgPerm;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using System.IO;
using MelvoZa.Package.Log;
using MelvoZa.PermCtrl.FuncPerm;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Methods taking a result dictionary fill it in place. GetGroupPerms, GetUserPerms and
    /// GetFuncPerms return their lists directly instead.
    /// </summary>
    public class FuncPerm : RichClientControl
    {
        /// <summary>
        /// Merges the user and group grants of one function into a single member list, in the shape
        /// built by GetMembersFunctionDic.
        /// </summary>
        protected void LoadMembers(Dictionary<string, object> result)
        {
            string strId = Context.Request.Form["strFuncId"];
            if (string.IsNullOrEmpty(strId))
            {
                // A missing or empty id stores null here rather than an empty list, so the client
                // must handle both.
                result["Members"] = null;
                return;
            }

            List<IEDoc2UserFunction> lstUserFunction;
            // The id is parsed once per service call. A non-numeric strFuncId makes int.Parse
            // throw out of this handler, since it has no try block.
            WebsiteUtility.Instance.SystemManagement.GetUserFunctionByFuncId(WebsiteUtility.CurrentUserToken, int.Parse(strId), out lstUserFunction);
            List<IEDoc2GroupFunction> lstGroupFunc;
            WebsiteUtility.Instance.SystemManagement.GetGroupFuncitonByFuncId(WebsiteUtility.CurrentUserToken, int.Parse(strId), out lstGroupFunc);
            result["Members"] = GetMembersFunctionDic(lstUserFunction, lstGroupFunc);
        }

        /// <summary>
        /// Lists the user grants of the function in strFuncId, each shaped by GetUserFunctionDic
        /// with permType "user". Null dictionaries are not added.
        /// </summary>
        protected void LoadUserPerm(Dictionary<string, object> result)
        {
            string strId = Context.Request.Form["strFuncId"];
            List<IEDoc2UserFunction> lstUserFunction;
            List<Dictionary<string, object>> lstResult = new List<Dictionary<string, object>>();

            WebsiteUtility.Instance.SystemManagement.GetUserFunctionByFuncId(WebsiteUtility.CurrentUserToken, int.Parse(strId), out lstUserFunction);

            foreach (IEDoc2UserFunction userFunc in lstUserFunction)
            {
                Dictionary<string, object> dic = GetUserFunctionDic(userFunc);
                if (dic != null)
                {
                    lstResult.Add(dic);
                }
            }

            result["userPerms"] = lstResult;
        }

        /// <summary>
        /// Group counterpart of LoadUserPerm, writing groupPerms. A missing id sets result to 2 and
        /// a failed parse or service call sets -1; in both cases groupPerms is not written.
        /// </summary>
        protected void LoadGroupPerm(Dictionary<string, object> result)
        {
            try
            {
                string strId = Context.Request.Form["strFuncId"];
                if (strId == null || strId.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }

                List<IEDoc2GroupFunction> lstGroupFunc;
                List<Dictionary<string, object>> lstResult = new List<Dictionary<string, object>>();

                WebsiteUtility.Instance.SystemManagement.GetGroupFuncitonByFuncId(WebsiteUtility.CurrentUserToken, int.Parse(strId), out lstGroupFunc);

                foreach (IEDoc2GroupFunction groupFunc in lstGroupFunc)
                {
                    Dictionary<string, object> dic = GetGroupFunctionDic(groupFunc);
                    if (dic != null)
                    {
                        lstResult.Add(dic);
                    }
                }

                result["groupPerms"] = lstResult;
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        protected void DeleteFuncPerm(Dictionary<string, object> result)
        {
            try
            {
                // This handler reads the form field strgFuncId, not strFuncId as the other
                // handlers do, so the client must post under that name.
                string strId = Context.Request.Form["strgFuncId"];
                if (strId == null || strId.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }

                string[] strIds = strId.Split('\n');

                int ret = 0;
                // Index 0 is skipped, so the client must start the text with a newline. For
                // example, "\n5\n9" splits into "", "5", "9" and deletes functions 5 and 9.
                for (int i = 1; i < strIds.Length; i++)
                {
                    ret += WebsiteUtility.Instance.SystemManagement.DeleteFunction(WebsiteUtility.CurrentUserToken, int.Parse(strIds[i]));
                }

                // The result is the sum of the codes returned by DeleteFunction. An exception,
                // including a non-numeric id, sets the result to 1 in this handler.
                result["result"] = ret;
            }
            catch (Exception)
            {
                result["result"] = 1;
            }

        }

        /// <summary>
        /// Removes single group grants given as two parallel newline lists, pairing the i-th
        /// function id with the i-th group id.
        /// </summary>
        protected void DeleteGroupPerm(Dictionary<string, object> result)
        {
            try
            {
                string strFuncId = Context.Request.Form["strFuncId"];
                string strGroupId = Context.Request.Form["strGroupId"];

                if (strFuncId == null || strFuncId.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }
                if (strGroupId == null || strGroupId.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }

                string[] strFuncIds = strFuncId.Split('\n');
                string[] strGroupIds = strGroupId.Split('\n');

                int ret = 0;
                // The loop bound comes from the function list alone, so the group list needs at
                // least as many entries. With "\n3\n4" and "\n10\n11", the pairs (3,10) and (4,11)
                // are deleted; a shorter group list throws and gives -1.
                for (int i = 1; i < strFuncIds.Length; i++)
                {
                    ret += WebsiteUtility.Instance.SystemManagement.DeleteGroupFunction(WebsiteUtility.CurrentUserToken, int.Parse(strFuncIds[i]), int.Parse(strGroupIds[i]));
                }

                result["result"] = ret;
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// User counterpart of DeleteGroupPerm. It uses the same parallel newline lists with an
        /// empty leading entry, pairing the i-th function id with the i-th user id.
        /// </summary>
        protected void DeleteUserPerm(Dictionary<string, object> result)
        {
            try
            {
                string strFuncId = Context.Request.Form["strFuncId"];
                string strUserId = Context.Request.Form["strUserId"];

                if (strFuncId == null || strFuncId.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }
                if (strUserId == null || strUserId.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }

                string[] strFuncIds = strFuncId.Split('\n');
                string[] strUserIds = strUserId.Split('\n');

                int ret = 0;
                // As in DeleteGroupPerm, entry 0 of both lists is ignored and a user list shorter
                // than the function list ends in the catch with -1.
                for (int i = 1; i < strFuncIds.Length; i++)
                {
                    ret += WebsiteUtility.Instance.SystemManagement.DeleteUserFunction(WebsiteUtility.CurrentUserToken, int.Parse(strFuncIds[i]), int.Parse(strUserIds[i]));
                }

                result["result"] = ret;
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// Deletes mixed grants from three parallel newline lists. For each index, permTypes
        /// decides whether the id in userOrGroupIds is a user or a group.
        /// </summary>
        protected void DeleteMembers(Dictionary<string, object> result)
        {
            try
            {
                string strFuncIds = Context.Request.Form["funcIds"];
                string strPermTypes = Context.Request.Form["permTypes"];
                string strUserOrGroupIds = Context.Request.Form["userOrGroupIds"];

                if (string.IsNullOrEmpty(strFuncIds))
                {
                    result["result"] = 2;
                    return;
                }
                if (string.IsNullOrEmpty(strUserOrGroupIds))
                {
                    result["result"] = 2;
                    return;
                }
                if (string.IsNullOrEmpty(strPermTypes))
                {
                    result["result"] = 2;
                    return;
                }

                string[] funcIds = strFuncIds.Split('\n');
                string[] userOrGroupIds = strUserOrGroupIds.Split('\n');
                string[] permTypes = strPermTypes.Split('\n');

                int ret = 0;
                for (int i = 1; i < funcIds.Length; i++)
                {
                    // The parsed type is compared with GetHashCode of the MemberType value, the
                    // same code GetMembersFunctionDic sends out as memberType. An entry matching
                    // neither type is skipped without changing ret.
                    if (int.Parse(permTypes[i]) == MemberType.User.GetHashCode())
                    {
                        ret += WebsiteUtility.Instance.SystemManagement.DeleteUserFunction(WebsiteUtility.CurrentUserToken, int.Parse(funcIds[i]), int.Parse(userOrGroupIds[i]));
                    }
                    else if (int.Parse(permTypes[i]) == MemberType.Group.GetHashCode())
                    {
                        ret += WebsiteUtility.Instance.SystemManagement.DeleteGroupFunction(WebsiteUtility.CurrentUserToken, int.Parse(funcIds[i]), int.Parse(userOrGroupIds[i]));
                    }
                }

                result["result"] = ret;
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// For each listed member, this calls the by-user-id or by-group-id delete, so only member
        /// ids and types are posted and no function ids.
        /// </summary>
        protected void DeleteMembersPerm(Dictionary<string, object> result)
        {
            try
            {
                string strMemberIds = Context.Request.Form["memberIds"];
                string strTypes = Context.Request.Form["memberTypes"];
                if (string.IsNullOrEmpty(strMemberIds) || string.IsNullOrEmpty(strTypes))
                {
                    result["result"] = 2;
                    return;
                }

                string[] memberIds = strMemberIds.Split('\n');
                string[] memberTypes = strTypes.Split('\n');

                int ret = 0;
                // Entry 0 of each list is skipped here too. For example, memberIds "\n8" with
                // memberTypes "\n" plus the User code affects member 8.
                for (int i = 1; i < memberIds.Length; i++)
                {
                    if (int.Parse(memberTypes[i]) == MemberType.User.GetHashCode())
                    {
                        ret += WebsiteUtility.Instance.SystemManagement.DeleteUserFunctionByUserId(WebsiteUtility.CurrentUserToken, int.Parse(memberIds[i]));
                    }
                    if (int.Parse(memberTypes[i]) == MemberType.Group.GetHashCode())
                    {
                        ret += WebsiteUtility.Instance.SystemManagement.DeleteGroupFunctionByGroupId(WebsiteUtility.CurrentUserToken, int.Parse(memberIds[i]));
                    }
                }

                // Unlike the other delete handlers, the summed codes are folded to 0 when the sum
                // is 0 and to 1 otherwise.
                if (ret == 0)
                {
                    result["result"] = 0;
                }
                else
                {
                    result["result"] = 1;
                }
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        protected void GetPermRoles(Dictionary<string, object> result)
        {
            List<EDoc2PermRole> lstRoles;
            WebsiteUtility.Instance.SystemManagement.GetPermRoleList(WebsiteUtility.CurrentUserToken, out lstRoles);

            // Role fields are renamed to memberId, memberName and memberType. A null or empty role
            // list stores null under permRoles.
            result["permRoles"] = ChangePermRoleListToDictionary(lstRoles);
        }

        protected void GetFunctionByMember(Dictionary<string, object> result)
        {
            string strMemberId = Context.Request.Form["memberId"];
            string strMemberType = Context.Request.Form["memberType"];
            // The literal text undefined counts as missing, and then nothing at all is written to
            // result.
            if (string.IsNullOrEmpty(strMemberId) || string.IsNullOrEmpty(strMemberType) || strMemberId == "undefined" || strMemberType == "undefined")
            {
                return;
            }

            int memberType = int.Parse(strMemberType);
            // User members write the key userFunction (singular) and group members write
            // groupFunctions (plural). A type matching neither writes nothing.
            if (memberType == MemberType.User.GetHashCode())
            {
                List<IEDoc2UserFunction> lstUserFunc;
                WebsiteUtility.Instance.SystemManagement.GetUserFunctionByUserId(WebsiteUtility.CurrentUserToken, int.Parse(strMemberId), out lstUserFunc);
                result["userFunction"] = ChangeUserFunctionListToDictionary(lstUserFunc);
            }
            else if (memberType == MemberType.Group.GetHashCode())
            {
                List<IEDoc2GroupFunction> lstGroupFunc;
                WebsiteUtility.Instance.SystemManagement.GetGroupFunctionByGroupId(WebsiteUtility.CurrentUserToken, int.Parse(strMemberId), out lstGroupFunc);
                result["groupFunctions"] = ChangeGroupFunctionListToDictionary(lstGroupFunc);
            }
        }

        protected void GetAllFunctions(Dictionary<string, object> result)
        {
            List<IEDoc2Function> lstFunction;
            WebsiteUtility.Instance.SystemManagement.GetFunctionAll(WebsiteUtility.CurrentUserToken, out lstFunction);
            // Stores the licensed functions with capitalised keys FuncId, FuncName and FuncRemark,
            // or null when the service returns no functions.
            result["functions"] = ChangeFunctionListToDictionary(lstFunction);
        }

        /// <summary>
        /// Returns every group grant the service reports, not tied to one function, in the same row
        /// shape LoadGroupPerm uses.
        /// </summary>
        protected List<Dictionary<string, object>> GetGroupPerms()
        {
            List<IEDoc2GroupFunction> lstGroupFunc;
            List<Dictionary<string, object>> lstResult = new List<Dictionary<string, object>>();

            WebsiteUtility.Instance.SystemManagement.GetGroupFunctionAll(WebsiteUtility.CurrentUserToken, out lstGroupFunc);

            foreach (IEDoc2GroupFunction groupFunc in lstGroupFunc)
            {
                Dictionary<string, object> dic = GetGroupFunctionDic(groupFunc);
                if (dic != null)
                {
                    lstResult.Add(dic);
                }
            }

            return lstResult;
        }

        /// <summary>
        /// User counterpart of GetGroupPerms, with rows from GetUserFunctionDic tagged permType
        /// "user".
        /// </summary>
        protected List<Dictionary<string, object>> GetUserPerms()
        {
            List<IEDoc2UserFunction> lstUserFunc;
            List<Dictionary<string, object>> lstResult = new List<Dictionary<string, object>>();

            WebsiteUtility.Instance.SystemManagement.GetUserFunctionAll(WebsiteUtility.CurrentUserToken, out lstUserFunc);

            foreach (IEDoc2UserFunction userFunc in lstUserFunc)
            {
                Dictionary<string, object> dic = GetUserFunctionDic(userFunc);
                if (dic != null)
                {
                    lstResult.Add(dic);
                }
            }

            return lstResult;
        }

        /// <summary>
        /// Keeps functions whose license check returns 0, like ChangeFunctionListToDictionary, but
        /// uses lowercase keys from GetFunctionDic and yields an empty list, not null, when none
        /// qualify.
        /// </summary>
        protected List<Dictionary<string, object>> GetFuncPerms()
        {
            List<Dictionary<string, object>> lstResult = new List<Dictionary<string, object>>();
            List<IEDoc2Function> lstFunction;
            WebsiteUtility.Instance.SystemManagement.GetFunctionAll(WebsiteUtility.CurrentUserToken, out lstFunction);

            foreach (IEDoc2Function function in lstFunction)
            {
                if (CheckFuncLicense(function.FuncId) == 0)
                {
                    Dictionary<string, object> functionDic = GetFunctionDic(function);
                    if (functionDic != null)
                    {
                        lstResult.Add(functionDic);
                    }
                }
            }

            return lstResult;
        }

        protected void CreateFuncPerm(Dictionary<string, object> result)
        {
            string strFuncPerm = Context.Request.Form["funcPermData"];
            if (!string.IsNullOrEmpty(strFuncPerm))
            {
                // funcPermData is id|name|remark, so "12|Export|note" adds function 12 named
                // Export. Fewer than three parts or a non-numeric id throws before the try block
                // is reached.
                string[] infos = strFuncPerm.Split('|');
                int iFuncId = int.Parse(infos[0]);
                string funcName = infos[1], funcRemark = infos[2];
                try
                {
                    // An AddFunction return of 0 becomes result 0 and any other code becomes 1. An
                    // empty funcPermData leaves result unwritten.
                    if (WebsiteUtility.Instance.SystemManagement.AddFunction(WebsiteUtility.CurrentUserToken, iFuncId, funcName, funcRemark) == 0)
                    {
                        result["result"] = 0;
                    }
                    else
                    {
                        result["result"] = 1;
                    }
                }
                catch (Exception)
                {
                    result["result"] = -1;
                }
            }
        }

        protected void SaveFuncPerms(Dictionary<string, object> result)
        {
            string strFuncPerm = Context.Request.Form["funcPerms"];
            if (!string.IsNullOrEmpty(strFuncPerm))
            {
                // funcPerms holds '$'-separated entries of id|name|remark, each passed to
                // ChangeFunction. A failing entry does not stop the loop, so the result ends as
                // the code of the last failing entry, or 0 when all succeed.
                string[] funcInfos = strFuncPerm.Split('$');
                foreach (string func in funcInfos)
                {
                    string[] infos = func.Split('|');
                    int iFuncId = int.Parse(infos[0]);
                    string funcName = infos[1], funcRemark = infos[2];
                    try
                    {
                        if (WebsiteUtility.Instance.SystemManagement.ChangeFunction(WebsiteUtility.CurrentUserToken, iFuncId, funcName, funcRemark) == 0)
                        {
                            // A success writes 0 only when no earlier function has written a
                            // result, so an earlier failure still reaches the client.
                            if (!result.ContainsKey("result"))
                            {
                                result["result"] = 0;
                            }
                        }
                        else
                        {
                            result["result"] = 1;
                        }
                    }
                    catch (Exception)
                    {
                        result["result"] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates one member's permission value on several functions. Any empty form field
        /// returns without writing result, and state is only checked for presence.
        /// </summary>
        protected void SaveMemberFuncPerm(Dictionary<string, object> result)
        {
            try
            {
                string strMemberId = Context.Request.Form["memberId"];
                string strMemberType = Context.Request.Form["memberType"];
                string state = Context.Request.Form["state"];
                string strFuncPerms = Context.Request.Form["funcPerms"];
                if (string.IsNullOrEmpty(strMemberId) || string.IsNullOrEmpty(strMemberType) || string.IsNullOrEmpty(state) || string.IsNullOrEmpty(strFuncPerms))
                    return;

                // funcPerms is "funcId,permData$" repeated with a trailing '$'.
                string[] funcPerms = strFuncPerms.Split('$');
                int ret = 0;

                // Log files go under _funcLog in the application base directory, written through
                // DailyTextFileLog.
                string logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "_funcLog/");

                ILog log = new DailyTextFileLog(logPath);

                BasicInfo operaUser = WebsiteUtility.CurrentUser;
                // These flags limit logging to the first newly added grant per request and member
                // kind. For example, adding one member to five new functions writes one log line.
                bool bIsUserlog = true;
                bool bIsGroupLog = true;

                // The loop stops one short of the split length, skipping the empty piece after the
                // trailing '$'. For example, "3,1$7,0$" sets function 3 to 1 and function 7 to 0.
                for (int i = 0; i < funcPerms.Length - 1; i++)
                {
                    int funcId = int.Parse(funcPerms[i].Split(',')[0].Trim());
                    int permData = int.Parse(funcPerms[i].Split(',')[1].Trim());
                    if (int.Parse(strMemberType) == MemberType.User.GetHashCode())
                    {
                        bool exist = false;
                        // An existing grant is changed in place. Otherwise it is added, and only
                        // adds are logged.
                        WebsiteUtility.Instance.SystemManagement.IsExistsUserFunction(funcId, int.Parse(strMemberId), ref exist);
                        if (exist)
                        {
                            ret += WebsiteUtility.Instance.SystemManagement.ChangeUserFunction(WebsiteUtility.CurrentUserToken, funcId, int.Parse(strMemberId), permData);
                        }
                        else
                        {
                            ret += WebsiteUtility.Instance.SystemManagement.AddUserFunction(WebsiteUtility.CurrentUserToken, funcId, int.Parse(strMemberId), permData);
                            if (bIsUserlog)
                            {
                                string userName = "";
                                string account = "";
                                int userId = 0;
                                // The member's name is looked up for the log text. A failed parse
                                // or a null lookup leaves the name empty rather than stopping the
                                // save.
                                if (int.TryParse(strMemberId, out userId))
                                {
                                    BasicInfo userInfo = OrgServiceFactory.UserService.GetBasicInfo(userId);
                                    if (userInfo != null)
                                    {
                                        userName = userInfo.Name;
                                        account = userInfo.Account;
                                    }
                                }

                                log.Info(operaUser.Account + "(" + operaUser.Name + ")" + "添加用户<" + userName + ">进入功能权限模块。");
                                bIsUserlog = false;
                            }
                        }
                    }
                    // This is a separate if rather than an else, but a member type can match at
                    // most one of User and Group.
                    if (int.Parse(strMemberType) == MemberType.Group.GetHashCode())
                    {
                        bool exist = false;
                        WebsiteUtility.Instance.SystemManagement.IsExistsGroupFunction(funcId, int.Parse(strMemberId), ref exist);
                        if (exist)
                        {
                            ret += WebsiteUtility.Instance.SystemManagement.ChangeGroupFunction(WebsiteUtility.CurrentUserToken, funcId, int.Parse(strMemberId), permData);
                        }
                        else
                        {
                            ret += WebsiteUtility.Instance.SystemManagement.AddGroupFunction(WebsiteUtility.CurrentUserToken, funcId, int.Parse(strMemberId), permData);
                            if (bIsGroupLog)
                            {
                                GroupInfo group;
                                // The group name used in the log line comes from the organisation
                                // service, looked up by the same member id.
                                WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupById(WebsiteUtility.CurrentUserToken,
                                    int.Parse(strMemberId), out group);
                                // As in the user branch, this line names the operating user and
                                // the group from the lookup.
                                log.Info(operaUser.Account + "(" + operaUser.Name + ")" + "添加用户组<" + group.Name + ">进入功能权限模块。");
                                bIsGroupLog = false;
                            }
                        }
                    }
                }

                // The summed codes from the change and add calls are folded to 0 when the sum is 0
                // and to 1 otherwise.
                if (ret == 0)
                {
                    result["result"] = 0;
                }
                else
                {
                    result["result"] = 1;
                }
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// Uses capitalised keys. Returns null for a null or empty input, but an empty list when
        /// every function fails the license check.
        /// </summary>
        private List<Dictionary<string, object>> ChangeFunctionListToDictionary(List<IEDoc2Function> lstFunction)
        {
            List<Dictionary<string, object>> lstFunctionDic = null;
            if (lstFunction == null || lstFunction.Count == 0)
            {
                return null;
            }

            lstFunctionDic = new List<Dictionary<string, object>>();
            foreach (IEDoc2Function function in lstFunction)
            {
                if (CheckFuncLicense(function.FuncId) == 0)
                {
                    Dictionary<string, object> functionDic = new Dictionary<string, object>();
                    functionDic.Add("FuncId", function.FuncId);
                    functionDic.Add("FuncName", SR.GetString(function.FuncName));
                    functionDic.Add("FuncRemark", function.FuncRemark);

                    lstFunctionDic.Add(functionDic);
                }
            }

            return lstFunctionDic;
        }

        /// <summary>
        /// Builds the rows stored under userFunction by GetFunctionByMember, with capitalised keys.
        /// Returns null for a null or empty input.
        /// </summary>
        private List<Dictionary<string, object>> ChangeUserFunctionListToDictionary(List<IEDoc2UserFunction> lstUserFunc)
        {
            List<Dictionary<string, object>> lstUserFuncDic = null;
            if (lstUserFunc == null || lstUserFunc.Count == 0)
            {
                return null;
            }

            lstUserFuncDic = new List<Dictionary<string, object>>();
            foreach (IEDoc2UserFunction userFunc in lstUserFunc)
            {
                Dictionary<string, object> userFunctionDic = new Dictionary<string, object>();
                userFunctionDic.Add("FuncId", userFunc.FuncId);
                userFunctionDic.Add("FuncName", SR.GetString(userFunc.FuncName));
                userFunctionDic.Add("UserId", userFunc.UserId);
                userFunctionDic.Add("UserName", userFunc.UserName);
                userFunctionDic.Add("PermData", userFunc.PermData);

                lstUserFuncDic.Add(userFunctionDic);
            }

            return lstUserFuncDic;
        }

        /// <summary>
        /// Group counterpart of ChangeUserFunctionListToDictionary, used for groupFunctions in
        /// GetFunctionByMember.
        /// </summary>
        private List<Dictionary<string, object>> ChangeGroupFunctionListToDictionary(List<IEDoc2GroupFunction> lstGroupFunc)
        {
            List<Dictionary<string, object>> lstGroupFuncDic = null;
            if (lstGroupFunc == null || lstGroupFunc.Count == 0)
            {
                return null;
            }

            lstGroupFuncDic = new List<Dictionary<string, object>>();
            foreach (IEDoc2GroupFunction groupFunc in lstGroupFunc)
            {
                Dictionary<string, object> groupFunctionDic = new Dictionary<string, object>();
                groupFunctionDic.Add("FuncId", groupFunc.FuncId);
                groupFunctionDic.Add("FuncName", SR.GetString(groupFunc.FuncName));
                groupFunctionDic.Add("GroupId", groupFunc.GroupId);
                groupFunctionDic.Add("GroupName", groupFunc.GroupName);
                groupFunctionDic.Add("PermData", groupFunc.PermData);

                lstGroupFuncDic.Add(groupFunctionDic);
            }

            return lstGroupFuncDic;
        }

        private List<Dictionary<string, object>> ChangePermRoleListToDictionary(List<EDoc2PermRole> lstRoles)
        {
            List<Dictionary<string, object>> lstRolesDic = null;
            if (lstRoles == null || lstRoles.Count == 0)
            {
                return null;
            }

            lstRolesDic = new List<Dictionary<string, object>>();
            foreach (EDoc2PermRole role in lstRoles)
            {
                Dictionary<string, object> roleDic = new Dictionary<string, object>();
                roleDic.Add("memberId", role.RoleId);
                roleDic.Add("memberName", role.RoleName);
                roleDic.Add("memberType", role.RoleType);

                lstRolesDic.Add(roleDic);
            }

            return lstRolesDic;
        }

        /// <summary>
        /// Returns null only for a null input. The permType "user" lets a client tell these rows
        /// from GetGroupFunctionDic rows.
        /// </summary>
        private Dictionary<string, object> GetUserFunctionDic(IEDoc2UserFunction function)
        {
            Dictionary<string, object> result = null;
            if (function != null)
            {
                result = new Dictionary<string, object>();
                result["funcId"] = function.FuncId;
                result["funcName"] = SR.GetString(function.FuncName);
                result["userName"] = function.UserName;
                result["userId"] = function.UserId;
                result["permData"] = function.PermData;
                result["permType"] = "user";
            }

            return result;
        }

        /// <summary>
        /// Users are listed first, then groups, and memberType carries the MemberType code that
        /// DeleteMembers compares against. Either list may be null; the result is an empty list,
        /// not null, when both are empty.
        /// </summary>
        private List<Dictionary<string, object>> GetMembersFunctionDic(List<IEDoc2UserFunction> lstUserFunc, List<IEDoc2GroupFunction> lstGroupFunc)
        {
            Dictionary<string, object> result = null;
            List<Dictionary<string, object>> members = new List<Dictionary<string, object>>();
            if (lstUserFunc != null && lstUserFunc.Count > 0)
            {
                foreach (IEDoc2UserFunction function in lstUserFunc)
                {
                    result = new Dictionary<string, object>();
                    result["funcId"] = function.FuncId;
                    result["funcName"] = SR.GetString(function.FuncName);
                    result["memberName"] = function.UserName;
                    result["memberId"] = function.UserId;
                    result["permData"] = function.PermData;
                    result["memberType"] = MemberType.User.GetHashCode();

                    members.Add(result);
                }
            }
            if (lstGroupFunc != null && lstGroupFunc.Count > 0)
            {
                foreach (IEDoc2GroupFunction function in lstGroupFunc)
                {
                    result = new Dictionary<string, object>();
                    result["funcId"] = function.FuncId;
                    result["funcName"] = SR.GetString(function.FuncName);
                    result["memberName"] = function.GroupName;
                    result["memberId"] = function.GroupId;
                    result["permData"] = function.PermData;
                    result["memberType"] = MemberType.Group.GetHashCode();

                    members.Add(result);
                }
            }

            return members;
        }

        /// <summary>
        /// Group counterpart of GetUserFunctionDic, tagged permType "group" and using groupName and
        /// groupId keys.
        /// </summary>
        private Dictionary<string, object> GetGroupFunctionDic(IEDoc2GroupFunction function)
        {
            Dictionary<string, object> result = null;
            if (function != null)
            {
                result = new Dictionary<string, object>();
                result["funcId"] = function.FuncId;
                result["funcName"] = SR.GetString(function.FuncName);
                result["groupName"] = function.GroupName;
                result["groupId"] = function.GroupId;
                result["permData"] = function.PermData;
                result["permType"] = "group";
            }

            return result;
        }

        /// <summary>
        /// Lowercase-key counterpart of the rows in ChangeFunctionListToDictionary. Returns null
        /// only for a null input.
        /// </summary>
        private Dictionary<string, object> GetFunctionDic(IEDoc2Function function)
        {
            Dictionary<string, object> result = null;
            if (function != null)
            {
                result = new Dictionary<string, object>();
                result["funcId"] = function.FuncId;
                result["funcName"] = SR.GetString(function.FuncName);
                result["funcRemark"] = function.FuncRemark;
            }

            return result;
        }

        /// <summary>
        /// Callers keep a function only when this returns 0 from LicenseManager.CheckFuncLicense;
        /// any other value drops it from every function list built here.
        /// </summary>
        private int CheckFuncLicense(int funcId)
        {
            int ret = LicenseManager.CheckFuncLicense(funcId);
            return ret;
        }
    }
}
