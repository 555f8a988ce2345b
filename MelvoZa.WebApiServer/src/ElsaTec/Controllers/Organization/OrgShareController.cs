/*
 * Serves an organization search. For a non-empty search text it queries users, departments,
 * positions and groups as the filter flags allow. The hits are merged into one member list, sorted
 * by name and cut to a requested count. Each kept member is then looked up again in the raw result
 * list of its kind and copied into a per-kind detail list. As a result, the detail lists hold only
 * entries that made the cut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Models;
using MelvoZa.WebApiServer.Common;
using Microsoft.AspNetCore.Mvc;
using System.Web;
using MelvoZa.Common;
using Areas = MelvoZa.WebApiServer.Areas;
using MelvoZa.WebApiServer.Areas.Api.Models.Organization;

namespace ElsaTec.Controllers.Organization
{
    /// <summary>
    /// 控制器-组织机构交换类
    /// </summary>
    [Area("Api")]
    public class OrgShareController : Controller
    {

        /// <summary>
        /// Handles POST. When the topNum query-string value parses as an integer, it replaces the
        /// topNumer argument.
        /// </summary>
        [HttpPost]
        public OrgSearchResultWebApiModel Search(string token,int topNumer, OrgWhereInfoWebApiModel whereInfo)
        {
            OrgSearchResultWebApiModel orgSearchResultModel = new OrgSearchResultWebApiModel();
            List<MemberInfoWebApiModel> memberLis = new List<MemberInfoWebApiModel>();
            // Raw results are kept per kind so the detail lists below can be filled from them
            // after sorting and truncation.
            List<UserInfo> userInfos = null;
            List<DepartmentInfo> deptInfos = null;
            List<PositionInfo> posInfos = null;
            List<GroupInfo> groupInfos = null;
            int queryTopNum;
            if (int.TryParse(Request.Query["topNum"], out queryTopNum))
                topNumer = queryTopNum;
            // A null filter or empty search text skips every query, so the result has an empty
            // member list.
            if (whereInfo != null && !string.IsNullOrEmpty(whereInfo.SearchContent))
            {
                if (whereInfo.AllowUser)
                {
                    // Users come from a paged result. A null page or null Info leaves userInfos
                    // null and adds no user members.
                    PageResult<IList<UserInfo>> pageResult = WebUtilities.UserService.GetUserInfos(whereInfo.SearchContent);
                    if (pageResult != null && pageResult.Info != null)
                    {
                        userInfos = pageResult.Info.ToList();
                        memberLis = memberLis.Concat(Areas.Api.Models.Organization.Map.Convert(null, pageResult.Info)).ToList();
                    }
                }
                if (whereInfo.AllowDept)
                {
                    deptInfos = WebUtilities.DepartmentService.SearchByName(whereInfo.SearchContent);
                    memberLis = memberLis.Concat(Areas.Api.Models.Organization.Map.Convert(null, deptInfos)).ToList();
                }
                if (whereInfo.AllowPosition)
                {
                    posInfos = WebUtilities.PositionService.SearchByName(whereInfo.SearchContent).ToList();
                    memberLis = memberLis.Concat(Areas.Api.Models.Organization.Map.Convert(null, posInfos)).ToList();
                }
                if (whereInfo.AllowGroup)
                {
                    groupInfos = WebUtilities.GroupService.SearchByName(whereInfo.SearchContent).ToList();
                    memberLis = memberLis.Concat(Areas.Api.Models.Organization.Map.Convert(null, groupInfos)).ToList();
                }
            }
            // Ordinal comparison orders by character code, so upper-case names sort before
            // lower-case ones regardless of culture.
            memberLis.Sort((x, y) => { return string.CompareOrdinal(x.Name, y.Name); });
            // Keeps at most topNumer members. For example, with 3 users and 4 departments found
            // and topNumer 5, the first 5 of the 7 sorted members are returned. A negative count
            // makes GetRange throw.
            int num = (topNumer > memberLis.Count) ? memberLis.Count : topNumer;
            orgSearchResultModel.MemberList = memberLis.GetRange(0, num);
            foreach (var item in orgSearchResultModel.MemberList)
            {
                // MemberArea holds the OrganizationType value as an int. Each branch also needs
                // the matching raw list to be non-empty.
                if (item.MemberArea == (int)OrganizationType.Department && deptInfos != null && deptInfos.Count > 0)
                {
                    // Matched by IdentityId, the same key the mapped member carries.
                    DepartmentInfo info = deptInfos.Find((o) => { return o.IdentityId == item.IdentityId; });
                    // DeptLevel is fixed at 0, and the manager position's identity id goes into
                    // PositionId.
                    orgSearchResultModel.DeptList.Add(new DepartmentInfoWebApiModel
                    {
                        Id = info.ID,
                        DeptCode = info.Code,
                        DeptLevel = 0,
                        DeptName = info.Name,
                        ParentIdentityId = info.ParentIdentityId,
                        ParentId = info.ParentId,
                        ParentName = info.ParentName,
                        DeptRemark = info.Remark,
                        DeptSortOrder = info.Sort,
                        PositionId = info.ManagerPositionIdentityId
                    });
                }
                else if (item.MemberArea == (int)OrganizationType.Position && posInfos != null && posInfos.Count > 0)
                {
                    PositionInfo info = posInfos.Find((o) => { return o.IdentityId == item.IdentityId; });
                    // IsPrincipalPosition is true only for the PrimaryPosition type. Id is the
                    // identity id as text, not the ID property.
                    orgSearchResultModel.PositionList.Add(new PositionInfoWebApiModel
                    {
                        DeptId = info.DepartmentIdentityId,
                        IsPrincipalPosition = info.PositionType == OrganizationType.PrimaryPosition,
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
                else if (item.MemberArea == (int)OrganizationType.Group && groupInfos != null && groupInfos.Count > 0)
                {
                    GroupInfo info = groupInfos.Find((o) => { return o.IdentityId == item.IdentityId; });
                    // ParentId is always an empty string for groups.
                    orgSearchResultModel.GroupList.Add(new GroupInfoWebApiModel() { Id = info.IdentityId.ToString(), IsSystem = info.IsSystem, Name = info.Name, ParentId = "", Remark = info.Remark });
                }
                else if (item.MemberArea == (int)OrganizationType.User && userInfos != null && userInfos.Count > 0)
                {
                    var info = userInfos.Find(o => o.IdentityId == item.IdentityId);
                    // Users are converted by the single-argument form of the Map.Convert used for
                    // members.
                    orgSearchResultModel.UserList.Add(Areas.Api.Models.Organization.Map.Convert(info));
                }
            }
            return orgSearchResultModel;
        }

    }
}
