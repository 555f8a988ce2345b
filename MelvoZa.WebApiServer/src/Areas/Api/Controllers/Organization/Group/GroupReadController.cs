/*
 * Read-only API actions that fetch groups through WebUtilities.GroupService, convert them with
 * Map.Convert to GroupInfoWebApiModel, and return the JSON text through Content. The listing
 * actions start from GetGroups; GetGroups also removes fixed entries and applies a bit-mask
 * filter. Id lookups use GetGroupByIdentityId. The multi-id action sends each parsed id through a
 * private helper that first calls AuthenticateToken. The personal list takes its token from
 * WebUtilities.CurrentToken instead of a request parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using MelvoZa.WebApiServer.Areas.Api.Models.Organization;
using MelvoZa.WebApiServer.Common;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Organization.Group
{
    [Area("Api")]
    public class GroupReadController : Controller
    {
        /// <summary>
        /// 获取根级工作组列表
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        public ActionResult GetTopGroupList(string token)
        {
            // Returns every group from GetGroups with no filtering; the token argument is not
            // passed to the service.
            IList<GroupInfo> groups = WebUtilities.GroupService.GetGroups();
            return Content(JsonConvert.SerializeObject(Map.Convert(null, groups)));
        }

        /// <summary>
        /// 获取所有工作组
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="dataFilter">数据过滤 1公司,2部门,4工作组</param>
        /// <returns></returns>
        public ActionResult GetGroups(string token, int dataFilter)//过滤数据 1公司,2部门,4工作组
        {
            IList<GroupInfo> groups = WebUtilities.GroupService.GetGroups();
            var member = Map.Convert(null, groups);
            // If Map.Convert yields null, the filters are skipped and null is serialized.
            if (member != null)
            {
                // Two fixed exclusions apply before the mask: one group name and one group Id,
                // both compared case-insensitively.
                member = member.Where(x => !x.Name.Equals("isodcc", StringComparison.OrdinalIgnoreCase)).ToList();
                member = member.Where(x => !x.Id.Equals("42bf229708c1455d8701896d9e268519", StringComparison.OrdinalIgnoreCase)).ToList();
                // Each bit of dataFilter removes one GroupType and is checked on its own: bit 2
                // drops type 4, bit 1 drops type 1, and bit 4 drops type 2. Example: dataFilter 3
                // removes types 4 and 1 and keeps type 2; 0 applies no type filter.
                if ((dataFilter & 2) == 2) member = member.Where(x => x.GroupType != 4).ToList();
                if ((dataFilter & 1) == 1) member = member.Where(x => x.GroupType != 1).ToList();
                if ((dataFilter & 4) == 4) member = member.Where(x => x.GroupType != 2).ToList();
            }
            return Content(JsonConvert.SerializeObject(member));
        }

        /// <summary>
        /// 按工作组ID获取工作组信息
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="groupId">工作组Id</param>
        /// <returns></returns>
        public ActionResult GetGroupInfoByIdentityId(string token, int groupId)
        {
            // Returns a single bare JSON object, not an array.
            GroupInfo group = WebUtilities.GroupService.GetGroupByIdentityId(groupId);
            return Content(JsonConvert.SerializeObject(Map.Convert(group)));
        }
        /// <summary>
        /// 按工作组ID获取工作组信息
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="groupId">工作组Id</param>
        /// <returns></returns>
        GroupInfoWebApiModel GetGroupInfoByIdentityIdInfo(string token, int groupId)
        {            
            // The token is authenticated on every call before the lookup, so
            // GetGroupInfoByIdentityIds authenticates once per parsed id.
            WebUtilities.AuthenticationService.AuthenticateToken(token);
            GroupInfo group = WebUtilities.GroupService.GetGroupByIdentityId(groupId);
            return Map.Convert(group);
        }
        /// <summary>
        /// 按工作组Ids获取工作组信息
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="groupIds">工作组Id,多个工作组id用","隔开</param>
        /// <returns></returns>
        public ActionResult GetGroupInfoByIdentityIds(string token, string groupIds)
        {
            IList<GroupInfoWebApiModel> departments = new List<GroupInfoWebApiModel>();
            if (!string.IsNullOrEmpty(groupIds))
            {
                var depts = groupIds.Split(',');   
                foreach(var deptid in depts)
                {
                    int id;
                    // Non-numeric pieces are skipped. Every numeric id adds whatever the helper
                    // returns, in input order, with duplicates kept.
                    if (int.TryParse(deptid, out id))
                    {
                        departments.Add(GetGroupInfoByIdentityIdInfo(token, id));  
                    }
                }                
            }
            
            return Content(JsonConvert.SerializeObject(departments));
        }
        /// <summary>
        /// 获取我的工作组列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetMyGroupInfosByToken()
        {
            // The token comes from WebUtilities.CurrentToken rather than from an action parameter.
            IList<GroupInfo> groups = WebUtilities.GroupService.GetAllPersonalGroups(WebUtilities.CurrentToken);
            return Content(JsonConvert.SerializeObject(Map.Convert(null, groups)));
        }
    }
}
