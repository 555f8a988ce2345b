/*
 * Handles the organisation-management requests for user groups, positions, department moves and
 * user state in the partial OrgnizationManager control. Each protected handler reads its
 * parameters from the posted form (or PageHelper.GetRequestValue), parses ids with int.TryParse,
 * calls WebsiteUtility.Instance.OrgnizationManagement or OrgServiceFactory, and writes the outcome
 * into the caller's result dictionary, mostly as a status code under "result" where 0 means
 * success. When a required id fails to parse, most handlers return at once and leave result
 * untouched. After a successful change, several handlers reload the affected member list and
 * return it so the client can redraw it. The private permission helpers turn permission records
 * into user dictionaries and stamp Permission and PermissionName onto member dictionaries passed
 * in by ref.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Web;

using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.FileAgent;

namespace MelvoZa.Website.WebControls
{
    public partial class OrgnizationManager : RichClientControl
    {
        /// <summary>
        /// 获取指定用户加入的用户组
        /// </summary>
        protected void GetUserGroupByUserId(Dictionary<string, object> result)
        {
            int nUserId = 0;
            // If "userId" is missing or not an integer, the method returns without writing
            // anything, so the caller sees a result with no "result" key.
            if (!int.TryParse(Context.Request.Form["userId"], out nUserId))
                return;

            List<GroupInfo> groupInfoList;
            // The status code is stored under "result" whatever it is, but the group list is only
            // added when it is 0.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupsOfUser(nUserId, out groupInfoList);

            if (nRetVal == 0)
            {
                List<Dictionary<string, object>> userGroups = new List<Dictionary<string,object>>();
                foreach (GroupInfo groupInfo in groupInfoList)
                {
                    // Each group becomes a dictionary through GetUserGroupDict, so the client gets
                    // one entry per group the user belongs to, in the order the service returns
                    // them.
                    Dictionary<string, object> userGroupDict = GetUserGroupDict(groupInfo);
                    userGroups.Add(userGroupDict);
                }

                result["userGroups"] = userGroups;
            }

            result["result"] = nRetVal;
        }

        /// <summary>
        /// 获取顶级用户组
        /// </summary>
        protected void GetTopUserGroup(Dictionary<string, object> result)
        {
            // Unlike the handler above, this one gets no status code from the service, so it
            // derives one itself.
            IList<GroupInfo> groups = OrgServiceFactory.GroupService.GetGroups();
            // Both a null and an empty group list count as failure: the response then carries
            // result 501 and no "userGroups" key.
            if (groups != null && groups.Count>0)
            {
                List<Dictionary<string, object>> userGroups = new List<Dictionary<string,object>>();
                foreach (GroupInfo groupInfo in groups)
                {
                    Dictionary<string, object> userGroupDict = GetUserGroupDict(groupInfo);
                    userGroups.Add(userGroupDict);
                }
                result["userGroups"] = userGroups;
                // Status 0 is written only when at least one group came back.
                result["result"] = 0;
            }
            else
            {
                result["result"] = 501;
            }
        }

        /// <summary>
        /// 向用户组中添加用户
        /// </summary>
        protected void AddUserToUserGroup(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string userGroupId = requestForm["userGroupId"];
            // userIds and childGroups are comma-separated id lists; parts that do not parse as int
            // are dropped, so "5,,x,7" becomes [5, 7] and an empty string gives an empty list.
            string userIds = requestForm["userIds"];
            string childGroups = requestForm["childGroups"];

            int nUserGroupId = 0;
            // A group id that is not an integer ends the request before the lists are parsed,
            // leaving result untouched.
            if (!int.TryParse(userGroupId, out nUserGroupId))
                return;

            string[] strUserIdArray = userIds.Split(',');
            string[] strChildGroupIdArray = childGroups.Split(',');

            List<int> nUserIdList = new List<int>();
            foreach (string strUserId in strUserIdArray)
            {
                int nUserId = 0;
                if (int.TryParse(strUserId, out nUserId))
                    nUserIdList.Add(nUserId);
            }

            List<int> nChildGroupIdList = new List<int>();
            foreach (string strChildGroupId in strChildGroupIdArray)
            {
                int nChildGroupId = 0;
                if (int.TryParse(strChildGroupId, out nChildGroupId))
                    nChildGroupIdList.Add(nChildGroupId);
            }

            // Both the users and the child groups to add are sent in one call, under the current
            // user's token.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.AddUsersIntoUserGroup(WebsiteUtility.CurrentUserToken, nUserGroupId, nUserIdList, nChildGroupIdList);
            if (nRetVal == 0)
            {
                // 返回用户组新的成员列表：
                List<Dictionary<string, object>> users = new List<Dictionary<string, object>>();

                List<UserInfo> childUserList;
                // nRetVal is reused: from here on it holds the status of the reload calls, not of
                // the add.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInUserGroup(nUserGroupId, out childUserList);
                if (nRetVal == 0)
                {
                    foreach (UserInfo userInfo in childUserList)
                    {
                        users.Add(ToUserDict(userInfo));
                    }
                }

                List<GroupInfo> childGroupList;
                // This second reload overwrites nRetVal again, so the final "result" is the
                // child-group reload status; a failed user reload followed by a successful group
                // reload still reports 0, with only groups in "users".
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUserGroups(WebsiteUtility.CurrentUserToken, nUserGroupId, out childGroupList);
                if (nRetVal == 0)
                {
                    foreach (GroupInfo groupInfo in childGroupList)
                    {
                        // Child groups are turned into member entries with GetMemberDict so they
                        // sit next to the user entries built by ToUserDict.
                        users.Add(GetMemberDict(groupInfo));
                    }
                }
                result["users"] = users;
            }

            // userGroupId is echoed even when the add failed, so the client knows which group the
            // status refers to.
            result["userGroupId"] = nUserGroupId;
            result["result"] = nRetVal;
        }

        /// <summary>
        /// 从用户组中移除用户
        /// </summary>
        protected void RemoveUserFromUserGroup(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string userGroupId = requestForm["userGroupId"];
            string userIds = requestForm["userIds"];
            string childGroups = requestForm["childGroups"];

            int nUserGroupId = 0;
            if (!int.TryParse(userGroupId, out nUserGroupId))
                return;

            // The same comma-splitting rule as in AddUserToUserGroup applies: parts that do not
            // parse as int are skipped.
            string[] strUserIdArray = userIds.Split(',');
            string[] strChildGroupIdArray = childGroups.Split(',');

            List<int> nUserIdList = new List<int>();
            foreach (string strUserId in strUserIdArray)
            {
                int nUserId = 0;
                if (int.TryParse(strUserId, out nUserId))
                    nUserIdList.Add(nUserId);
            }

            List<int> nChildGroupIdList = new List<int>();
            foreach (string strChildGroupId in strChildGroupIdArray)
            {
                int nChildGroupId = 0;
                if (int.TryParse(strChildGroupId, out nChildGroupId))
                    nChildGroupIdList.Add(nChildGroupId);
            }

            // One call removes the listed users and child groups from the group; the new member
            // list is built only when it returns 0.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.RemoveUsersFromUserGroup(WebsiteUtility.CurrentUserToken, nUserGroupId, nUserIdList, nChildGroupIdList);
            if (nRetVal == 0)
            {
                // 返回用户组新的成员列表：
                List<Dictionary<string, object>> users = new List<Dictionary<string, object>>();

                List<UserInfo> childUserList;
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInUserGroup(nUserGroupId, out childUserList);
                if (nRetVal == 0)
                {
                    foreach (UserInfo userInfo in childUserList)
                    {
                        // Users in this reload are built with GetUserDict, while
                        // AddUserToUserGroup uses ToUserDict for the same list.
                        users.Add(GetUserDict(userInfo));
                    }
                }

                List<GroupInfo> childGroupList;
                // As in AddUserToUserGroup, the final "result" is the status of this last reload,
                // not of the removal.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUserGroups(WebsiteUtility.CurrentUserToken, nUserGroupId, out childGroupList);
                if (nRetVal == 0)
                {
                    foreach (GroupInfo groupInfo in childGroupList)
                    {
                        users.Add(GetMemberDict(groupInfo));
                    }
                }

                result["users"] = users;
            }

            result["userGroupId"] = nUserGroupId;
            result["result"] = nRetVal;
        }


        /// <summary>
        /// 加载指定（组织结构树上）岗位
        /// </summary>
        protected void LoadPositionChildren(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strPositionId = requestForm["PositionId"];
            // loadType is a bit mask: 0x0001 loads the position itself, 0x0010 its child
            // positions, and 0x0020 its users and their permissions. For example loadType 49
            // (0x31) loads all three, while 16 loads only child positions.
            string strLoadType = requestForm["loadType"];

            int nPositionId = 0;
            if (!int.TryParse(strPositionId, out nPositionId))
                return;

            int nLoadType = 0;
            if (!int.TryParse(strLoadType, out nLoadType))
                return;

            // Stays 0 when no known bit is set, so a mask such as 0x0100 gives result 0 and only
            // "positionId".
            int nRetVal = 0;

            // 获取岗位信息：
            if ((nLoadType & 0x0001) > 0)
            {
                PositionInfo positionInfo;
                // On failure "position" is left out, but the status is still written; later blocks
                // may overwrite it.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(nPositionId, out positionInfo);
                if (nRetVal == 0)
                    result["position"] = GetPositionDict(positionInfo);
                result["result"] = nRetVal;
            }

            // 获取下级岗位
            if ((nLoadType & 0x0010) > 0)
            {
                List<PositionInfo> positionInfoList;
                // The current user's token is passed, so the service may apply that user's view of
                // the tree to the child list.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildPositions(nPositionId, WebsiteUtility.CurrentUserToken, out positionInfoList);
                if (nRetVal == 0)
                {
                    List<Dictionary<string, object>> childPositions = new List<Dictionary<string, object>>();
                    foreach (PositionInfo positionInfo in positionInfoList)
                    {
                        // The list from GetChildPositions can include the requested position
                        // itself; it is skipped so the node does not show up as its own child.
                        if(positionInfo.IdentityId != nPositionId)
                            childPositions.Add(GetPositionDict(positionInfo));
                    }
                    result["childPositions"] = childPositions;
                }
                result["result"] = nRetVal;
            }

            // 获取下级用户
            List<Dictionary<string, object>> users = new List<Dictionary<string, object>>();
            if ((nLoadType & 0x0020) > 0)
            {
                List<UserInfo> childUserInfoList;
                // GetChildUsersInPosition takes no token, unlike the child-position call above.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInPosition(nPositionId, out childUserInfoList);
                if (nRetVal == 0)
                {
                    users = new List<Dictionary<string, object>>();
                    foreach (UserInfo userInfo in childUserInfoList)
                    {
                        
                        users.Add(ToUserDict(userInfo));
                    }
                    result["users"] = users;
                }
                result["result"] = nRetVal;
            }
            // The permission step runs on the same 0x0020 bit as the user load and must follow it,
            // because GetPosPermByPosId writes Permission and PermissionName into the user
            // dictionaries already stored under "users".
            if ((nLoadType & 0x0020) > 0)
            {
                List<Dictionary<string, object>> permissions;
                // users is passed by ref and changed in place; since the same list object sits in
                // result["users"], the permission fields show up in the response without storing
                // it again.
                nRetVal = GetPosPermByPosId(nPositionId, out permissions, ref users);
                if (nRetVal == 0)
                {
                    result["permissions"] = permissions;
                }
                result["result"] = nRetVal;
            }

            result["positionId"] = nPositionId;
            // The final status is the status of the last block that ran, so an earlier failure can
            // be hidden by a later success.
            result["result"] = nRetVal;
        }

        /// <summary>
        /// 删除岗位
        /// </summary>
        protected void DeletePosition(Dictionary<string, object> result)
        {
            string strPositionId = Context.Request.Form["positionId"];
            int nPositionId = 0;
            if (!int.TryParse(strPositionId, out nPositionId))
                return;

            // The position id is echoed only on success; on failure the response carries just the
            // status code.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.DeletePosition(WebsiteUtility.CurrentUserToken, nPositionId);
            if (nRetVal == 0)
            {
                result["positionId"] = nPositionId;
            }

            result["result"] = nRetVal;
        }

        /// <summary>
        /// 新建岗位
        /// </summary>
        protected void InsertPosition(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strParentPositionId = requestForm["parentPositionId"];
            string strName = requestForm["name"];
            // Level is fixed at "0" rather than read from the form, so every new position is
            // created with level 0.
            string strLevel = "0";
            string strRemark = requestForm["remark"];

            int nParentPositionId = 0;
            // A parent id that is not an integer ends the request with result untouched; name and
            // remark go through as they are, null included.
            if (!int.TryParse(strParentPositionId, out nParentPositionId))
                return;

            int nLevel = 0;
            if (!int.TryParse(strLevel, out nLevel))
                return;

            // 调用BLL接口保存数据：
            int nPositionId;
            // CreatePosition returns the new position's id through nPositionId, which is then used
            // to read back the stored position.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.CreatePosition(WebsiteUtility.CurrentUserToken, nParentPositionId, strName, nLevel, strRemark, out nPositionId);

            result["result"] = nRetVal;
            if (nRetVal == 0)
            {
                //返回新插入的岗位：
                PositionInfo positionInfo;
                // The new position is read back from the service rather than built from the form
                // values, so the client gets the stored fields.
                WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(nPositionId, out positionInfo);
                result["position"] = GetPositionDict(positionInfo);
            }
        }

        /// <summary>
        /// 修改岗位
        /// </summary>
        protected void UpdatePosition(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strPositionId = requestForm["positionId"];
            string strName = requestForm["name"];
            // As in InsertPosition, the level is fixed at 0 rather than read from the form.
            string strLevel = "0";
            string strRemark = requestForm["remark"];
            // The form's "parentPositionId" is the new parent sent to ChangePosition; "parentId"
            // and "deptId" below are only used to build the fallback dictionary.
            string strNewParentId = requestForm["parentPositionId"];
            string strDeptId = requestForm["deptId"];
            string strParentId = requestForm["parentId"];
            // #表示&，传入后台的时候写库会自动转为&req;导致入库内容不一致
            if (!string.IsNullOrEmpty(strName))
            {
                // Every "#" is replaced, so a name such as "R#D" is stored as "R&D".
                strName = strName.Replace("#", "&");
            }
            int nPositionId = 0;
            if (!int.TryParse(strPositionId, out nPositionId))
                return;

            int nNewParentId = 0;
            if (!int.TryParse(strNewParentId, out nNewParentId))
                return;

            int nLevel = 0;
            if (!int.TryParse(strLevel, out nLevel))
                return;
            //部门id
            int nDeptId;
            // deptId and parentId are optional: a missing or non-numeric value becomes -1 instead
            // of ending the request.
            if (!int.TryParse(strDeptId, out nDeptId))
            {
                nDeptId = -1;
            }
            //上级id
            int nParentId;
            if (!int.TryParse(strParentId, out nParentId))
            {
                nParentId = -1;
            }

            // Name, level, remark and parent are changed in one call; the status is written before
            // the position is read back.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.ChangePosition(WebsiteUtility.CurrentUserToken, nPositionId, strName, nLevel, strRemark, nNewParentId);
            result["result"] = nRetVal;
            if (nRetVal == 0)
            {
                PositionInfo positionInfo;
                WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(nPositionId, out positionInfo);
                if (nRetVal == 0)
                {
                    result["position"] = GetPositionDict(positionInfo);
                }
                else
                {
                    // This fallback dictionary echoes the request values, with -1 for any deptId
                    // or parentId that did not parse and a null sortOrder.
                    Dictionary<string, object> positionDict = new Dictionary<string, object>();
                    positionDict["deptId"] = nDeptId;
                    positionDict["id"] = nPositionId;
                    positionDict["level"] = nLevel;
                    positionDict["name"] = strName;
                    positionDict["parentId"] = nParentId;
                    positionDict["remark"] = strRemark;
                    positionDict["sortOrder"] = null;
                    result["position"] = positionDict;
                }
            }
        }

        /// <summary>
        /// 修改岗位的上级岗位
        /// </summary>
        protected void UpdateParentPosition(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strPositionId = requestForm["positionId"];
            string strNewParentId = requestForm["newParentId"];
            // oldParentId is required and must parse, yet it is not sent to ChangeParentPosition;
            // it is only echoed back for the client.
            string strOldParentId = requestForm["oldParentId"];

            int nPositionId = 0;
            if (!int.TryParse(strPositionId, out nPositionId))
                return;

            int nNewParentId = 0;
            if (!int.TryParse(strNewParentId, out nNewParentId))
                return;

            int nOldParentId = 0;
            if (!int.TryParse(strOldParentId, out nOldParentId))
                return;

            // Only the new parent goes to the service; the response on success repeats all three
            // ids so the client can move the node from the old parent to the new one.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.ChangeParentPosition(WebsiteUtility.CurrentUserToken, nPositionId, nNewParentId);
            if (nRetVal == 0)
            {
                Dictionary<string, object> positionDict = new Dictionary<string, object>();
                positionDict["positionId"] = nPositionId;
                positionDict["newParentId"] = nNewParentId;
                positionDict["oldParentId"] = nOldParentId;
                result["position"] = positionDict;
            }

            result["result"] = nRetVal;
        }

        /// <summary>
        /// 修改岗位中的成员
        /// </summary>
        protected void UpdateUserInPosition(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            // The form keys here start with capitals ("PositionId", "NewUserIds", "OldUserIds"),
            // unlike the other position handlers.
            string strPositionId = requestForm["PositionId"];
            string strNewUserIds = requestForm["NewUserIds"];
            string strOldUserIds = requestForm["OldUserIds"];

            int nPositionId = 0;
            if (!(int.TryParse(strPositionId, out nPositionId)))
                return;

            char[] separators = new char[] { ',' };
            // Non-numeric parts of both lists are skipped, so "3,,4" gives [3, 4].
            string[] strNewUserArray = strNewUserIds.Split(separators);
            string[] strOldUserArray = strOldUserIds.Split(separators);

            List<int> nNewUserIdList = new List<int>();
            List<int> nOldUserIdList = new List<int>();
            int i=0, n=0;
            for (i=0, n=strNewUserArray.Length; i < n; i++)
            {
                int nUserId;
                if (int.TryParse(strNewUserArray[i], out nUserId))
                    nNewUserIdList.Add(nUserId);
            }
            for (i = 0, n = strOldUserArray.Length; i < n; i++)
            {
                int nUserId;
                if (int.TryParse(strOldUserArray[i], out nUserId))
                    nOldUserIdList.Add(nUserId);
            }

            // int.MinValue marks "not yet set" for both the changed position and the status, so
            // the code can tell whether any call ran.
            int nChangedPosId = int.MinValue;
            int nRetVal = int.MinValue;

            // 从岗位中移除用户
            if (nOldUserIdList.Count > 0)
            {
                // nRetVal keeps only the latest call's status; a failed removal followed by a
                // successful add ends with the add's 0.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.RemoveUsersFromPosition(WebsiteUtility.CurrentUserToken,
                    nPositionId, nOldUserIdList);
                if (nRetVal == 0)
                    nChangedPosId = nPositionId;
            }

            // 向岗位中添加用户
            if (nNewUserIdList.Count > 0)
            {
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.AddUsersIntoPosition(WebsiteUtility.CurrentUserToken,
                    nPositionId, nNewUserIdList);
                // nChangedPosId is set when either call returns 0, so one success is enough to
                // trigger the member reload.
                if (nRetVal == 0)
                    nChangedPosId = nPositionId;
            }

            // 返回岗位中的成员列表，以便客户端及时更新
            if (nChangedPosId != int.MinValue)
            {
                result["PositionId"] = nChangedPosId;

                List<Dictionary<string, object>> users = new List<Dictionary<string, object>>();
                List<UserInfo> childUserList;
                // After a reload nRetVal holds its status, so the "result" sent back reflects the
                // reload rather than the changes.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInPosition(nChangedPosId, out childUserList);
                if (nRetVal == 0)
                {
                    foreach (UserInfo userInfo in childUserList)
                    {
                        users.Add(ToUserDict(userInfo));
                    }
                }

                result["users"] = users;
            }

            // When both lists are empty no call runs and nRetVal is still int.MinValue; it is
            // turned into 0 so an empty request counts as success with no "users".
            if (nRetVal == int.MinValue)
                nRetVal = 0;

            result["result"] = nRetVal;
        }

        /// <summary>
        /// 获取用户的岗位列表
        /// </summary>
        protected void GetPositionByUserId(Dictionary<string, object> result)
        {
            string strUserId = Context.Request.Form["userId"];
            int nUserId = 0;
            if (!int.TryParse(strUserId, out nUserId))
                return;

            int nRetVal;
            List<PositionInfo> positionInfoList;
            // The token is passed so the service can apply the current user's rights to the
            // positions it returns.
            nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetPositionsOfUser(WebsiteUtility.CurrentUserToken,
                nUserId, out positionInfoList);
            if (nRetVal == 0)
            {
                List<Dictionary<string, object>> positions = new List<Dictionary<string, object>>();
                foreach (PositionInfo positionInfo in positionInfoList)
                {
                    positions.Add(GetPositionDict(positionInfo));
                }
                result["positions"] = positions;
            }

            result["result"] = nRetVal;
        }

        /// <summary>
        /// 根据岗位Id获得岗位
        /// </summary>
        protected void GetPositionByPosId(Dictionary<string, object> result)
        {
            // The id comes from PageHelper.GetRequestValue instead of Context.Request.Form.
            string strPosId = PageHelper.GetRequestValue("posId");
            int nPosId = 0;
            if (!int.TryParse(strPosId, out nPosId))
                return;

            int nRetVal;
            PositionInfo positionInfo;
            nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(nPosId, out positionInfo);
            if (nRetVal == 0)
            {
                // The single position is stored under the plural key "positions", which the client
                // has to read as one object.
                result["positions"] = GetPositionDict(positionInfo);
            }

            result["result"] = nRetVal;
        }

        /// <summary>
        /// 根据父岗位id获取所有子岗位
        /// </summary>
        protected void GetChildPositionListByIdentityId(Dictionary<string, object> result)
        {
            string strPosId = PageHelper.GetRequestValue("posId");
            int nPosId = 0;
            if (!int.TryParse(strPosId, out nPosId))
                return;

            int nRetVal;
            List<PositionInfo> positions;
            // Unlike LoadPositionChildren, this handler does not filter the requested position out
            // of the returned children.
            nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildPositions(nPosId, WebsiteUtility.CurrentUserToken, out positions);
            if (nRetVal == 0)
            {
                List<Dictionary<string, object>> childPositions = new List<Dictionary<string, object>>();
                foreach (PositionInfo positionInfo in positions)
                {
                    childPositions.Add(GetPositionDict(positionInfo));
                }
                result["positions"] = childPositions;
            }

            // This handler writes its status under "nResult" rather than "result".
            result["nResult"] = nRetVal;
        }

        /// <summary>
        /// 向岗位中添加用户
        /// </summary>
        protected void AddUserToPosition(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strPositionId = requestForm["positionId"];
            string strUserIds = requestForm["userIds"];

            int nPositionId = 0;
            if (!int.TryParse(strPositionId, out nPositionId))
                return;

            // Non-numeric parts of userIds are dropped, so "8,x,9" adds users 8 and 9.
            string[] strUserIdArray = strUserIds.Split(',');
            int nUserId;
            List<int> nUserIdList = new List<int>();
            foreach (string strUserId in strUserIdArray)
            {
                if(int.TryParse(strUserId, out nUserId))
                    nUserIdList.Add(nUserId);
            }

            int nRetVal;
            nRetVal = WebsiteUtility.Instance.OrgnizationManagement.AddUsersIntoPosition(WebsiteUtility.CurrentUserToken, nPositionId,
                nUserIdList);

            if (nRetVal == 0)
            {
                List<Dictionary<string, object>> users = new List<Dictionary<string, object>>();

                List<UserInfo> childUserList;
                // nRetVal becomes the reload status, so a successful add followed by a failed
                // reload reports that failure with an empty "users" list.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInPosition(nPositionId, out childUserList);
                if (nRetVal == 0)
                {
                    foreach (UserInfo userInfo in childUserList)
                    {
                        users.Add(ToUserDict(userInfo));
                    }
                }
                result["users"] = users;
            }

            result["positionId"] = nPositionId;
            result["result"] = nRetVal;
        }

        /// <summary>
        /// 从岗位中移除用户
        /// </summary>
        protected void RemoveUserFromPosition(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strPositionId = requestForm["positionId"];
            string strUserIds = requestForm["userIds"];

            int nPositionId = 0;
            if (!int.TryParse(strPositionId, out nPositionId))
                return;

            // Same parsing as AddUserToPosition: only parts that parse as int are kept.
            string[] strUserIdArray = strUserIds.Split(',');
            int nUserId;
            List<int> nUserIdList = new List<int>();
            foreach (string strUserId in strUserIdArray)
            {
                if (int.TryParse(strUserId, out nUserId))
                    nUserIdList.Add(nUserId);
            }

            int nRetVal;
            nRetVal = WebsiteUtility.Instance.OrgnizationManagement.RemoveUsersFromPosition(WebsiteUtility.CurrentUserToken,
                nPositionId, nUserIdList);

            if (nRetVal == 0)
            {
                List<Dictionary<string, object>> users = new List<Dictionary<string, object>>();

                List<UserInfo> childUserList;
                // As in AddUserToPosition, the final "result" is the reload status, not the
                // removal status.
                nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInPosition(nPositionId, out childUserList);
                if (nRetVal == 0)
                {
                    foreach (UserInfo userInfo in childUserList)
                    {
                        users.Add(ToUserDict(userInfo));
                    }
                }
                result["users"] = users;
            }

            result["positionId"] = nPositionId;
            result["result"] = nRetVal;
        }
        /// <summary>
        /// 批量转移部门
        /// </summary>
        protected void ChangeUserDept(Dictionary<string, object> result)
        {
            string strUserids = Context.Request.Form["userIds"];
            string strNewDeptId = Context.Request.Form["deptId"];//新部门ID
            //校验
            int nDeptId;
            // A missing or non-numeric department id is reported as status 7 rather than leaving
            // result untouched.
            if (!(int.TryParse(strNewDeptId, out nDeptId)))
            {
                result["result"] = 7;
                return;
            }

            // Split always returns at least one element, so "12" gives ["12"] and "" gives [""];
            // the empty part then fails to parse and is skipped.
            string[] arrIdStr = strUserids.Split(',');
            string failedUserIds = "";//失败的id
            int nUserId;
            int nRetVal = 0;

            if (arrIdStr != null && arrIdStr.Length > 0)
            {

                foreach (string userIdStr in arrIdStr)
                {
                    // Each part is trimmed before parsing, so "3, 4" works; parts that still do
                    // not parse are skipped without being listed as failed.
                    if ((int.TryParse(userIdStr.Trim(), out nUserId)))
                    {
                        // Each user is moved in a separate call, so some users may move while
                        // others fail.
                        nRetVal = WebsiteUtility.Instance.OrgnizationManagement.ChangeDepartmentOfUser(
                            WebsiteUtility.CurrentUserToken, nUserId, nDeptId);
                        if (nRetVal != 0)
                        {
                            // Each failed id is added with a trailing comma, so failures for 3 and
                            // 5 give "3,5,".
                            failedUserIds += userIdStr + ",";
                        }
                    }
                }

            }

            // "result" holds the status of the last attempted move only; an earlier failure shows
            // up in failedUserIds.
            result["result"] = nRetVal;
            result["userIds"] = strUserids;
            result["failedUserIds"] = failedUserIds;
        }
        /// <summary>
        /// 根据用户id变更部门
        /// </summary>
        protected void ChangeDepartmentByUserId(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strUserId = requestForm["userId"];
            // The old department id is required and must parse, but it is not passed to
            // ChangeDepartmentOfUser; it is only echoed for the client.
            string strOldDepId = requestForm["oldDepartmentId"];
            string strNewDepId = requestForm["newDepartmentId"];

            int nUserId = 0;
            int nOldDepId = 0;
            int nNewDepId = 0;

            if (!int.TryParse(strUserId, out nUserId))
                return;
            if (!int.TryParse(strOldDepId, out nOldDepId))
                return;
            if (!int.TryParse(strNewDepId, out nNewDepId))
                return;

            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.ChangeDepartmentOfUser(
                WebsiteUtility.CurrentUserToken, nUserId, nNewDepId);

            if (nRetVal == 0)
            {
                Dictionary<string, object> userData = new Dictionary<string, object>();
                userData["oldDepartmentId"] = nOldDepId;
                userData["newDepartmentId"] = nNewDepId;
                userData["userId"] = nUserId;

                // The user is read back after the move so the client gets the updated record; if
                // the lookup gives null, "user" is left out and the ids are still returned.
                UserInfo userInfo = OrgServiceFactory.UserService.GetUserByIdentityId(nUserId, true);
                if (userInfo != null)
                {
                    userData["user"] = ToUserDict(userInfo);
                }
                result["user"] = userData;
            }
            result["result"] = nRetVal;
        }

        /// <summary>
        /// Changes a user's state and echoes the requested state with the status code, whether or
        /// not the change worked.
        /// </summary>
        protected void ChangeUserStateByUserId(Dictionary<string, object> result)
        {
            var requestForm = Context.Request.Form;
            string strUserId = requestForm["userId"];
            string userState = requestForm["userState"];
            int nUserId = 0;
            int nuserState = 0;
            if (!int.TryParse(strUserId, out nUserId))
                return;
            if (!int.TryParse(userState, out nuserState))
                return;
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.ChangeUserState(
                WebsiteUtility.CurrentUserToken, nUserId, nuserState);
            result["result"] = nRetVal;
            result["userState"] = nuserState;
        }

        /// <summary>
        /// 获取登录者的用户信息
        /// </summary>
        private int GetLogonerPermissionInGroup(int nGroupId, out Dictionary<string, object> logonerPermDict)
        {
            UserInfo loginUser;
            // The logged-in user is resolved from CurrentUserToken; if that fails, the dictionary
            // is null and the lookup's status is returned.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(
                WebsiteUtility.CurrentUserToken, out loginUser, false);
            if (nRetVal != 0)
            {
                logonerPermDict = null;
                return nRetVal;
            }

            int nUserId = loginUser.IdentityId;
            int nPerm = 0;

            // 登录者在用户组中的权限：
            int nLogonerPerm = WebsiteUtility.Instance.OrgnizationManagement.GetPermissionByGroupIdAndUserId(nGroupId, nUserId, nPerm);

            // The dictionary is built from the logged-in user whether or not a permission is
            // found, so the caller always gets the user fields when the return is 0.
            logonerPermDict = ToUserDict(loginUser);

            // 登录者在用户组中的权限
            if (nLogonerPerm != -1)
            {
                logonerPermDict["Permission"] = nLogonerPerm;
                // Only values 0, 1 and 2 get a PermissionName; any other value keeps Permission
                // but has no name.
                switch (nLogonerPerm)
                {
                    case 0:
                        logonerPermDict["PermissionName"] = SR.GetString("Org_PermType_None");
                        break;
                    case 1:
                        logonerPermDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                        break;
                    case 2:
                        logonerPermDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                        break;
                }
            }
            // The return value is the status of the user lookup, which is 0 here, even when no
            // permission was found.
            return nRetVal;
        }

        /// <summary>
        /// 获取部门权限
        /// </summary>
        private int GetDeptPermByDeptId(int nDeptId, out List<Dictionary<string, object>> listDpDict, ref List<Dictionary<string, object>> listUserDict)
        {
            List<IEDoc2DepartmentPermission> listDp;
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetDeptUserPermission(nDeptId, out listDp);
            // A failed call or a null list sets the owner list to null and leaves the member
            // dictionaries untouched; a null list with status 0 still returns 0.
            if (nRetVal != 0 || listDp == null)
            {
                listDpDict = null;
                return nRetVal;
            }


            listDpDict = new List<Dictionary<string, object>>();

            // 部门权限所有者列表：
            foreach (IEDoc2DepartmentPermission dp in listDp)
            {
                // Owners whose user lookup gives null are skipped, so the owner list can be
                // shorter than the permission list.
                UserInfo dpUser = OrgServiceFactory.UserService.GetUserByIdentityId(dp.UserId, true);
                if (dpUser != null)
                {
                    Dictionary<string, object> userDict = ToUserDict(dpUser);
                    userDict["Permission"] = dp.Permission;
                    switch (dp.Permission)
                    {
                        case 0:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_None");
                            break;
                        case 1:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                            break;
                        case 2:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                            break;
                    }

                    listDpDict.Add(userDict);
                }
            }

            // 部门成员列表：
            foreach (Dictionary<string, object> userDict in listUserDict)
            {
                // Every member first gets permission 0 ("None"), so members with no permission
                // entry still carry both fields.
                userDict["Permission"] = 0;
                userDict["PermissionName"] = SR.GetString("Org_PermType_None");

                foreach (IEDoc2DepartmentPermission dp in listDp)
                {
                    // The cast expects "id" to hold a boxed int and throws InvalidCastException
                    // otherwise; if several entries match one user, the last one wins.
                    if ((int)userDict["id"] == dp.UserId)
                    {
                        userDict["Permission"] = dp.Permission;
                        switch (dp.Permission)
                        {
                            case 0:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_None");
                                break;
                            case 1:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                                break;
                            case 2:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                                break;
                        }
                    }
                }
            }
            return nRetVal;
        }

        /// <summary>
        /// 获取用户组权限
        /// </summary>
        private int GetUgPermByUgId(int nUsergroupId, out List<Dictionary<string, object>> listUgDict, ref List<Dictionary<string, object>> listUserDict)
        {
            List<IEDoc2UserGroupPermission> listUg = new List<IEDoc2UserGroupPermission>();
            listUgDict = new List<Dictionary<string, object>>();

            // 用户组权限所有者列表：
            foreach (IEDoc2UserGroupPermission dp in listUg)
            {
                UserInfo dpUser = OrgServiceFactory.UserService.GetUserByIdentityId(dp.UserId, true);
                if (dpUser != null)
                {
                    Dictionary<string, object> userDict = ToUserDict(dpUser);
                    userDict["Permission"] = dp.Permission;
                    switch (dp.Permission)
                    {
                        case 0:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_None");
                            break;
                        case 1:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                            break;
                        case 2:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                            break;
                    }

                    listUgDict.Add(userDict);
                }
            }

            // 用户组成员列表：
            foreach (Dictionary<string, object> userDict in listUserDict)
            {
                // Each member dictionary is reset to permission 0 ("None") before any matching
                // entry can overwrite it.
                userDict["Permission"] = 0;
                userDict["PermissionName"] = SR.GetString("Org_PermType_None");

                foreach (IEDoc2UserGroupPermission dp in listUg)
                {
                    // Matching is by user id, with the same boxed-int cast as in the department
                    // helper.
                    if ((int)userDict["id"] == dp.UserId)
                    {
                        userDict["Permission"] = dp.Permission;
                        switch (dp.Permission)
                        {
                            case 0:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_None");
                                break;
                            case 1:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                                break;
                            case 2:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                                break;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取岗位权限
        /// </summary>
        private int GetPosPermByPosId(int nPosId, out List<Dictionary<string, object>> listPosDict, ref List<Dictionary<string, object>> listUserDict)
        {
            List<IEDoc2PositionPermission> listPos;
            // Called from LoadPositionChildren with the position's user list, which must already
            // be filled for the member fields to be set.
            int nRetVal = WebsiteUtility.Instance.OrgnizationManagement.GetPosUserPermission(nPosId, out listPos);
            // On failure or a null list the out list is null, so LoadPositionChildren writes no
            // "permissions" key and the users keep no permission fields.
            if (nRetVal != 0 || listPos == null)
            {
                listPosDict = null;
                return nRetVal;
            }

            listPosDict = new List<Dictionary<string, object>>();

            // 岗位权限所有者列表：
            foreach (IEDoc2PositionPermission pos in listPos)
            {
                // Owners are loaded one by one through the user service; an id with no user is
                // skipped.
                UserInfo posUser = OrgServiceFactory.UserService.GetUserByIdentityId(pos.UserId, true);
                if (posUser != null)
                {
                    Dictionary<string, object> userDict = ToUserDict(posUser);
                    userDict["Permission"] = pos.Permission;
                    switch (pos.Permission)
                    {
                        case 0:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_None");
                            break;
                        case 1:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                            break;
                        case 2:
                            userDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                            break;
                    }

                    listPosDict.Add(userDict);
                }
            }

            // 岗位成员列表：
            foreach (Dictionary<string, object> userDict in listUserDict)
            {
                // Defaults are set first so every position member ends with Permission and
                // PermissionName, 0 and "None" when no entry matches.
                userDict["Permission"] = 0;
                userDict["PermissionName"] = SR.GetString("Org_PermType_None");

                foreach (IEDoc2PositionPermission pos in listPos)
                {
                    // A member with id 7 and an entry (UserId 7, Permission 2) ends with
                    // Permission 2 and the Edit name; the cast needs a boxed int under "id".
                    if ((int)userDict["id"] == pos.UserId)
                    {
                        userDict["Permission"] = pos.Permission;
                        switch (pos.Permission)
                        {
                            case 0:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_None");
                                break;
                            case 1:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_Display");
                                break;
                            case 2:
                                userDict["PermissionName"] = SR.GetString("Org_PermType_Edit");
                                break;
                        }
                    }
                }
            }
            // Reaching here means the permission lookup returned 0, so success is reported even
            // when no owner or member matched.
            return nRetVal;
        }
    }
}
