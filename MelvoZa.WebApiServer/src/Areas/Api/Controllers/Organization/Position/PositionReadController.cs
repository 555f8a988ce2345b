/*
 * Serves read-only position data as JSON strings: each action fetches `PositionInfo` records from
 * `WebUtilities.PositionService`, maps them to `PositionInfoWebApiModel` through `Map.Convert`,
 * and returns the serialized text via `Content`. The actions cover the top position, lookups by
 * one or several ids, and the child positions of one or several ids. Comma-separated id strings
 * are parsed item by item, and items that fail to parse or match no position are skipped. In the
 * child lookups, an id of zero or below yields the top position instead of children. Within the
 * actions shown, the token is passed on only to `GetChildPositions`.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Areas.Api.Models.Organization;
using Newtonsoft.Json;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Organization.Position
{
    [Area("Api")]
    public class PositionReadController : Controller
    {
        /// <summary>
        /// Wraps the top position in a one-element list, so the JSON is an array with the same
        /// shape as the list endpoints.
        /// </summary>
        public ActionResult GetTopPositionList(string token)
        {
            PositionInfo PositionInfo = WebUtilities.PositionService.GetTopPosition();
            return Content(JsonConvert.SerializeObject(new List<PositionInfoWebApiModel>() { Map.Convert(PositionInfo) }));
        }

        /// <summary>
        /// Returns the same one-element list unserialized; the child-position methods use it as
        /// their result for ids of zero or below.
        /// </summary>
        public List<PositionInfoWebApiModel> GetTopPositionListInfo(string token)
        {
            PositionInfo PositionInfo = WebUtilities.PositionService.GetTopPosition();
            return new List<PositionInfoWebApiModel>() { Map.Convert(PositionInfo) };
        }

        /// <summary>
        /// 获取顶级岗位
        /// </summary>
        /// <param name="token">登录票据</param>
        public ActionResult GetTopPositionInfo(string token)
        {
            PositionInfo PositionInfo = WebUtilities.PositionService.GetTopPosition();

            // Unlike `GetTopPositionList`, this serializes a single object rather than an array.
            return Content(JsonConvert.SerializeObject(Map.Convert(PositionInfo)));
        }

        /// <summary>
        /// 根据主键编号获取相应的岗位
        /// </summary>
        public ActionResult GetPositionInfoByIdentityId(string token, int positionId)
        {
            PositionInfo positionInfo = WebUtilities.PositionService.GetPositionByIdentityId(positionId);
            // The top position is returned only when the lookup fails and the id is 1 or less: a
            // missing id 1 yields the top position, while a missing id 5 yields an empty array.
            if (positionInfo == null && positionId <= 1)
            {
                positionInfo = WebUtilities.PositionService.GetTopPosition();
            }
            PositionInfoWebApiModel positionInfoWebApiModel = null;
            if (positionInfo != null)
            {
                positionInfoWebApiModel = Map.Convert(positionInfo);
            }

            // The result is always an array of zero or one element, so the JSON is "[]" rather
            // than null when nothing matched.
            List<PositionInfoWebApiModel> positions;
            if (positionInfoWebApiModel != null)
            {
                positions = new List<PositionInfoWebApiModel>();
                positions.Add(positionInfoWebApiModel);
            }
            else
            {
                positions = new List<PositionInfoWebApiModel>();
            }
            return Content(JsonConvert.SerializeObject(positions));
        }

        public ActionResult GetPositionInfoByIdentityIds(string token, string positionIds)
        {
            IList<PositionInfoWebApiModel> positionInfoList = new List<PositionInfoWebApiModel>();
            if (!string.IsNullOrEmpty(positionIds))
            {
                // Items are handled in input order. For "3,x,,7", "x" and the empty item fail
                // `TryParse`, so only 3 and 7 are looked up. Repeated ids give repeated entries.
                string[] positionIdArr = positionIds.Split(',');
                foreach (var str in positionIdArr)
                {
                    if (int.TryParse(str, out int positionId) && WebUtilities.PositionService.GetPositionByIdentityId(positionId) is PositionInfo positionInfo)
                    {
                        positionInfoList.Add(Map.Convert(positionInfo));
                    }
                }
            }
            return Content(JsonConvert.SerializeObject(positionInfoList));
        }

        public ActionResult GetChildPositionListByIdentityId(string token, int positionId)
        {
            // Ids of zero or below return the top position itself, not its children.
            if (positionId <= 0)
            {
                return Content(JsonConvert.SerializeObject(GetTopPositionListInfo(token)));
            }

            PositionInfo PositionInfo = WebUtilities.PositionService.GetPositionByIdentityId(positionId);
            if (PositionInfo == null) return Content(JsonConvert.SerializeObject(new List<PositionInfoWebApiModel>()));

            // Children are requested by the found record's `ID`, not the raw argument.
            IList<PositionInfo> PositionInfos = WebUtilities.PositionService.GetChildPositions(PositionInfo.ID, token);

            return Content(JsonConvert.SerializeObject(Map.Convert(null, PositionInfos)));
        }

        public ActionResult GetChildPositionListByIdentityIds(string token, string positionIds)
        {
            List<PositionInfoWebApiModel> results = new List<PositionInfoWebApiModel>();
            if (!string.IsNullOrEmpty(positionIds))
            {
                string[] positionIdStrs = positionIds.Split(',');
                foreach(var str in positionIdStrs)
                {
                    // Each parsed id expands to its children, and the lists are concatenated
                    // without removing duplicates; "0,4" gives the top position followed by the
                    // children of 4.
                    if (int.TryParse(str, out int positionIdInt))
                    {                     
                        results.AddRange(GetChildPositionListByIdentityIdInfo(token, positionIdInt));
                    }                
                }
            }
            return Content(JsonConvert.SerializeObject(results));
        }
        /// <summary>
        /// `[NonAction]` keeps this int overload out of action selection, so requests for this name
        /// reach only the string overload; the body matches `GetChildPositionListByIdentityId`.
        /// </summary>
        [NonAction]
        public ActionResult GetChildPositionListByIdentityIds(string token, int positionId)
        {
            if (positionId <= 0)
            {
                return Content(JsonConvert.SerializeObject(GetTopPositionListInfo(token)));
            }

            PositionInfo PositionInfo = WebUtilities.PositionService.GetPositionByIdentityId(positionId);
            if (PositionInfo == null) return Content(JsonConvert.SerializeObject(new List<PositionInfoWebApiModel>()));

            IList<PositionInfo> PositionInfos = WebUtilities.PositionService.GetChildPositions(PositionInfo.ID, token);

            return Content(JsonConvert.SerializeObject(Map.Convert(null, PositionInfos)));
        }
        /// <summary>
        /// Applies the same rules as the single-id action but returns the list unserialized, so the
        /// multi-id action can merge the results before serializing once.
        /// </summary>
        private List<PositionInfoWebApiModel> GetChildPositionListByIdentityIdInfo(string token, int positionId)
        {
            if (positionId <= 0)
            {
                return GetTopPositionListInfo(token);
            }

            PositionInfo PositionInfo = WebUtilities.PositionService.GetPositionByIdentityId(positionId);
            if (PositionInfo == null) return new List<PositionInfoWebApiModel>();

            IList<PositionInfo> PositionInfos = WebUtilities.PositionService.GetChildPositions(PositionInfo.ID, token);

            return Map.Convert(null, PositionInfos);
        }

    }
}
