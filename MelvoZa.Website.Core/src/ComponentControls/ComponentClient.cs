/*
 * Answers an organization picker's search request. Search reads filter values from the current
 * request and builds an OrgQueryInfo from them. It then asks the user, department, position and
 * group services for matches until topNum entries are collected. MapInfo turns each service's
 * results into member models, and a MemberArea code marks each one's kind: 0 user, 3 group, 4
 * position, 5 department. The combined list is cut to topNum, each entry is looked up again to
 * fill a kind-specific list, and the whole result is written as JSON into the first slot of the
 * caller's array.
 */
using MelvoZa.Website.Core.ComponentControls;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using MelvoZa.Dto.Org;
using MelvoZa.Website.WebControls;

namespace MelvoZa.Website.ComponentControls
{
    public class ComponentClient : RichClientControl
    {
        /// <summary>
        /// Search returns its output through the caller-supplied array rather than a return value,
        /// so callers must pass an array with at least one element and read result[0] afterwards.
        /// </summary>
        protected void Search(string[] result)
        {
            // hideEveryone is 0 unless the request gives it; a present value that is not an
            // integer makes int.Parse throw FormatException. Only the value 1 changes anything, in
            // the group search further down.
            int hideEveryone = !string.IsNullOrEmpty(PageHelper.GetRequestValue("hideEveryone")) ? int.Parse(PageHelper.GetRequestValue("hideEveryone")) : 0;
            int topNum;
            // A missing or non-numeric topNum falls back to 1, so without it at most one entry is
            // returned.
            if (!int.TryParse(PageHelper.GetRequestValue("topNum"), out topNum))
            {
                topNum = 1;
            }
            bool offUser = false;
            bool unOffUser = false;
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("offUser")))
            {
                // offUser has three forms. "2" sets both flags, which selects not-activated users.
                // Any other value goes through bool.Parse, so only "true" or "false" in any letter
                // case is accepted. Absence keeps the normal search of active members.
                if (PageHelper.GetRequestValue("offUser") == "2")
                {
                    offUser = true;
                    unOffUser = true;
                }
                else
                    offUser = bool.Parse(PageHelper.GetRequestValue("offUser"));
            }
            OrgWhereInfo orgWhereInfo = new OrgWhereInfo();
            bool hasDept = false;
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("deptIds")))
            {
                // Each comma-separated piece is converted with Convert.ToInt32, so an empty piece
                // such as in "3,,4" or a non-number throws. hasDept records that a department
                // filter was given, which later restricts the search to users.
                string[] strs = PageHelper.GetRequestValue("deptIds").Split(',');
                int[] deptIds = new int[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    deptIds[i] = Convert.ToInt32(strs[i]);
                }
                hasDept = true;
                orgWhereInfo.DeptIds = deptIds;
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("groupIds")))
            {
                // Group ids are parsed like department ids and stored on orgWhereInfo.
                string[] strs = PageHelper.GetRequestValue("groupIds").Split(',');
                int[] groupIds = new int[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    groupIds[i] = Convert.ToInt32(strs[i]);
                }
                orgWhereInfo.GroupIds = groupIds;
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("positionIds")))
            {
                // Position ids are parsed the same way; only the first one is used below, and only
                // when no department id is present.
                string[] strs = PageHelper.GetRequestValue("positionIds").Split(',');
                int[] positionIds = new int[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    positionIds[i] = Convert.ToInt32(strs[i]);
                }
                orgWhereInfo.PositionIds = positionIds;
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("account")))
            {
                orgWhereInfo.Account = PageHelper.GetRequestValue("account");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("realName")))
            {
                orgWhereInfo.RealName = PageHelper.GetRequestValue("realName");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("searchContent")))
            {
                orgWhereInfo.SearchContent = PageHelper.GetRequestValue("searchContent");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("allowTypes")))
            {
                // AllowTypes is matched by exact text against "User", "Dept", "Position" and
                // "Group", so other spellings select nothing.
                orgWhereInfo.AllowTypes = PageHelper.GetRequestValue("allowTypes").Split(',');
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("isChild")))
            {
                orgWhereInfo.IsChild = bool.Parse(PageHelper.GetRequestValue("isChild"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("isLike")))
            {
                orgWhereInfo.IsLike = bool.Parse(PageHelper.GetRequestValue("isLike"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("isStartWith")))
            {
                orgWhereInfo.IsStartWith = bool.Parse(PageHelper.GetRequestValue("isStartWith"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("orderBy")))
            {
                orgWhereInfo.OrderBy = PageHelper.GetRequestValue("orderBy");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("descending")))
            {
                orgWhereInfo.Descending = bool.Parse(PageHelper.GetRequestValue("descending"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("hideAdmin")))
            {
                orgWhereInfo.HideAdmin = bool.Parse(PageHelper.GetRequestValue("hideAdmin"));
            }
            else
            {
                // Unlike the other flags, hideAdmin defaults to true when the request omits it.
                orgWhereInfo.HideAdmin = true;
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("displayExternalUser")))
            {
                orgWhereInfo.DisplayExternalUser = bool.Parse(PageHelper.GetRequestValue("displayExternalUser"));
            }
            string strUserStatus = PageHelper.GetRequestValue("userStatus");
            // An unparseable userStatus is skipped instead of throwing, unlike the bool.Parse
            // flags above.
            if (!string.IsNullOrEmpty(strUserStatus) && int.TryParse(strUserStatus, out int res)) orgWhereInfo.Status = (UserStatus)res;
            // Only these filters are copied into the query object; OrgType, OrgId and Status are
            // set further down according to the branch taken.
            var qo = new OrgQueryInfo()
            {
                IsChild = orgWhereInfo.IsChild,
                IsLike = orgWhereInfo.IsLike,
                SearchContent = orgWhereInfo.SearchContent,
                Account = orgWhereInfo.Account,
                Name = orgWhereInfo.RealName,
                DisplayExternalUser = orgWhereInfo.DisplayExternalUser,
                Descending=orgWhereInfo.Descending,
                HideAdmin=orgWhereInfo.HideAdmin,
                IsStartWith=orgWhereInfo.IsStartWith
            };
            var tgOrgResult = new OrgSearchResultWebApiModel();
            List<MemberInfoWebApiModel> memberInfoWebApiModels = new List<MemberInfoWebApiModel>();

            List<UserInfo> userInfos = null;
            List<DepartmentInfo> departmentInfos = null;
            List<PositionInfo> positionInfos = null;
            List<GroupInfo> groupInfos = null;
            //处理各个维度参数
            string orgId = string.Empty;
            // Departments take priority over positions, and only the first id of either list is
            // looked up. If the lookup finds nothing, OrgId stays empty while OrgType is still
            // set.
            if (orgWhereInfo.DeptIds != null && orgWhereInfo.DeptIds.Length > 0)
            {
                qo.OrgType=OrganizationType.Department;
                DepartmentInfo departmentInfo = OrgServiceFactory.DepartmentService.GetDepartmentByIdentityId(orgWhereInfo.DeptIds[0]);
                if (departmentInfo != null)
                {
                    orgId = departmentInfo.ID;
                }
            }
            else if (orgWhereInfo.PositionIds != null && orgWhereInfo.PositionIds.Length > 0)
            {
                qo.OrgType=OrganizationType.Position;
                PositionInfo positionInfo = OrgServiceFactory.PositionService.GetPositionByIdentityId(orgWhereInfo.PositionIds[0]);
                if (positionInfo != null)
                {
                    orgId = positionInfo.ID;
                }
            }
            qo.OrgId = orgId;

            // Inactive-user mode ignores AllowTypes and queries users only, passing page argument
            // 1 and size topNum. userInfos stays null on this path, so these users appear in
            // MemberList but not in UserList.
            if (offUser)
            {
                //离职
                qo.Status = unOffUser ? UserStatus.NotActivated : UserStatus.Resignation;
                PageResult<IList<UserInfo>> userInfoResult = OrgServiceFactory.UserService.GetUserInfos(qo, 1, topNum);
                if (userInfoResult != null && userInfoResult.Info.Count > 0)
                {
                    memberInfoWebApiModels = memberInfoWebApiModels.Concat(MapInfo.MapUserInfos(userInfoResult.Info.ToList())).ToList();
                }
            }
            else
            {
                // Without AllowTypes nothing is searched and the result is empty. Types are
                // queried in a fixed order: User, Dept, Position, Group. Each asks only for the
                // slots still free, and the chain stops once enough is true. Example: topNum 10
                // with 4 users found leaves otherTopNum 6 for departments. If 6 come back,
                // positions and groups are skipped.
                if (orgWhereInfo.AllowTypes != null && orgWhereInfo.AllowTypes.Length > 0)
                {
                    bool enough = false;
                    int otherTopNum = 0;
                    if (orgWhereInfo.AllowTypes.Contains("User"))
                    {
                        //查询人员
                        qo.Status = UserStatus.Activated;
                        // With a department filter, only users are searched, through GetUserInfos
                        // with page argument 0 and OrgType forced to Department. The other three
                        // types are skipped by their !hasDept checks.
                        if (!hasDept)
                        {
                            userInfos = OrgServiceFactory.UserService.SearchByName(qo, 0, topNum).ToList();
                        }
                        else
                        {
                            qo.OrgType = OrganizationType.Department;
                            userInfos = OrgServiceFactory.UserService.GetUserInfos(qo, 0, topNum).Info.ToList();
                        }
                        if (userInfos.Count > 0)
                        {
                            memberInfoWebApiModels = memberInfoWebApiModels.Concat(MapInfo.MapUserInfos(userInfos)).ToList();
                        }
                        // enough compares the running total with topNum, so later kinds are asked
                        // only when earlier ones fell short.
                        enough = memberInfoWebApiModels.Count >= topNum;
                    }
                    if (!enough && orgWhereInfo.AllowTypes.Contains("Dept") && !hasDept)
                    {
                        //查询部门
                        otherTopNum = topNum - memberInfoWebApiModels.Count;
                        departmentInfos = OrgServiceFactory.DepartmentService.SearchByName(orgWhereInfo.SearchContent,otherTopNum);
                        if (departmentInfos.Count > 0)
                        {
                            memberInfoWebApiModels = memberInfoWebApiModels.Concat(MapInfo.MapDepartments(departmentInfos)).ToList();
                        }
                        enough = memberInfoWebApiModels.Count >= topNum;
                    }
                    if (!enough && orgWhereInfo.AllowTypes.Contains("Position") && !hasDept)
                    {
                        //查询职位
                        otherTopNum = topNum - memberInfoWebApiModels.Count;
                        positionInfos = OrgServiceFactory.PositionService.SearchByName(orgWhereInfo.SearchContent, otherTopNum).ToList();
                        if (positionInfos.Count > 0)
                        {
                            memberInfoWebApiModels = memberInfoWebApiModels.Concat(MapInfo.MapPositionInfos(positionInfos)).ToList();
                        }
                        enough = memberInfoWebApiModels.Count >= topNum;
                    }
                    if (!enough && orgWhereInfo.AllowTypes.Contains("Group") && !hasDept)
                    {
                        //查询群组
                        otherTopNum = topNum - memberInfoWebApiModels.Count;
                        groupInfos = OrgServiceFactory.GroupService.SearchByName(orgWhereInfo.SearchContent, otherTopNum).ToList();
                        // When hideEveryone is 1, groups of type DuplicatedAll are dropped. The
                        // group with code "ISODCC" is always dropped. Both filters run after the
                        // service call, so fewer than otherTopNum groups may be added.
                        if (hideEveryone == 1)
                        {
                            groupInfos = groupInfos.Where(a => a.GroupType != GroupType.DuplicatedAll).ToList();
                        }
                        groupInfos = groupInfos.Where(a => a.Code != "ISODCC").ToList();
                        if (groupInfos.Count > 0)
                        {
                            memberInfoWebApiModels = memberInfoWebApiModels.Concat(MapInfo.MapGroupInfos(groupInfos)).ToList();
                        }
                    }
                }
            }
            // realTopNum is the smaller of topNum and the list size, because GetRange throws when
            // asked for more items than exist. Example: topNum 10 with 7 members takes all 7;
            // topNum 0 gives an empty list.
            int realTopNum = (topNum > memberInfoWebApiModels.Count ? memberInfoWebApiModels.Count : topNum);
            tgOrgResult.MemberList = memberInfoWebApiModels.GetRange(0, realTopNum);
            //数据整合
            foreach (var item in tgOrgResult.MemberList)
            {
                // Each member is matched back to its source record by IdentityId to fill the
                // per-kind list, using the MemberArea codes assigned in MapInfo. A kind whose
                // source list is null or empty is skipped.
                if (item.MemberArea == 5 && departmentInfos != null && departmentInfos.Count > 0)
                {
                    // Find returns the first record with that IdentityId; area-5 members were
                    // mapped from departmentInfos, so a match exists for them.
                    DepartmentInfo info = departmentInfos.Find(o => o.IdentityId == item.IdentityId);
                    tgOrgResult.DeptList.Add(new DepartmentInfoWebApiModel()
                    {
                        Id = info.ID,
                        DeptCode = info.Code,
                        DeptLevel = 0,
                        DeptName = info.Name,
                        ParentIdentityId= info.ParentIdentityId,
                        ParentId = info.ParentId,
                        ParentName = info.ParentName,
                        DeptRemark = info.Remark,
                        DeptSortOrder = info.Sort,
                        PositionId = info.ManagerPositionIdentityId,
                    });
                }
                else if (item.MemberArea == 4 && positionInfos != null && positionInfos.Count > 0)
                {
                    // Here the Id is the position's IdentityId as text, whereas MapPositionInfos
                    // puts the record's ID into Id.
                    PositionInfo info = positionInfos.Find(o => o.IdentityId == item.IdentityId);
                    tgOrgResult.PositionList.Add(new PositionInfoWebApiModel()
                    {
                        DeptId = info.DepartmentIdentityId,
                        IsPrincipalPosition = info.PositionType == OrganizationType.MainPosition ? true : false,
                        Level = 0,
                        ParentId = info.ParentId,
                        ParentIdentityId = info.ParentIdentityId,
                        ParentName = info.ParentName,
                        PositionCode = info.Code,
                        Id = info.IdentityId.ToString(),
                        PositionName = info.Name,
                        Remark = info.Remark
                    });
                }
                else if (item.MemberArea == 3 && groupInfos != null && groupInfos.Count > 0)
                {
                    GroupInfo info = groupInfos.Find(o => o.IdentityId == item.IdentityId);
                    // Group entries get an empty ParentId because groups carry no parent in this
                    // model.
                    tgOrgResult.GroupList.Add(new GroupInfoWebApiModel()
                    {
                        Id = info.IdentityId.ToString(),
                        IsSystem = info.IsSystem,
                        Name = info.Name,
                        ParentId = "",
                        Remark = info.Remark
                    });
                }
                else if (item.MemberArea == 0 && userInfos != null && userInfos.Count > 0)
                {
                    UserInfo info = userInfos.Find(o => o.IdentityId == item.IdentityId);
                    // The single user is wrapped in a list so the same MapUserInfos mapping used
                    // for MemberList is reused for UserList.
                    List<UserInfo> infos = new List<UserInfo>();
                    infos.Add(info);
                    tgOrgResult.UserList.Add(MapInfo.MapUserInfos(infos).FirstOrDefault());
                }
            }
            // Dates are serialized in the Microsoft date format and converted to local time before
            // being written.
            result[0] = JsonConvert.SerializeObject(tgOrgResult, new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });
        }
    }
}
