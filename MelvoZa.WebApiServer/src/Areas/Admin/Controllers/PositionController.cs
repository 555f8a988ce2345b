/*
 * Admin endpoints for positions in the organization structure. OrgTree and Children serve the
 * position tree after FiltrateAndFillByPermission has trimmed it to what the current user may see.
 * Create and Edit take a JSON PositionStrongModel, save the position, its optional custom metadata
 * and its leader-position links, then return freshly loaded models for the client to redraw.
 * AddUsers and RemoveUser take comma-separated user ids, and ExportPosition fills an .xls template
 * with the positions below a node. Get, Edit, Create, AddUsers and ExportPosition first call
 * ValidateFunctionPermission with the organization-management function code, and
 * OrganizationException failures are returned as error ActionResultModels.
 */
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class PositionController : Controller
    {
        public ActionResult CreateDialog()
        {
            return PartialView();
        }
        public JsonResult OrgTree()
        {
            OrganizationInfo info = WebUtilities.OrganizationService.GetAllPositionOrganizationInfo();
            // The permission filter can return null, and in that case the response is an empty
            // JSON array instead of a one-node tree.
            OrganizationInfo fillInfo = WebUtilities.OrganizationService.FiltrateAndFillByPermission(WebUtilities.CurrentUserId, info);
            List<OrganizationModel> orgModelList = new List<OrganizationModel>();
            if (fillInfo != null)
            {
                // The numeric OrganizationType is cast onto OrganizationTreeNodeType to pick the
                // node kind for the tree model.
                OrganizationModel orgModel = new OrganizationModel(fillInfo, (OrganizationTreeNodeType)fillInfo.OrganizationType);
                orgModelList.Add(orgModel);
            }
            return Json(orgModelList);
        }
        public JsonResult Children(string json)
        {
            try
            {
                // Only orgId is read from the posted node.
                OrgTreeNodeModel node = JsonConvert.DeserializeObject<OrgTreeNodeModel>(json);
                string orgId = node.orgId;
                OrganizationInfo info = WebUtilities.OrganizationService.GetPositionOrganizationInfo(orgId);
                OrganizationInfo fillInfo = WebUtilities.OrganizationService.FiltrateAndFillByPermission(WebUtilities.CurrentUserId, info);
                OrganizationModel orgModel = new OrganizationModel(fillInfo, (OrganizationTreeNodeType)fillInfo.OrganizationType);
                // Only the node's children are returned, not the node itself, so the response is
                // the next tree level under orgId.
                return Json(orgModel.children);
            }
            catch (MelvoZa.Dto.Org.Exceptions.OrganizationException e)
            {
                // On failure this endpoint returns an ActionResultModel object instead of an
                // array, so callers get one of two JSON shapes.
                var result = new ActionResultModel();
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
                return Json(result);
            }
        }
        /// <summary>
        /// Builds the permission-filtered subtree under orgId depth-first. It loads and filters
        /// each node, copies the filtered children onto orgInfo, then recurses into each child.
        /// That costs one service round trip per node, and a node whose filtered result is null or
        /// childless leaves orgInfo.Children unchanged.
        /// </summary>
        private void GetChildrenByOrgId(string orgId, ref OrganizationInfo orgInfo)
        {
            OrganizationInfo info = WebUtilities.OrganizationService.GetPositionOrganizationInfo(orgId);
            OrganizationInfo fillInfo = WebUtilities.OrganizationService.FiltrateAndFillByPermission(WebUtilities.CurrentUserId, info);
            if (fillInfo != null && fillInfo.Children != null)
            {
                orgInfo.Children = fillInfo.Children;
                for (int i = 0; i < fillInfo.Children.Count; i++)
                {
                    OrganizationInfo child = fillInfo.Children[i];
                    GetChildrenByOrgId(child.ID, ref child);
                }
            }
        }
        /// <summary>
        /// Returns the strong model used by the edit form; GetPositionInfo below returns the raw
        /// PositionInfo and makes no ValidateFunctionPermission call.
        /// </summary>
        public ActionResult Get(string id)
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            PositionInfo positionInfo = WebUtilities.PositionService.GetPositionById(id);
            PositionStrongModel model = new PositionStrongModel(positionInfo);
            return Json(model);
        }

        public ActionResult GetPositionInfo(string id)
        {
            PositionInfo positionInfo = WebUtilities.PositionService.GetPositionById(id);
            return Json(positionInfo);
        }

        [HttpPost]
        public ActionResult Edit(string json)
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            ActionResultModel result = new ActionResultModel();
            // Declared outside the try so the CodeEqualsNameException handler can still look up
            // the position that already owns the submitted code.
            string code = "";
            try
            {
                PositionStrongModel model = JsonConvert.DeserializeObject<PositionStrongModel>(json);

                // JSON text "null" deserializes to null. ArgumentNullException is not an
                // OrganizationException, so it escapes both catch blocks.
                if (model == null) throw new ArgumentNullException("model");

                var oldInfo = WebUtilities.PositionService.GetPositionById(model.id);
                code = model.code;

                // The change record starts as a copy of the stored position, so fields not
                // assigned below keep their saved values.
                PositionChangeInfo changeInfo = new PositionChangeInfo(oldInfo);
                changeInfo.Name = model.name;
                changeInfo.Code = code;
                changeInfo.LevelId = model.level;
                changeInfo.EnableTime = model.enableTime;
                changeInfo.ExpirationTime = model.expirationTime;
                // The parent can only change for Post positions, and a null parentId keeps the
                // current parent.
                if (oldInfo.PositionType == OrganizationType.Post)
                {
                    changeInfo.ParentId = model.parentId == null ? changeInfo.ParentId : model.parentId;
                }
                changeInfo.Remark = model.remark;

                WebUtilities.PositionService.ChangePositionInfo(WebUtilities.CurrentUserId, changeInfo);
                // Metadata is written only when customizeInfo is present, stored as its serialized
                // JSON under the position's id.
                if (model.customizeInfo != null)
                {
                    WebUtilities.MetadataService.SetMetadata(WebUtilities.CurrentUserId, oldInfo.ID, MetadataType.Position, JsonConvert.SerializeObject(model.customizeInfo));
                }

                // The leader links are read after the position change but before any leader edits,
                // so they are the baseline for the diff below.
                IList<PositionInfo> oldLeaderInfos = WebUtilities.PositionService.GetLeaderPositions(changeInfo.ID);
                PositionEditResult data = new PositionEditResult();

                // The position is re-read so the returned model reflects what was actually saved.
                oldInfo = WebUtilities.PositionService.GetPositionById(model.id);
                data.position = new PositionStrongModel(oldInfo);
                // A null leaderPositions removes every leader link in one call. An empty list
                // reaches the else branch and removes them one by one, with the same end state.
                if (model.leaderPositions == null)
                {
                    if (oldLeaderInfos.Count > 0)
                    {
                        // ToList runs the leader lookups now, before RemoveAllLeaderPosition
                        // deletes the links.
                        data.deletedLeaders = oldLeaderInfos.Select(x =>
                        {
                            var info = WebUtilities.OrganizationService.GetOrganizationInfo(x.ID, OrganizationType.Post);
                            return new OrganizationModel(info, (OrganizationTreeNodeType)info.OrganizationType);
                        }).ToList();

                        WebUtilities.PositionService.RemoveAllLeaderPosition(WebUtilities.CurrentUserId, changeInfo.ID);
                    }
                }
                else
                {
                    //删除变更以后
                    var deletedLeadPositions = oldLeaderInfos.Where(old => !model.leaderPositions.Exists(n => n.id == old.ID));
                    // Diffs the posted leaders against the baseline by id. With old {A,B} and
                    // posted {B,C}, C is created, A is deleted and B is left alone. Both queries
                    // are lazy and run again each time they are enumerated, but their inputs do
                    // not change in between, so each pass yields the same items.
                    var createdLeaderPisitions = model.leaderPositions.Where(n => oldLeaderInfos.Count(old => old.ID == n.id) == 0);

                    //级领岗位添加
                    foreach (var position in createdLeaderPisitions)
                    {
                        // Links are added before stale ones are removed.
                        WebUtilities.PositionService.AddLeaderPosition(WebUtilities.CurrentUserId, changeInfo.ID, position.id);
                    }
                    //级领岗位删除
                    foreach (var position in deletedLeadPositions)
                    {
                        WebUtilities.PositionService.RemoveLeaderPosition(WebUtilities.CurrentUserId, changeInfo.ID, position.ID);
                    }

                    // The created and deleted leaders are returned as tree models so the client
                    // can update its tree without reloading it.
                    data.createdLeaders = createdLeaderPisitions.Select(x =>
                    {
                        var info = WebUtilities.OrganizationService.GetOrganizationInfo(x.id, OrganizationType.Post);
                        OrganizationModel model = new OrganizationModel(info, (OrganizationTreeNodeType)info.OrganizationType);
                        return model;
                    }).ToList();
                    data.deletedLeaders = deletedLeadPositions.Select(x =>
                    {
                        var info = WebUtilities.OrganizationService.GetOrganizationInfo(x.ID, OrganizationType.Post);
                        return new OrganizationModel(info, (OrganizationTreeNodeType)info.OrganizationType);
                    }).ToList();

                }

                result.data = data;
                result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
            }
            catch (CodeEqualsNameException e)
            {
                // The thrown exception is replaced by one built from the name of the position that
                // holds the submitted code, so the message names the conflicting position.
                var info = WebUtilities.PositionService.GetPositionByCode(code);
                var err = new CodeEqualsNameException(info.Name);
                err.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = err.Message;
                result.result = ActionResultType.error;
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }

            return Json(result, new JsonSerializerSettings
            {
                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
            });
        }

        [HttpPost]
        public ActionResult Create(string json)
        {
            ActionResultModel result = new ActionResultModel();
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);

            string code = "";
            try
            {
                PositionStrongModel model = JsonConvert.DeserializeObject<PositionStrongModel>(json);

                if (model == null) throw new ArgumentNullException("model");
                code = model.code;

                // The position is created first because the metadata and leader links below need
                // its new id.
                var info = WebUtilities.PositionService.Create(WebUtilities.CurrentUserId, new PositionCreateInfo { Name = model.name, Code = code, ParentId = model.parentId, LevelId = model.level, Remark = model.remark, EnableTime= model.enableTime, ExpirationTime= model.expirationTime });
                //设置岗位属性
                if (model.customizeInfo != null)
                {
                    WebUtilities.MetadataService.SetMetadata(WebUtilities.CurrentUserId, info.ID, MetadataType.Position, JsonConvert.SerializeObject(model.customizeInfo));
                }
                //添加级领岗位
                if (model.leaderPositions != null)
                {
                    // One leader link is added per entry, and a failure part-way leaves the
                    // position and earlier links saved while returning an error result.
                    foreach (var position in model.leaderPositions)
                    {
                        WebUtilities.PositionService.AddLeaderPosition(WebUtilities.CurrentUserId, info.ID, position.id);
                    }
                }

                var orgInfo = WebUtilities.OrganizationService.GetOrganizationInfo(info.ID, OrganizationType.Post);
                // The current user's rights on the new node are computed so the returned tree node
                // carries the same permission data as nodes from OrgTree.
                orgInfo.PermissionValue = WebUtilities.PermissionService.CalculationalPermission(WebUtilities.CurrentUserId, orgInfo.ID, orgInfo.OrganizationType);
                PositionCreatedResult data = new PositionCreatedResult();
                data.org = new OrganizationModel(orgInfo,(OrganizationTreeNodeType)orgInfo.OrganizationType);
                data.position = new PositionStrongModel(info);

                result.data = data;
                result.message = WebUtilities.CurrentUserSR.GetString("createSucceed");
            }
            catch (CodeEqualsNameException e)
            {
                var info = WebUtilities.PositionService.GetPositionByCode(code);
                var err = new CodeEqualsNameException(info.Name);
                err.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = err.Message;
                result.result = ActionResultType.error;
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }

            return Json(result, new JsonSerializerSettings
            {
                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
            });
        }

        [HttpPost]
        public JsonResult AddUsers(string positionId, string userIds)
        {
            ActionResultModel result = new ActionResultModel();
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);

            try
            {
                var userPositionList = new List<UserPositionInfo>();
                // Ids are split on commas without trimming or dropping empties. "u1, u2" yields
                // "u1" and " u2", and an empty string yields one empty id.
                var tmplist = userIds.Split(new char[] { ',' });
                foreach (var item in tmplist)
                {
                    userPositionList.Add(new UserPositionInfo { PositionId = positionId, UserId = item });
                }
                WebUtilities.PositionService.AddUsersToPosition(WebUtilities.CurrentUserId, userPositionList);
                result.message = WebUtilities.CurrentUserSR.GetString("addSucceed");
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }

            return Json(result);
        }

        public ActionResult ExportPosition()
        {
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);
            // The position id comes from the query string, not from a bound parameter.
            string id = Request.Query["id"];
            string contentType = "application/octet-stream";
            // Reads the .xls template shipped under Res under the content root.
            string tempPath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}PositionImportTemplate.xls");
            string saveFileName = "PositionInfo.xls";
            HSSFWorkbook workBook = null;
            using (FileStream stream = new FileStream(tempPath, FileMode.Open, FileAccess.Read))
            {
                workBook = new HSSFWorkbook(stream);
            }
            // Row 0 of the first sheet is the header; row 1 is a sample row that is removed before
            // data is written.
            var sheet = workBook.GetSheetAt(0);
            var templateRow = sheet.GetRow(1);
            sheet.RemoveRow(templateRow);

            var RowEnumerator = sheet.GetRowEnumerator();
            var erow = sheet.GetRow(0);
            var tmpLen = erow.LastCellNum;

            var positionList = WebUtilities.PositionService.ExportPositions(id);
            foreach (var info in positionList)
            {
                // Each position is appended below the current last row, in columns name, code,
                // parent code and remark.
                var rowItem = sheet.CreateRow(sheet.LastRowNum + 1);
                var cell = rowItem.CreateCell(0);
                cell.SetCellValue(info.PositionName);
                var cell1 = rowItem.CreateCell(1);
                cell1.SetCellValue(info.PositionCode);
                var cell2 = rowItem.CreateCell(2);
                cell2.SetCellValue(info.ParentCode);
                var cell3 = rowItem.CreateCell(3);
                cell3.SetCellValue(info.Remark);
            }

            // The workbook is saved to a GUID-named file under wwwroot/external/temp, which is
            // created if it does not exist, so concurrent exports don't overwrite each other.
            string tmpFilePath = Path.Combine(WebUtilities.ContentRootPath, $"wwwroot{Path.DirectorySeparatorChar}external{Path.DirectorySeparatorChar}temp");
            tmpFilePath = $"{tmpFilePath}{Path.DirectorySeparatorChar}{Guid.NewGuid().ToString() + ".xls"}";
            var dirName = Path.GetDirectoryName(tmpFilePath);

            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            using (FileStream wstream = new FileStream(tmpFilePath, FileMode.Create))
            {
                workBook.Write(wstream);
            }

            // The open stream is handed to the File result, which sends it as a download named
            // PositionInfo.xls with a generic binary content type.
            FileStream file = new FileStream(tmpFilePath, FileMode.Open);
            return File(file, contentType, saveFileName);
        }

        [HttpPost]
        public JsonResult RemoveUser(string positionId, string userId)
        {
            ActionResultModel result = new ActionResultModel();
            // The split happens before the try, and the comma list is handed to the service as one
            // array.
            string[] strs = userId.Split(new char[] { ',' });
            try
            {
                WebUtilities.PositionService.RemoveUserFromPosition(WebUtilities.CurrentUserId, positionId, strs);
                result.message = WebUtilities.CurrentUserSR.GetString("removeSucceed");
            }
            catch (OrganizationException e)
            {
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }

            return Json(result);
        }
    }
}
