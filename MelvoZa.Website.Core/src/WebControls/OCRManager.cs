/*
 * Serves the OCR admin and upload screens: each handler reads its inputs from the posted form or
 * request through PageHelper, calls a service on WebsiteUtility.Instance (mostly OCRManagement)
 * and writes its outcome into the result dictionary it is given. The handlers manage OCR types and
 * their field and image configuration, per-folder OCR strategies and OCR tasks, and they support
 * file-version and file creation for OCR output. They keep no fields, so the dictionary is their
 * only output channel. Most handlers that deserialize JSON catch every exception and report result
 * code 7, and several treat code 0 as success before adding ids or payloads. AddType returns the
 * new typeId only on code 0, and SaveConfig rejects a typeId of 0 with code 7.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using MelvoZa.Document;
using MelvoZa.OCR;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Handlers here read only PageHelper and WebsiteUtility, not instance data, so they depend on
    /// the current request and signed-in user rather than on this object.
    /// </summary>
    public class OCRManager : RichClientControl
    {

        /// <summary>
        /// Deserializes the posted "data" JSON into an OCR type and adds it. Only when the service
        /// returns 0 is "typeId" added, read back from the same model object passed to AddType.
        /// </summary>
        protected void AddType(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                // A missing or malformed "data" value throws here and is caught below, producing
                // result 7 after the message is logged under "AddOcrType".
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRType>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.AddType(groupModel);
                result.Add("result", resultint);
                if (resultint == 0)
                {
                    result.Add("typeId", groupModel.TypeId);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("AddOcrType", ex.Message, null);
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Updates an existing OCR type from the posted JSON, passing the current user token to the
        /// service, unlike AddType; any exception yields result 7 with no logging.
        /// </summary>
        protected void EditType(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRType>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.EditType(token, groupModel);
                result.Add("result", resultint);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Saves the field configuration ("t_config") and image configuration ("img_config") for
        /// the type named by "typeId".
        /// </summary>
        protected void SaveConfig(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var id = PageHelper.GetFormValue("typeId", 0);
            var config = PageHelper.GetFormValue("t_config", string.Empty);
            var imgConfig = PageHelper.GetFormValue("img_config", string.Empty);

            // Reverses HTML entity escaping on the image config; "&quot;" becomes a single quote,
            // not a double one. Because "&amp;" is decoded after "&gt;", the text "a&amp;gt;b"
            // ends as "a&gt;b" rather than "a>b".
            imgConfig = imgConfig.Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&").Replace("&quot;", "'");
            // A typeId of 0, which is also the default when the form value is missing, is rejected
            // with code 7 before any parsing or service call.
            if (id == 0)
            {
                result["result"] = 7;
                return;
            }

            try
            {

                // The model starts in state 1; the raw JSON strings are stored as they are, and
                // only the field config is parsed to choose the state.
                EDoc2OCRType groupModel = new EDoc2OCRType
                {
                    TypeId = id,
                    TypeConfig = config,
                    ImageConfig = imgConfig,
                    TypeState = 1,
                };
                // Malformed field-config JSON throws and is reported as 7 by the catch below.
                var configList = JsonConvert.DeserializeObject<List<EDoc2OCRTypeConfig>>(config);
                // State becomes 2 only when the parsed list has at least one entry; a null or
                // empty list keeps state 1. For example "[]" gives 1 and a one-element array gives
                // 2.
                if (configList != null && configList.Count > 0)
                {
                    groupModel.TypeState = 2;
                }
                var resultint = WebsiteUtility.Instance.OCRManagement.SaveConfig(groupModel);
                result["result"] = resultint;
            }
            catch (Exception)
            {
                result["result"] = 7;
            }
        }
        /// <summary>
        /// Removes the type named by "typeId" (0 when absent) for the current user token; any
        /// failure in the call yields 7.
        /// </summary>
        protected void RemoveType(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var typeId = PageHelper.GetFormValue("typeId", 0);
            try
            {
                var resultint = WebsiteUtility.Instance.OCRManagement.RemoveType(token, typeId);
                result.Add("result", resultint);
            }
            catch (Exception ex)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Looks up one type by "typeId". The service code is always returned, and "type" is added
        /// only when an entity came back.
        /// </summary>
        protected void GetType(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var typeId = PageHelper.GetFormValue("typeId", 0);
            int resultint = WebsiteUtility.Instance.OCRManagement.GetType(typeId, out EDoc2OCRType ent);
            result["result"] = resultint;
            if (ent != null)
            {
                result["type"] = ent;
            }
        }
        /// <summary>
        /// Lists types filtered by the "state" form value (default 0). "totalCount" is simply the
        /// size of the returned list, so it assumes the service never leaves the list null.
        /// </summary>
        protected void GetTypeList(Dictionary<string, object> result)
        {
            var state = PageHelper.GetFormValue("state", 0);
            int resultint = WebsiteUtility.Instance.OCRManagement.GetTypeList(state, out List<EDoc2OCRType> entlist);
            result["result"] = resultint;
            result["totalCount"] = entlist.Count;
            result["types"] = entlist;
        }
        /// <summary>
        /// Returns both the parsed field configs ("data") and image configs ("imgData") for a type,
        /// whatever code the service returns.
        /// </summary>
        protected void GetConfig(Dictionary<string, object> result)
        {
            var typeId = PageHelper.GetFormValue("typeId", 0);
            int resultint = WebsiteUtility.Instance.OCRManagement.GetTypeConfig(typeId, out List<EDoc2OCRTypeConfig> eEnt, out List<Edoc2OCRImageConfigOutModel> imgEnt);
            result["result"] = resultint;
            result["data"] = eEnt;
            result["imgData"] = imgEnt;
        }
        /// <summary>
        /// Dispatches one posted strategy to add, edit or remove based on its ids, then reports
        /// "StrategyId" on code 0.
        /// </summary>
        protected void SaveStrategy(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");

            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRStrategy>(data.ToString());
                var resultint = 0;
                // With StrategyId 5 and OcrType 1 the strategy is edited; with StrategyId 5 and
                // OcrType 0 it is removed; with StrategyId 0 it is added whatever its OcrType.
                if (groupModel.StrategyId > 0)
                {
                    if (groupModel.OcrType > 0)
                    {
                        resultint = WebsiteUtility.Instance.OCRManagement.EditStrategy(token, groupModel);
                    }
                    else
                    {
                        resultint = WebsiteUtility.Instance.OCRManagement.RemoveStrategy(token, groupModel.StrategyId);
                    }
                }
                else
                {
                    resultint = WebsiteUtility.Instance.OCRManagement.AddStrategy(groupModel);
                }

                result.Add("result", resultint);
                if (resultint == 0)
                {
                    // After an add, StrategyId is read from the model object passed to
                    // AddStrategy; after an edit or remove it is the posted value.
                    result.Add("StrategyId", groupModel.StrategyId);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("SaveStrategy", ex.Message, null);
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Fetches the strategy for "folderId" and also sends the configured OCR size limit,
        /// falling back to the literal "4,50" when the setting is null or empty.
        /// </summary>
        protected void GetStrategy(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var folderId = PageHelper.GetFormValue("folderId", 0);
            int resultint = WebsiteUtility.Instance.OCRManagement.GetStrategy(folderId, out EDoc2OCRStrategy ent);
            result["result"] = resultint;
            result["strategy"] = ent;
            result["ocrmaxsize"] = string.IsNullOrEmpty(WebsiteUtility.ocrMaxSize) ? "4,50" : WebsiteUtility.ocrMaxSize;
        }
        /// <summary>
        /// Both state arguments are read from the same "state" form field, so they always carry
        /// equal values. "total" is filled by the service through the ref parameter.
        /// </summary>
        protected void GetStrategyList(Dictionary<string, object> result)
        {
            var state = PageHelper.GetFormValue("state", 0);
            var newstate = PageHelper.GetFormValue("state", 0);
            var total = 0;
            int resultint = WebsiteUtility.Instance.OCRManagement.GetStrategyList(state, newstate, ref total, out List<EDoc2OCRStrategy> entlist);
            result["result"] = resultint;
            result["total"] = total;
            // When the list is empty the "strategyList" key is left out entirely, so the client
            // must handle its absence.
            if (entlist.Count > 0)
                result["strategyList"] = entlist;
        }

        /// <summary>
        /// Adds an OCR task from the posted JSON and reports "taskId" on code 0; errors are logged
        /// under "AddOcrTask" and reported as 7.
        /// </summary>
        protected void AddTask(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRTask>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.AddTask(groupModel);
                result.Add("result", resultint);
                if (resultint == 0)
                {
                    result.Add("taskId", groupModel.TaskId);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("AddOcrTask", ex.Message, null);
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Updates a task from the posted JSON with the user token; any exception gives 7.
        /// </summary>
        protected void EditTask(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRTask>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.EditTask(token, groupModel);
                result.Add("result", resultint);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Applies a batch recognition-status update from the posted model through
        /// UpdateStatusByIds.
        /// </summary>
        protected void EditTaskDiscern(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRTaskDiscernModel>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.UpdateStatusByIds(token, groupModel);
                result.Add("result", resultint);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Applies a verification/check-state update from the posted model through
        /// UpdateCheckState.
        /// </summary>
        protected void EditTaskVerified(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRTaskVerifiedModel>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.UpdateCheckState(token, groupModel);
                result.Add("result", resultint);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Passes the raw "ids" form value to the service unparsed, so the service decides its
        /// format.
        /// </summary>
        protected void RemoveTask(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var ids = PageHelper.GetFormValue("ids");
            try
            {
                var resultint = WebsiteUtility.Instance.OCRManagement.RemoveTask(token, ids);
                result.Add("result", resultint);
            }
            catch (Exception ex)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Searches tasks with the posted criteria and returns the page in "data" plus the
        /// service's "count".
        /// </summary>
        protected void GetTaskList(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRTaskSearchModel>(data.ToString());
                var resultint = WebsiteUtility.Instance.OCRManagement.GetTaskList(token, groupModel, out List<EDoc2OCRTaskOutModel> entlist, out int count);
                result["result"] = resultint;
                result["data"] = entlist;
                result["count"] = count;
            }
            catch (Exception ex)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Returns task counts for the requested "type", defaulting to 1 when the form value is
        /// missing.
        /// </summary>
        protected void GetTaskTotalCount(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            int type = PageHelper.GetFormValue("type", 1);
            try
            {
                var resultint = WebsiteUtility.Instance.OCRManagement.GetTaskTotalCount(token, type, out EDoc2OCRTaskCountOutModel ent);
                result["result"] = resultint;
                result["data"] = ent;
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        /// <summary>
        /// Returns one task's content as a JSON string in "data", or an empty string when none is
        /// found. No "result" key is set on success; it appears only, as 7, when an exception
        /// occurs.
        /// </summary>
        protected void GetTask(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var data = PageHelper.GetFormValue("data");
            try
            {
                var groupModel = JsonConvert.DeserializeObject<EDoc2OCRTaskSearchForContentModel>(data.ToString());

                var resultEnt = WebsiteUtility.Instance.OCRManagement.GetTask(groupModel);
                if (resultEnt != null)
                {
                    result.Add("data", JsonConvert.SerializeObject(resultEnt));
                }
                else
                {
                    result.Add("data", "");
                }
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// Creates a new PDF version of a file on behalf of "operatorId". The steps are chained, so
        /// the check-out runs only if the file lookup returned 0, and version creation only if the
        /// check-out returned 0.
        /// </summary>
        private void CreateFileVer(Dictionary<string, object> result)
        {

            var fileId = PageHelper.GetRequestValue("fileId");
            var regoinId = PageHelper.GetRequestValue("regoinId");
            var fileSize = PageHelper.GetRequestValue("fileSize");
            // Convert.ToInt32 throws on non-numeric input and nothing here catches it, unlike the
            // JSON handlers above.
            var operatorId = Convert.ToInt32(PageHelper.GetRequestValue("operatorId"));
            var resultint = 0;
            MelvoZa.Document.IEDoc2File file = null;
            MelvoZa.Document.IEDoc2FileVer fileVer = null;
            var abc = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(operatorId);
            var account = abc.Account;
            var token = WebsiteUtility.CurrentUserToken;
            resultint = WebsiteUtility.Instance.DocumentManagement.GetFileById(Convert.ToInt32(fileId), out file);
            if (resultint == 0)
            {
                resultint = WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(token, Convert.ToInt32(operatorId), abc.Name, file);
            }
            if (resultint == 0)
            {
                // The new version keeps the file's existing name with a ".pdf" extension, in the
                // region and with the size sent by the caller.
                resultint = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileVersionPassPerm(Convert.ToInt32(regoinId), Convert.ToInt32(operatorId), file, Convert.ToInt32(fileSize), file.FileName, ".pdf", out fileVer);
            }
            if (resultint == 0)
            {
                result["fileVerId"] = fileVer.File_VerId;
            }
            else
            {
                // Any nonzero code in the chain reports fileVerId 0 along with that code in
                // "result".
                result["fileVerId"] = 0;
            }
            result["result"] = resultint;
        }

        /// <summary>
        /// 修改文件
        /// </summary>
        public void MoveInFile(Dictionary<string, object> result)
        {
            // TryParse leaves fileid or fileverid2 at 0 when the request value is missing or not a
            // number.
            var fileId = PageHelper.GetRequestValue("fileId");
            var fileverid = PageHelper.GetRequestValue("fileverid");
            int.TryParse(fileId, out int fileid);
            int.TryParse(fileverid, out int fileverid2);
            var resultint = 0;
            var operatorId = Convert.ToInt32(PageHelper.GetRequestValue("operatorId"));
            var account = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(operatorId).Account;
            var token = WebsiteUtility.CurrentUserToken;
            // The return code of this lookup is not checked; the next call reads the version's id
            // and size from the returned entity.
            WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileverid2, 2, out IEDoc2FileVer ent);
            // Completes the version using the CopyToAnother update strategy, and only this
            // completion code is reported.
            resultint = WebsiteUtility.Instance.DocumentManagement.CompleteFileverForStrategyUpdate(token, fileid, ent.File_VerId, ent.File_Size,
                EdocFileVerUpdateStrategy.CopyToAnother, null, null, null, null, null);
            result["result"] = resultint;
        }

        /// <summary>
        /// 转换ocr是否有设置
        /// </summary>
        public void IsOcrSerice(Dictionary<string, object> result)
        {
            // Reports the string "1" when the file's FileCreateType is 3 and "0" otherwise, as
            // strings rather than integers.
            var fileId = PageHelper.GetRequestValue("fileId");
            MelvoZa.Document.IEDoc2File file = null;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(Convert.ToInt32(fileId), out file);
            if (file.FileCreateType == 3)
            {
                result["result"] = "1";
            }
            else
            {
                result["result"] = "0";
            }
        }

        /// <summary>
        /// 获取文件夹的OCR策略
        /// </summary>
        public void GetOcrStrategy(Dictionary<string, object> result)
        {
            // Despite its local name, folderId holds the form value "fileId"; the strategy is then
            // looked up on that file's parent folder.
            var token = WebsiteUtility.CurrentUserToken;
            var folderId = PageHelper.GetFormValue("fileId", 0);
            MelvoZa.Document.IEDoc2File file = null;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(Convert.ToInt32(folderId), out file);
            int resultint = WebsiteUtility.Instance.OCRManagement.GetStrategy(file.ParentFolderId, out EDoc2OCRStrategy ent);
            if (resultint == 0)
            {
                if (ent != null)
                {
                    // Only OcrType 2 loads the linked OCR type and adds its TypeConfig and
                    // MetaTypeId; other types return only the strategy fields.
                    if (ent.OcrType == 2)
                    {
                        WebsiteUtility.Instance.OCRManagement.OutTypeContent(ent.OcrTypeId, out EDoc2OCRType entType);
                        result["TypeConfig"] = entType.TypeConfig;
                        result["MetaTypeId"] = entType.MetaTypeId;
                    }
                    result["OcrType"] = ent.OcrType;
                    result["ModePdf"] = ent.ModePdf;
                    result["ModeImage"] = ent.ModeImage;
                    result["OcrTypeId"] = ent.OcrTypeId;
                    // Success is reported as the integer 0, while both failure paths below report
                    // the string "1".
                    result["result"] = 0;
                }
                else
                {
                    result["result"] = "1";
                }
            }
            else
            {
                result["result"] = "1";
            }
        }
        /// <summary>
        /// 新建文件
        /// </summary>
        public void CreateOcrFile(Dictionary<string, object> result)
        {
            // Creates an OCR output file record in folder "parentId" after checking the storage
            // rule for a file of the given length.
            var fileName = PageHelper.GetRequestValue("fileName");
            var fileRemark = PageHelper.GetRequestValue("fileRemark");
            var contentType = PageHelper.GetRequestValue("contentType");
            // long.Parse throws on a missing or non-numeric "length", and no catch surrounds this
            // handler.
            var length = long.Parse(PageHelper.GetRequestValue("length"));
            var attachType = Convert.ToInt32(PageHelper.GetRequestValue("attachType"));
            var parentId = Convert.ToInt32(PageHelper.GetRequestValue("parentId"));
            var userId = Convert.ToInt32(PageHelper.GetRequestValue("userId"));
            var account = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(userId).Account;
            var token = WebsiteUtility.CurrentUserToken;
            // The upload rule is evaluated against the top attachment folder, not against
            // parentId, and it supplies the storage region for the new file.
            WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult(token, WebsiteUtility.Instance.TopAttachFolderId, 0, length, false, 0, out MelvoZa.RuleStorageService.RuleStorageResult ruleResult);
            if (ruleResult.RuleStorageCode == RuleStorageCode.Success)
            {
                // The name is lower-cased, a fresh GUID is generated for the call and the
                // extension is fixed to ".pdf". The created file object itself is placed in
                // "result".
                WebsiteUtility.Instance.DocumentManagement.CreateFileOcr(ruleResult.RegionId, token, parentId, fileName.ToLower(), fileRemark, Guid.NewGuid().ToString(), ".pdf", contentType, 0, length, false, out IEDoc2File file);
                result["result"] = file;
            }
        }

        /// <summary>
        /// Reports 2402 when the license has the "OCR" module disabled and 0 when it is enabled.
        /// </summary>
        public void IsOcrlic(Dictionary<string, object> result)
        {
            if (!SystemManager.LicenseInfo.IsModuleEnable("OCR"))
            {
                result["result"] = 2402;
            }
            else
            {
                result["result"] = 0;
            }
        }

        /// <summary>
        /// Returns the metadata list from the OCR service, called with false, under the key
        /// "fDatas"; no result code is set.
        /// </summary>
        protected void GetMetaList(Dictionary<string, object> result)
        {
            var data = WebsiteUtility.Instance.OCRManagement.GetMetaList(false);
            result["fDatas"] = data;
        }
    }
}
