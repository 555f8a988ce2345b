/*
 * Read-only API actions that look up departments through WebUtilities.DepartmentService, turn each
 * DepartmentInfo into a DepartmentInfoWebApiModel with Map.Convert, and return the result as
 * Newtonsoft JSON text through Content. A single-id lookup falls back to the top department when
 * the id is 1 or less and nothing is found. For comma-separated id lists, each piece is parsed
 * with int.TryParse, and pieces that are not numbers or that match no department are skipped
 * without error. The child-list actions share one rule: an id of zero or less gives the top
 * department list, an unknown id gives an empty list, and any other id gives the children from
 * GetChildDepartments.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using MelvoZa.WebApiServer.Areas.Api.Models.Organization;
using MelvoZa.WebApiServer.Common;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Organization.Dept
{
    [Area("Api")]
    public class DeptReadController : Controller
    {
        /// <summary>
        /// 获取根级部门列表
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        public List<DepartmentInfoWebApiModel> GetTopDepartmentList(string token)
        {
            // The token is passed to GetTopDepartment, and the single result is wrapped in a list,
            // so the list always holds exactly one entry.
            DepartmentInfo department = WebUtilities.DepartmentService.GetTopDepartment(token);
            var list = new List<DepartmentInfoWebApiModel>();
            list.Add(Map.Convert(department));
            return list;
        }

        /// <summary>
        /// 获取根级部门信息
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        public ActionResult GetTopDepartmentInfo(string token)
        {
            // Unlike GetTopDepartmentList, this calls GetTopDepartment with no arguments and
            // returns one JSON object rather than an array.
            DepartmentInfo department = WebUtilities.DepartmentService.GetTopDepartment();
            return Content(JsonConvert.SerializeObject(Map.Convert(department)));
        }

        /// <summary>
        /// 按部门ID获取部门信息
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="deptId">部门Id</param>
        /// <returns></returns>
        public ActionResult GetDepartmentInfoByIdentityId(string token, int deptId)
        {
            #region
            DepartmentInfo department = WebUtilities.DepartmentService.GetDepartmentByIdentityId(deptId);            
            //部门不存在且部门ID<=1时，返回根部门信息
            if (department == null && deptId <= 1)
            {
                department = WebUtilities.DepartmentService.GetTopDepartment();
            }
            #endregion

            DepartmentInfoWebApiModel model = null;
            // A department that is still null, such as deptId 7 with no record, leaves model null.
            if (department != null)
            {
                model = Map.Convert(department);
            }

            List<DepartmentInfoWebApiModel> result;

            if (model != null)
            {
                result = new List<DepartmentInfoWebApiModel>();
                result.Add(model);
            }
            else
            {
                result = new List<DepartmentInfoWebApiModel>();
            }

            // The response is always a JSON array of zero or one element, for example [] for that
            // missing deptId 7, rather than null or a bare object.
            string json = JsonConvert.SerializeObject(result);

            return Content(json);
        }

        /// <summary>
        /// 按部门Ids获取部门信息
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="deptIds">部门Id,多个部门id用","隔开</param>
        /// <returns></returns>
        public ActionResult GetDepartmentInfoByIdentityIds(string token, string deptIds)
        {
            IList<DepartmentInfoWebApiModel> departments = new List<DepartmentInfoWebApiModel>();
            if (!string.IsNullOrEmpty(deptIds))
            {
                var depts = deptIds.Split(',');
                foreach (var deptid in depts)
                {
                    int id;
                    // The pattern match both null-checks the lookup and binds it. Example:
                    // "3,abc,,9" looks up only 3 and 9, because "abc" and the empty piece fail
                    // TryParse. Results keep input order, and repeated ids appear repeatedly.
                    if (int.TryParse(deptid, out id) && WebUtilities.DepartmentService.GetDepartmentByIdentityId(id) is DepartmentInfo department)
                    {
                        departments.Add(Map.Convert(department));
                    }
                }
            }
            return Content(JsonConvert.SerializeObject(departments));
        }

        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="deptId">部门Id，值小于1，则返回根级部门</param>
        /// <returns></returns>
        public ActionResult GetChildDepartmentListByIdentityId(string token, int deptId)
        {
            // For deptId 0 or -1, this returns the one-element top department list rather than any
            // children.
            if (deptId <= 0) return Content(JsonConvert.SerializeObject(GetTopDepartmentList(token)));
            DepartmentInfo parent = WebUtilities.DepartmentService.GetDepartmentByIdentityId(deptId);
            if (parent == null) return Content(JsonConvert.SerializeObject(new List<DepartmentInfoWebApiModel>()));
            // Children are fetched by parent.ID from the loaded record, not by the deptId
            // argument, and the token is passed on to the service.
            IList<DepartmentInfo> departments = WebUtilities.DepartmentService.GetChildDepartments(parent.ID, token);
            return Content(JsonConvert.SerializeObject(Map.Convert(null, departments)));
        }

        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="deptIds">部门Id，值小于1，则返回根级部门,多个部门id用","隔开</param>
        /// <returns></returns>
        public ActionResult GetChildDepartmentListByIdentityIds(string token, string deptIds)
        {
            List<DepartmentInfoWebApiModel> departments = new List<DepartmentInfoWebApiModel>();
            if (!string.IsNullOrEmpty(deptIds))
            {
                var depts = deptIds.Split(',');
                foreach (var deptid in depts)
                {
                    int id;
                    if (int.TryParse(deptid, out id))
                    {
                        // Each parsed id follows the same rules as the single-id child list, and
                        // the results are joined in input order. Example: "0,12" gives the top
                        // department followed by the children of 12; duplicates are not removed.
                        List<DepartmentInfoWebApiModel> deptList = GetChildDepartmentByIdentityIds(token, id);
                        departments.AddRange(deptList);
                    }
                }
            }
            return Content(JsonConvert.SerializeObject(departments));
        }

        /// <summary>
        /// Uses the same three cases as GetChildDepartmentListByIdentityId but returns the
        /// unserialized list, so GetChildDepartmentListByIdentityIds can merge several results
        /// before serializing once.
        /// </summary>
        public List<DepartmentInfoWebApiModel> GetChildDepartmentByIdentityIds(string token, int deptId)
        {
            if (deptId <= 0) return GetTopDepartmentList(token);
            DepartmentInfo parent = WebUtilities.DepartmentService.GetDepartmentByIdentityId(deptId);
            if (parent == null) return new List<DepartmentInfoWebApiModel>();
            IList<DepartmentInfo> departments = WebUtilities.DepartmentService.GetChildDepartments(parent.ID, token);
            return Map.Convert(null, departments);
        }
    }
}
