/*
 * Serves the version-control, metadata and client-update screens. Each handler reads posted form
 * values, resolves the target file or folder for the signed-in user, calls a WebsiteUtility
 * service and copies what comes back into the caller's result dictionary. The check-in, check-out,
 * rollback and listing handlers share GetFileById for lookups, and they share GetFileDict and one
 * per-version key set for replies, which are read after the action so they show the changed state.
 * Metadata writes decode control-character-delimited strings, through GetMetaObjTypeByStrMeta or
 * an inline parser, into IEDoc2MetaObjType lists before calling the file or folder service. The
 * remaining handlers manage release records and upgrade strategies keyed by numeric product types,
 * and they also remove release files under the web root.
 */
using MelvoZa.Core;
using MelvoZa.Dto.Org;
using MelvoZa.Document;
using MelvoZa.MetaData;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Handlers that read their input from the posted form and write the reply into the supplied
    /// dictionary. "result" is 0 on success and a nonzero code otherwise; callers read the other
    /// keys only alongside it.
    /// </summary>
    public class VersionManager : RichClientControl
    {
        #region 检出
        /// <summary>
        /// This always reports that no operation is pending, with result 0.
        /// </summary>
        protected void CheckoutIsHasOperation(Dictionary<string, object> result)
        {
            bool isOperation = false;
            result["result"] = 0;
            result["isOperation"] = isOperation;
        }

        /// <summary>
        /// Finishes a submitted version under the posted strategy, then replies with the refreshed
        /// version and the file. The steps run in this order: reject zero ids, look the file up,
        /// map fileStrategy, read the submitted version to get its size, complete it, read it
        /// again, and build lastVer and file. When the file lookup finds nothing, only "result" is
        /// set, and it holds the lookup code.
        /// </summary>
        public void ChekInFileByDlog(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int fileVerId = Convert.ToInt32(Context.Request.Form["fileVerId"]);
            int fileStrategy = Convert.ToInt32(Context.Request.Form["fileStrategy"]);
            string remark = Context.Request.Form["remark"];
            // 601 is returned when either id is missing or 0, before any lookup.
            if (fileId == 0 || fileVerId == 0)
            {
                result["result"] = 601;
                return;
            }
            IEDoc2File file;
            IEDoc2FileVer lastFileVer;
            // resultNum starts as the lookup code and becomes the completion code only when a file
            // is found, so a missing file reports whatever the lookup returned.
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // The posted FileStrategy constant is translated to the service enum. For example,
                // a posted value equal to FileStrategy.PUBLISH yields Publish, and any unknown
                // value yields None, which the completion call then receives unchanged.
                EdocFileVerUpdateStrategy strategy;
                // Strategies other than overlay and publish map to None.
                if (fileStrategy == FileStrategy.OVERLAYFILE)
                {
                    strategy = EdocFileVerUpdateStrategy.OverLay;
                }
                else if (fileStrategy == FileStrategy.PUBLISH)
                {
                    strategy = EdocFileVerUpdateStrategy.Publish;
                }
                else
                {
                    strategy = EdocFileVerUpdateStrategy.None;
                }

                // The first read supplies the submitted size for the completion call. The second
                // read, after completion, returns the record as updated by it.
                WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, (int)EdocFileVerStatus.Submited, out lastFileVer);
                // A missing submitted version stops the handler with 601 before anything is
                // completed, so the version record stays as it was.
                if (lastFileVer == null)
                {
                    result["result"] = 601;
                    return;
                }
                // The completion code replaces the lookup code and is what the client gets back.
                // The dictionaries below are built whatever that code is. The size passed here is
                // the one read from the submitted record just above, so the first read must come
                // first.
                resultNum = WebsiteUtility.Instance.DocumentManagement.CompleteFileverForStrategyUpdate(WebsiteUtility.CurrentUserToken, fileId,
                    fileVerId, lastFileVer.File_Size, strategy, null, null, null, null, null);

                WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, (int)EdocFileVerStatus.Submited, out lastFileVer);
                // lastVer is added only when the second read still finds the version with the
                // submitted status. Otherwise the reply carries only file and result.
                if (lastFileVer != null)
                {
                    // Uses the same keys as GetFileVersionDict and the other version replies,
                    // without secState, so keep them in step when a key is added. The creator's
                    // display name comes from one org lookup and is "" when none is found.
                    Dictionary<string, object> lastVerDict = new Dictionary<string, object>();
                    lastVerDict["dirId"] = lastFileVer.Dir_Id;
                    BasicInfo createOperator = OrgServiceFactory.UserService.GetBasicInfo(lastFileVer.File_CreateOperator);
                    if (createOperator != null)
                    {
                        lastVerDict["createOperator"] = createOperator.Name;
                    }
                    else
                    {
                        lastVerDict["createOperator"] = "";
                    }
                    lastVerDict["createOperatorId"] = lastFileVer.File_CreateOperator;
                    lastVerDict["createTime"] = lastFileVer.File_CreateTime;
                    lastVerDict["createType"] = lastFileVer.File_CreateType;
                    lastVerDict["fileId"] = lastFileVer.File_Id;
                    lastVerDict["remark"] = lastFileVer.File_Remark;
                    lastVerDict["fileSize"] = lastFileVer.File_Size;
                    lastVerDict["subVerNum"] = lastFileVer.File_SubVerNum;
                    lastVerDict["verCode"] = lastFileVer.File_VerCode;
                    lastVerDict["fileVerId"] = lastFileVer.File_VerId;
                    lastVerDict["verNum"] = lastFileVer.File_VerNum;
                    lastVerDict["extName"] = lastFileVer.File_VerExtName;
                    lastVerDict["name"] = lastFileVer.File_VerName;
                    result["lastVer"] = lastVerDict;
                }
                // GetFileDict does its own fresh lookup, so this snapshot shows the file after
                // completion. It is null if that lookup finds nothing.
                result["file"] = GetFileDict(fileId);
            }

            result["result"] = resultNum;
        }
        #endregion

        #region 版本管理
        /// <summary>
        /// 设置当前版本
        /// </summary>
        protected void SetCurrentFileVersion(Dictionary<string, object> result)
        {
            // Makes the posted version the current one. The file is looked up first. A file that
            // exists but is not in the normal state gets 708, a missing file gets its lookup code,
            // and only then does the rollback run.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int fileVerId = Convert.ToInt32(Context.Request.Form["fileVerId"]);
            IEDoc2File file = null;
            IEDoc2Folder folder = null;
            int resultNum = GetFileById(fileId, out file);
            // 708 is returned for a file that is not in the normal state, e.g. one that is checked
            // out; rollback only runs on normal files.
            if ((file != null) && (file.FileState != (int)EdocFileState.EdocFileStateNormal))
            {
                result["result"] = 708;
                return;
            }
            if (file == null)
            {
                result["result"] = resultNum;
                return;
            }
            // The parent folder and its version strategy are read before the rollback. FolderPath
            // is read from the folder without a null check, so the parent folder lookup must
            // succeed for the rollback to be reached.
            WebsiteUtility.Instance.EDoc2FolderManagement.GetParentFolder(WebsiteUtility.CurrentUserToken, file.ParentFolderId, out folder);
            IVersionStrategy strategy;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetVersionStrategy(folder.FolderPath, out strategy);
            if (file != null)
            {
                // RollBackCurrentFileVersion takes the version id before the file id; keep this
                // order when editing the call.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.RollBackCurrentFileVersion(WebsiteUtility.CurrentUserToken, fileVerId, fileId);
            }
            result["result"] = resultNum;
        }

        protected void GetAllFileVersion(Dictionary<string, object> result)
        {
            // Lists every version of a file with creator names and per-version security state,
            // then adds the user's version permission. For a missing file only "result" is set,
            // holding the lookup code; otherwise "result" carries the version-listing code.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // fileVersion starts empty and stays empty when the listing fails or returns no
                // rows, so the key is still present for the client.
                List<Dictionary<string, object>> fileVersion = new List<Dictionary<string, object>>();
                List<IEDoc2FileVer> fileVers = null;
                // The listing code replaces the lookup code. Thanks to the short-circuit &&,
                // fileVers is read only when that code is 0, so a failed call never touches the
                // list.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.GetAllFileVersion(fileId, out fileVers);
                if (resultNum == 0 && fileVers.Count > 0)
                {
                    // All creator names are fetched in one batch call. A creator missing from the
                    // batch gets an empty name instead of failing the row.
                    ConcurrentDictionary<int, BasicInfo> basicInfoDict = OrgServiceFactory.UserService.GetBasicInfos(fileVers.Select(x => x.File_CreateOperator).ToList());
                    foreach (IEDoc2FileVer fileVer in fileVers)
                    {
                        Dictionary<string, object> fileVerDict = new Dictionary<string, object>();
                        fileVerDict["dirId"] = fileVer.Dir_Id;
                        BasicInfo createOperator;
                        // TryGetValue is used because the batch result may lack some creators; a
                        // plain indexer would throw KeyNotFoundException for those rows.
                        if (basicInfoDict.TryGetValue(fileVer.File_CreateOperator, out createOperator))
                        {
                            fileVerDict["createOperator"] = createOperator.Name;
                        }
                        else
                        {
                            fileVerDict["createOperator"] = "";
                        }
                        fileVerDict["createOperatorId"] = fileVer.File_CreateOperator;
                        fileVerDict["createTime"] = fileVer.File_CreateTime;
                        fileVerDict["createType"] = fileVer.File_CreateType;
                        fileVerDict["fileId"] = fileVer.File_Id;
                        fileVerDict["remark"] = fileVer.File_Remark;
                        fileVerDict["fileSize"] = fileVer.File_Size;
                        fileVerDict["subVerNum"] = fileVer.File_SubVerNum;
                        fileVerDict["verCode"] = fileVer.File_VerCode;
                        fileVerDict["fileVerId"] = fileVer.File_VerId;
                        fileVerDict["verNum"] = fileVer.File_VerNum;
                        fileVerDict["extName"] = fileVer.File_VerExtName;
                        fileVerDict["name"] = fileVer.File_VerName;
                        fileVerDict["secState"] = 0; // 保密状态 1 加密中 0 已经解密
                        // The security state is queried only when the content safe engine is not
                        // "MelvoZa"; otherwise it stays 0.
                        if (WebsiteUtility.InstanceConfig.ContentSafeEngine != "MelvoZa")
                        {
                            // This makes one service call per version. A file with 30 versions
                            // therefore makes 30 calls here, on top of the single batch name
                            // lookup.
                            fileVerDict["secState"] = WebsiteUtility.Instance.EDoc2FileVerManagement.GetFileVerSecStatie(fileVer.File_Id, fileVer.File_VerId);
                        }
                        fileVersion.Add(fileVerDict);
                    }
                }
                // fileVersion is an empty list, not absent, when the file has no versions.
                result["fileVersion"] = fileVersion;
                // The permission is computed even when the listing failed, and its own return code
                // is not checked. Only the out value is sent, as fileVerPermission.
                int permission = 0;
                WebsiteUtility.Instance.DocumentManagement.CalculateFileVerPerm(WebsiteUtility.CurrentUserToken, fileId, out permission);
                result["fileVerPermission"] = permission;
            }
            result["result"] = resultNum;
        }

        protected void GetFileVersionByPageSize(Dictionary<string, object> result)
        {
            // Lists one page of versions. Unlike GetAllFileVersion, it sends 1 for any failed
            // lookup, fetches permissions before the listing, adds fileVerCreateType to each row
            // and reports totalCount. currentPage and pageSize go to the service as converted,
            // with no range checks here.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
            int currentPage = Convert.ToInt32(Context.Request.Form["currentPage"]);
            string userToken = WebsiteUtility.CurrentUserToken;
            IEDoc2File file;
            int resultNum = WebsiteUtility.Instance.DocumentManagement.GetFileById(userToken, fileId, out file);
            // Any nonzero lookup code collapses to 1, so the client cannot tell which lookup error
            // occurred.
            if (resultNum != 0)
            {
                result["result"] = 1;
                return;
            }
            List<Dictionary<string, object>> fileVersion = new List<Dictionary<string, object>>();
            int totalCount;

            int permission;
            // fileVerPermission comes from CalculateFileVerPerm. finalPerm, from
            // GetFileUserPermission, is used only for the SecVersion test below; the two are
            // separate values.
            WebsiteUtility.Instance.DocumentManagement.CalculateFileVerPerm(userToken, fileId, out permission);

            int finalPerm;
            // finalPerm is a bit mask. The test keeps only the SecVersion bit, so other bits set
            // alongside it do not change the outcome, and a mask without that bit gives false.
            WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(userToken, fileId, out finalPerm);

            List<IEDoc2FileVer> fileVers = null;
            // Whether the user's final permission contains the SecVersion bit is passed as a flag,
            // which decides how the service lists the versions.
            resultNum = WebsiteUtility.Instance.EDoc2FileManagement.GetFileVersionByPageSize(userToken, fileId, currentPage, pageSize, ((finalPerm & (int)EDoc2PermType.SecVersion) == (int)EDoc2PermType.SecVersion), out totalCount, out fileVers);
            if (fileVers != null && fileVers.Count > 0)
            {
                int suCount = fileVers.Where<IEDoc2FileVer>(v => v.File_SubVerNum != 0).ToList<IEDoc2FileVer>().Count;
            }
            // Rows are built only when the paged call returns 0 and the page holds at least one
            // version. Otherwise fileVersion goes out as an empty list.
            if (resultNum == 0 && fileVers.Count > 0)
            {
                // As in GetAllFileVersion, creator names are fetched in one batch for the whole
                // page, and a creator missing from it gets "".
                ConcurrentDictionary<int, BasicInfo> basicInfoDict = OrgServiceFactory.UserService.GetBasicInfos(fileVers.Select(x => x.File_CreateOperator).ToList());
                foreach (IEDoc2FileVer fileVer in fileVers)
                {
                    Dictionary<string, object> fileVerDict = new Dictionary<string, object>();
                    fileVerDict["dirId"] = fileVer.Dir_Id;
                    BasicInfo createOperator;
                    if (basicInfoDict.TryGetValue(fileVer.File_CreateOperator, out createOperator))
                    {
                        fileVerDict["createOperator"] = createOperator.Name;
                    }
                    else
                    {
                        fileVerDict["createOperator"] = "";
                    }
                    fileVerDict["createOperatorId"] = fileVer.File_CreateOperator;
                    fileVerDict["createTime"] = fileVer.File_CreateTime;
                    fileVerDict["createType"] = fileVer.File_CreateType;
                    fileVerDict["fileId"] = fileVer.File_Id;
                    fileVerDict["remark"] = fileVer.File_Remark;
                    fileVerDict["fileSize"] = fileVer.File_Size;
                    fileVerDict["subVerNum"] = fileVer.File_SubVerNum;
                    fileVerDict["verCode"] = fileVer.File_VerCode;
                    fileVerDict["fileVerId"] = fileVer.File_VerId;
                    fileVerDict["verNum"] = fileVer.File_VerNum;
                    fileVerDict["extName"] = fileVer.File_VerExtName;
                    fileVerDict["name"] = fileVer.File_VerName;
                    fileVerDict["secState"] = 0; // 保密状态 1 加密中 0 已经解密
                    // Only this paged listing adds fileVerCreateType. GetAllFileVersion and the
                    // lastVer replies do not carry it.
                    fileVerDict["fileVerCreateType"] = fileVer.FileVerCreateType;

                    if (WebsiteUtility.InstanceConfig.ContentSafeEngine != "MelvoZa")
                    {
                        fileVerDict["secState"] = WebsiteUtility.Instance.EDoc2FileVerManagement.GetFileVerSecStatie(fileVer.File_Id, fileVer.File_VerId);
                    }
                    fileVersion.Add(fileVerDict);
                }
            }

            // These four keys are set on every path past the lookup, including a failed listing.
            // totalCount is the paged call's out value.
            result["fileVersion"] = fileVersion;            
            result["fileVerPermission"] = permission;
            result["totalCount"] = totalCount;
            result["result"] = resultNum;
        }

        /// <summary>
        /// 删除文件版本
        /// </summary>
        protected void DeleteFileVersion(Dictionary<string, object> result)
        {
            // Deletes one version of a file. A missing file yields the lookup code, and a file
            // held by another user in a non-normal state yields 708; otherwise the delete call's
            // code is returned.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int fileVerId = Convert.ToInt32(Context.Request.Form["fileVerId"]);
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // The signed-in user's id is compared with the file's current operator. Example: a
                // file in a non-normal state held by user 7 can have versions deleted by user 7,
                // while user 9 gets 708. Once the file is back in the normal state, either user
                // may delete.
                int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(WebsiteUtility.CurrentUserToken);
                // 708 is returned only when the file is held by someone else and is also not in
                // the normal state. The current operator may delete versions while holding the
                // file.
                if (file.FileCurrentOperatorId != userId && file.FileState != (int)EdocFileState.EdocFileStateNormal)
                {
                    result["result"] = 708;
                    return;
                }
                // As with rollback, the version id comes before the file id.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileVersion(WebsiteUtility.CurrentUserToken, fileVerId, fileId);
            }
            result["result"] = resultNum;
        }
        #endregion

        #region Meta
        /// <summary>
        /// 得到POST过来的Meta数据
        /// </summary>
        protected void GetFileMetaData(Dictionary<string, object> result)
        {
            // Returns the metadata attached to one version of a file, together with the user's
            // type and attribute permissions for each metadata type. metaObjTypes is present only
            // when the metadata call returns 0.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int fileVerId = Convert.ToInt32(Context.Request.Form["fileVerId"]);
            IEDoc2File file;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes;
                // The service code replaces the lookup code, so once the file exists "result"
                // reports the metadata call.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.GetFileMetaData(fileVerId, fileId, out metaObjTypes);
                if (resultNum == 0)
                {
                    List<Dictionary<string, object>> metaObjTypeLists = new List<Dictionary<string, object>>();
                    foreach (IEDoc2MetaObjType metaObjType in metaObjTypes)
                    {
                        List<IEDoc2MetaValue> metaValues = metaObjType.EDoc2MetaValueList;
                        Dictionary<string, object> metaObjTypeValue = new Dictionary<string, object>();
                        metaObjTypeValue["objData"] = metaObjType.ObjData;
                        metaObjTypeValue["objId"] = metaObjType.ObjId;
                        metaObjTypeValue["objType"] = metaObjType.ObjType;
                        metaObjTypeValue["typeId"] = metaObjType.TypeId;
                        int typePermResult;
                        // Two permission calls are made per type and their return codes are
                        // ignored. Only the out values are sent, as permData and attrPermData.
                        WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out typePermResult);
                        metaObjTypeValue["permData"] = typePermResult;

                        int attrPermsResult;
                        WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypeAttrPerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out attrPermsResult);
                        metaObjTypeValue["attrPermData"] = attrPermsResult;

                        List<Dictionary<string, object>> metaAttrValues = new List<Dictionary<string, object>>();
                        // Each value becomes a five-key dictionary, kept in the order the service
                        // returned the values.
                        foreach (IEDoc2MetaValue metaValue in metaValues)
                        {
                            Dictionary<string, object> metaAttrValue = new Dictionary<string, object>();
                            metaAttrValue["attrId"] = metaValue.AttrId;
                            metaAttrValue["attrPath"] = metaValue.AttrPath;
                            metaAttrValue["attrValue"] = metaValue.AttrValue;
                            metaAttrValue["objId"] = metaValue.ObjId;
                            metaAttrValue["objType"] = metaValue.ObjType;
                            metaAttrValues.Add(metaAttrValue);
                        }
                        metaObjTypeValue["metaAttrValues"] = metaAttrValues;
                        metaObjTypeLists.Add(metaObjTypeValue);
                    }
                    result["metaObjTypes"] = metaObjTypeLists;
                }
            }
            result["result"] = resultNum;
        }
        #endregion

        #region 标签管理
        /// <summary>
        /// 设置文件标签
        /// </summary>
        protected void SetFileTag(Dictionary<string, object> result)
        {
            // Stores a tag text on a file after confirming that the file exists. The posted text
            // is passed through unchanged.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string fileTag = Context.Request.Form["fileTag"];
            IEDoc2File file;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // SetFileTag takes the tag text before the file id.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.SetFileTag(fileTag, fileId);
            }
            result["result"] = resultNum;
        }

        /// <summary>
        /// 获得文件标签
        /// </summary>
        protected void GetFileTag(Dictionary<string, object> result)
        {
            // Reads a file's tag. For a missing file only the lookup code is returned.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                IEDoc2FileTag fileTagMd;
                // "result" carries GetFileTag's own code either way, and dicTag is added only when
                // a tag object comes back, so a client must check for dicTag separately from the
                // code.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.GetFileTag(fileId, out fileTagMd);
                if (fileTagMd != null)
                {
                    Dictionary<string, object> tagDict = new Dictionary<string, object>();
                    tagDict["fileId"] = fileTagMd.FileId;
                    tagDict["tagContent"] = fileTagMd.FileTagContent;
                    result["dicTag"] = tagDict;
                }
            }
            result["result"] = resultNum;
        }
        #endregion

        /// <summary>
        /// Shared lookup that runs as the signed-in user by passing the current token. It returns
        /// the service code and sets file. Most callers branch on whether file is null rather than
        /// on the code, and keep the code to report when they stop.
        /// </summary>
        protected int GetFileById(int fileId, out IEDoc2File file)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            return WebsiteUtility.Instance.DocumentManagement.GetFileById(userToken, fileId, out file);
        }

        public void CheckOutFile(Dictionary<string, object> result)
        {
            // Checks the file out after first checking out every shortcut that points to it. Any
            // nonzero lookup code becomes 1. The reply's file snapshot is mapped by FileUtils
            // after the check-out, so it shows the new holder and state.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string userToken = WebsiteUtility.CurrentUserToken;
            int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(userToken);
            string userName = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserLoginName(userToken);
            int resultNum;
            IEDoc2File file;
            resultNum = WebsiteUtility.Instance.DocumentManagement.GetFileById(userToken, fileId, out file);
            if (resultNum != 0)
            {
                result["result"] = 1;
                return;
            }
            List<Dictionary<string, object>> shortcuts;
            // Shortcuts pointing at this file are checked out before the file itself. Their
            // results are ignored; only the file's own result is returned.
            WebsiteUtility.Instance.DocumentManagement.GetShortcutByScObjId(file.FileId, out shortcuts);
            foreach (Dictionary<string, object> shortcut in shortcuts)
            {
                // Each shortcut dictionary must carry a "fileId" entry whose text is an integer. A
                // missing key throws KeyNotFoundException and a non-number throws FormatException,
                // which stops the handler before the file itself is checked out.
                WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(userToken, int.Parse(shortcut["fileId"].ToString()));
            }
            // Only this code is returned, so a shortcut that failed to check out does not change
            // it.
            resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(userToken, fileId);
            result["file"] = MelvoZa.AppService.Core.Common.FileUtils.MapEdoc2File2DictForFileVersion(userToken, fileId);
            result["result"] = resultNum;
        }

        public void CheckInFileByUpload(Dictionary<string, object> result)
        {
            // Checks in a file whose new content was uploaded, with the posted remark. The
            // check-in runs only when the parent folder has a version strategy. Without one, the
            // reply still carries file and lastVer, but "result" is the lookup code.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string remark = Context.Request.Form["remark"];
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // The strategy is looked up by the parent folder id, so every file in the same
                // folder follows the same strategy.
                IVersionStrategy strategy = WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(file.ParentFolderId);
                if (strategy != null)
                {
                    // Every strategy type ends in the same check-in call with a null last
                    // argument.
                    switch (strategy.VersionType)
                    {
                        case StrategyVersionType.SysOnly:
                            // file is non-null here, so resultNum holds the lookup code. When that
                            // code is 0, the check-in result replaces it.
                            if (resultNum == 0)
                            {
                                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(WebsiteUtility.CurrentUserToken, remark, fileId, null);
                            }
                            else
                            {
                                // When the first lookup failed, the file is fetched again and
                                // checked in if it now exists; that check-in's result is not kept.
                                GetFileById(fileId, out file);
                                if (file != null)
                                {
                                    WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(WebsiteUtility.CurrentUserToken, remark, fileId, null);
                                }
                            }
                            break;
                        case StrategyVersionType.OfficeVer:
                            // OfficeVer and the default branch make the same call as SysOnly's
                            // first path. The switch differs only in SysOnly's handling of a
                            // nonzero lookup code.
                            resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(WebsiteUtility.CurrentUserToken, remark, fileId, null);
                            break;
                        default:
                            resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(WebsiteUtility.CurrentUserToken, remark, fileId, null);
                            break;
                    }
                }
                // The file snapshot and the last version are both read after the check-in, so they
                // show its effect.
                result["file"] = GetFileDict(fileId);
                // The last version is found by file id and file type, not by a version id from the
                // form.
                IEDoc2FileVer lastFileVer = WebsiteUtility.Instance.EDoc2FileManagement.GetLastVersion(file.FileId, file.FileType);
                if (lastFileVer != null)
                {
                    Dictionary<string, object> lastVerDict = new Dictionary<string, object>();
                    lastVerDict["dirId"] = lastFileVer.Dir_Id;
                    BasicInfo createOperator = OrgServiceFactory.UserService.GetBasicInfo(lastFileVer.File_CreateOperator);
                    if (createOperator != null)
                    {
                        lastVerDict["createOperator"] = createOperator.Name;
                    }
                    else
                    {
                        lastVerDict["createOperator"] = "";
                    }
                    lastVerDict["createOperatorId"] = lastFileVer.File_CreateOperator;
                    lastVerDict["createTime"] = lastFileVer.File_CreateTime;
                    lastVerDict["createType"] = lastFileVer.File_CreateType;
                    lastVerDict["fileId"] = lastFileVer.File_Id;
                    lastVerDict["remark"] = lastFileVer.File_Remark;
                    lastVerDict["fileSize"] = lastFileVer.File_Size;
                    lastVerDict["subVerNum"] = lastFileVer.File_SubVerNum;
                    lastVerDict["verCode"] = lastFileVer.File_VerCode;
                    lastVerDict["fileVerId"] = lastFileVer.File_VerId;
                    lastVerDict["verNum"] = lastFileVer.File_VerNum;
                    lastVerDict["extName"] = lastFileVer.File_VerExtName;
                    lastVerDict["name"] = lastFileVer.File_VerName;
                    result["lastVer"] = lastVerDict;
                }
            }
            result["result"] = resultNum;
        }

        public void CheckInFile(Dictionary<string, object> result)
        {
            // Checks in a checked-out file and then every shortcut pointing at it. Unlike
            // CheckInFileByUpload, any failed lookup returns 1 at once, and the strategy is read
            // without a null check, so the parent folder must have one.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string remark = Context.Request.Form["remark"];
            bool isFileContentUpdate = Convert.ToBoolean(Context.Request.Form["isFileContentUpdate"]);
            string userToken = WebsiteUtility.CurrentUserToken;
            int resultNum;
            IEDoc2File file;
            resultNum = WebsiteUtility.Instance.DocumentManagement.GetFileById(userToken, fileId, out file);
            if (resultNum != 0)
            {
                result["result"] = 1;
                return;
            }
            IVersionStrategy strategy = WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(file.ParentFolderId);
            switch (strategy.VersionType)
            {
                case StrategyVersionType.SysOnly:
                    // resultNum is 0 whenever execution reaches this switch, because nonzero codes
                    // already returned above. The first branch is therefore the one taken for
                    // SysOnly.
                    if (resultNum == 0)
                    {
                        resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(userToken, remark, fileId, null);
                    }
                    else
                    {
                        resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(userToken, remark, fileId, null);
                    }
                    break;
                case StrategyVersionType.OfficeVer:
                    resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(userToken, remark, fileId, null);
                    break;
                default:
                    resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(userToken, remark, fileId, null);
                    break;
            }

            List<Dictionary<string, object>> shortcuts;
            // Shortcuts are fetched only after the file's own check-in, so the shortcut check-ins
            // below follow it.
            WebsiteUtility.Instance.DocumentManagement.GetShortcutByScObjId(file.FileId, out shortcuts);
            // Shortcuts are checked in after the file, with an empty remark, and their results are
            // ignored.
            foreach (Dictionary<string, object> shortcut in shortcuts)
            {
                // As in CheckOutFile, each shortcut needs an integer "fileId" entry, or the parse
                // throws and the reply is never filled.
                WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(userToken, "", int.Parse(shortcut["fileId"].ToString()), null);
            }
            // The snapshot is mapped after the shortcuts are checked in. lastVer comes from
            // GetLastVersion by file id and type, as in the upload variant.
            result["file"] = MelvoZa.AppService.Core.Common.FileUtils.MapEdoc2File2DictForFileVersion(userToken, fileId);
            IEDoc2FileVer lastVer = WebsiteUtility.Instance.EDoc2FileManagement.GetLastVersion(file.FileId, file.FileType);
            if (lastVer != null)
            {
                Dictionary<string, object> lastVerDict = new Dictionary<string, object>();
                lastVerDict["dirId"] = lastVer.Dir_Id;


                BasicInfo createOperator = OrgServiceFactory.UserService.GetBasicInfo(lastVer.File_CreateOperator);
                if (createOperator != null)
                {
                    lastVerDict["createOperator"] = createOperator.Name;
                }
                else
                {
                    lastVerDict["createOperator"] = "";
                }
                lastVerDict["createOperatorId"] = lastVer.File_CreateOperator;
                lastVerDict["createTime"] = lastVer.File_CreateTime;
                lastVerDict["createType"] = lastVer.File_CreateType;
                lastVerDict["fileId"] = lastVer.File_Id;
                lastVerDict["remark"] = lastVer.File_Remark;
                lastVerDict["fileSize"] = lastVer.File_Size;
                lastVerDict["subVerNum"] = lastVer.File_SubVerNum;
                lastVerDict["verCode"] = lastVer.File_VerCode;
                lastVerDict["fileVerId"] = lastVer.File_VerId;
                lastVerDict["verNum"] = lastVer.File_VerNum;
                lastVerDict["extName"] = lastVer.File_VerExtName;
                lastVerDict["name"] = lastVer.File_VerName;
                result["lastVer"] = lastVerDict;
            }
            result["result"] = resultNum;
        }

        protected bool GetEnableSubVer(int folderId)
        {
            // Reports whether sub-versions are enabled for a folder. The folder is fetched by id
            // and its path is used to find the strategy. FolderPath is read without a check, so
            // the folder lookup must succeed.
            string userToken = WebsiteUtility.CurrentUserToken;
            IEDoc2Folder folder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(userToken, folderId, out folder);
            IVersionStrategy versionStrategy;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetVersionStrategy(folder.FolderPath, out versionStrategy);
            // false when the folder has no version strategy.
            return versionStrategy != null && versionStrategy.EnbleSubVer;
        }

        public void GetVersionStrategy(Dictionary<string, object> result)
        {
            // Returns the version strategy of the file's parent folder. verStrategy is added only
            // when a strategy comes back. "result" is the lookup code in every case, since no call
            // here replaces it.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                IVersionStrategy strategy = WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(file.ParentFolderId);
                if (strategy != null)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict["mainVersionCount"] = strategy.MainVersionCount;
                    dict["needApprove"] = strategy.NeedApprove;
                    dict["strategyEnableMetaVer"] = strategy.StrategyEnableMetaVer;
                    dict["subVersionCount"] = strategy.SubVersionCount;
                    dict["versionType"] = strategy.VersionType;
                    dict["overlayStrategy"] = strategy.OverlayStrategy;
                    result["verStrategy"] = dict;
                }
            }
            result["result"] = resultNum;
        }
        public void CreateFileVersion(Dictionary<string, object> result)
        {
            // Creates a new version of a file from its last version's data. regionId and strategy
            // come through PageHelper with defaults of 0 and "", while fileId is converted
            // straight from the form.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int regionId = PageHelper.GetFormValue("regionId", 0);
            // A negative region is rejected with 3001; a missing region defaults to 0.
            if (regionId < 0)
            {
                // The region check runs before the file lookup, so a negative region is refused
                // without touching the file.
                result["result"] = 3001;
                return;
            }
            string strategy = PageHelper.GetFormValue("strategy", "");

            IEDoc2File currentFile = null;
            // CreateFileVersion's code replaces the lookup code only when the file is found.
            // newFileVersion is not put into the reply.
            int resultNum = GetFileById(fileId, out currentFile);
            if (currentFile != null)
            {
                IEDoc2FileVer newFileVersion;
                // The new version reuses the size, name and extension of the file's last version.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileVersion(regionId, WebsiteUtility.CurrentUserToken, currentFile.FileLastSize, currentFile.FileLastVerName, currentFile.FileLastVerExtName, fileId, 0, out newFileVersion, strategy);
            }
            result["result"] = resultNum;
        }
        public void PublishFileVersion(Dictionary<string, object> result)
        {
            // Creates and publishes a version in one service call. No lookup is made here; the
            // posted id goes straight to the service.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string userToken = WebsiteUtility.CurrentUserToken;
            int resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileVerAndPublish(userToken, fileId);
            result["result"] = resultNum;
            // The file snapshot is included only when creating and publishing succeeded.
            if (resultNum == 0)
            {
                // The snapshot is mapped after publishing, so it shows the new version numbers.
                result["file"] = MelvoZa.AppService.Core.Common.FileUtils.MapEdoc2File2DictForFileVersion(userToken, fileId);
            }
        }
        /// <summary>
        /// 判断是否是被启动的是文件启动
        /// </summary>
        private int IsStartProcess(IEDoc2File file)
        {
            // This always returns 0.
            return 0;
        }
        /// <summary>
        /// 判断是否是被启动的是文件夹启动
        /// </summary>
        private int IsStartProcess(IEDoc2File file, bool isSubVer)
        {
            // This always returns 0.
            return 0;
        }

        public void UndoCheckedOut(Dictionary<string, object> result)
        {
            // Cancels the current check-out of one file. A missing file yields the lookup code;
            // otherwise the undo code is returned.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // Only the file id and the user token are passed; any holder checks are left to
                // the service.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.UndoCheckedOutFileVersion(WebsiteUtility.CurrentUserToken, fileId);
            }
            result["result"] = resultNum;
        }

        protected void UserUndoCheckedOut(Dictionary<string, object> result)
        {
            string fileIdsStr = Context.Request.Form["strFileIds"];
            // Ids are comma-separated; Convert.ToInt32 throws on any piece that is not a number,
            // including the empty piece after a trailing comma.
            string[] fileIdsArr = fileIdsStr.Split(',');
            // Example: "3,8" becomes [3, 8]. The list keeps the posted order and any repeats.
            List<int> fileIdsArrList = new List<int>();
            for (int i = 0; i < fileIdsArr.Length; i++)
            {
                fileIdsArrList.Add(Convert.ToInt32(fileIdsArr[i]));
            }
            // The whole list goes to one service call, which returns a single code for all the
            // ids.
            int resultNum = WebsiteUtility.Instance.DocumentManagement.UserUndoCheckedOutFileVersion(WebsiteUtility.CurrentUserToken, fileIdsArrList);
            result["result"] = resultNum;
        }

        protected void AdminUndoCheckedOut(Dictionary<string, object> result)
        {
            string fileIdsStr = Context.Request.Form["strFileIds"];
            // Same comma-separated id list as UserUndoCheckedOut, but it goes to the admin undo
            // call, which can release checkouts held by other users.
            string[] fileIdsArr = fileIdsStr.Split(',');
            // Parsed exactly as in UserUndoCheckedOut; only the service method differs.
            List<int> fileIdsArrList = new List<int>();
            for (int i = 0; i < fileIdsArr.Length; i++)
            {
                fileIdsArrList.Add(Convert.ToInt32(fileIdsArr[i]));
            }
            int resultNum = WebsiteUtility.Instance.DocumentManagement.AdminUndoCheckedOutFileVersion(WebsiteUtility.CurrentUserToken, fileIdsArrList);
            result["result"] = resultNum;
        }

        public void DeleteFileLongTimeVersion(Dictionary<string, object> result)
        {
            // Looks the file up and then calls the long-time version service with the token and
            // file id. DeleteFileLongTimeSubVersion below follows the same pattern with the
            // sub-version service call.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // The service code replaces the lookup code only when the file exists.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileLongTimeVerCount(WebsiteUtility.CurrentUserToken, fileId);
            }
            result["result"] = resultNum;
        }
        public void DeleteFileLongTimeSubVersion(Dictionary<string, object> result)
        {
            // Same lookup-then-call pattern as DeleteFileLongTimeVersion, ending in the
            // sub-version service call.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileLongTimeSubVerCount(WebsiteUtility.CurrentUserToken, fileId);
            }
            result["result"] = resultNum;
        }

        public void GetMetaTypesAndValues(Dictionary<string, object> result)
        {
            // Lists the metadata types and values on a file, with the user's permissions. Unlike
            // GetFileMetaData, the rows are built whatever code the service returns, from the list
            // it leaves behind.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // The list starts empty and is passed by ref, so if the service adds nothing the
                // reply carries an empty metaObjTypes.
                List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
                // The service code replaces the lookup code, and metaObjTypes is set even when
                // that code is nonzero.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.GetMetaTypesAndValues(fileId, ref metaObjTypes);
                List<Dictionary<string, object>> metaObjTypeLists = new List<Dictionary<string, object>>();
                foreach (IEDoc2MetaObjType metaObjType in metaObjTypes)
                {
                    List<IEDoc2MetaValue> metaValues = metaObjType.EDoc2MetaValueList;
                    Dictionary<string, object> metaObjTypeValue = new Dictionary<string, object>();
                    metaObjTypeValue["objData"] = metaObjType.ObjData;
                    metaObjTypeValue["objId"] = metaObjType.ObjId;
                    metaObjTypeValue["objType"] = metaObjType.ObjType;
                    metaObjTypeValue["typeId"] = metaObjType.TypeId;
                    int typePermResult;
                    WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out typePermResult);
                    metaObjTypeValue["permData"] = typePermResult;

                    int attrPermsResult;
                    WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypeAttrPerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out attrPermsResult);
                    metaObjTypeValue["attrPermData"] = attrPermsResult;

                    List<Dictionary<string, object>> metaAttrValues = new List<Dictionary<string, object>>();
                    foreach (IEDoc2MetaValue metaValue in metaValues)
                    {
                        Dictionary<string, object> metaAttrValue = new Dictionary<string, object>();
                        metaAttrValue["attrId"] = metaValue.AttrId;
                        metaAttrValue["attrPath"] = metaValue.AttrPath;
                        metaAttrValue["attrValue"] = metaValue.AttrValue;
                        metaAttrValue["objId"] = metaValue.ObjId;
                        metaAttrValue["objType"] = metaValue.ObjType;
                        metaAttrValues.Add(metaAttrValue);
                    }
                    metaObjTypeValue["metaAttrValues"] = metaAttrValues;
                    metaObjTypeLists.Add(metaObjTypeValue);
                }
                result["metaObjTypes"] = metaObjTypeLists;
            }
            result["result"] = resultNum;
        }

        public void UpdateSysFileMetaDataVer5(Dictionary<string, object> result)
        {
            // Applies one metadata string to each file in a comma-separated id list. Example:
            // fileId "12,15" makes two SetFileMeta calls in that order. Int32.Parse throws on an
            // empty or non-numeric piece, which stops the loop after the earlier files were
            // already updated.
            string fileIdsStr = Context.Request.Form["fileId"];
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                // A non-empty isInherit must be numeric, or Convert.ToInt32 throws.
                isInherit = Convert.ToInt32(isInheritStr);
            }
            string strMeta = Context.Request.Form["strMeta"];
            // Each file id is updated on its own, so one failure does not stop the rest. lastVers
            // maps the id string to the new last version id, or -1 if the file was not found. A
            // repeated id makes Dictionary.Add throw.
            string[] fileIdsArr = fileIdsStr.Split(',');
            Dictionary<string, int> lastVersAndResult = new Dictionary<string, int>();
            foreach (string fileId in fileIdsArr)
            {
                int tmp = SetFileMeta(Int32.Parse(fileId), strMeta, isInherit);
                lastVersAndResult.Add(fileId, tmp);
            }
            result["lastVers"] = lastVersAndResult;
            // The overall result is always 0; per-file outcomes are only visible in lastVers.
            result["result"] = 0;
        }

        public void UpdateSysFolderMetaDataVer5(Dictionary<string, object> result)
        {
            // Replaces folder metadata. objType defaults to 1 when it is not posted, and the
            // blUpdateStrategy flag becomes the last argument to UpdateFolderMeta.
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                isInherit = Convert.ToInt32(isInheritStr);
            }

            string strMeta = Context.Request.Form["strMeta"];
            // fldId is converted straight from the form and used for both the lookup and the
            // update.
            int fldId = Convert.ToInt32(Context.Request.Form["fldId"]);
            string objTypeStr = Context.Request.Form["objType"];
            int objType = 1;
            if (!string.IsNullOrEmpty(objTypeStr))
            {
                objType = Convert.ToInt32(objTypeStr);
            }
            // Only the exact value "1" enables the strategy update; anything else, including a
            // missing value, means false.
            bool blAllUpdate = (Context.Request.Form["blUpdateStrategy"] == "1" ? true : false);
            IEDoc2Folder folder = null;
            // result1 keeps the folder lookup code unless a folder is found, in which case the
            // update code replaces it.
            int result1 = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);
            if (folder != null)
            {
                // The metadata string is parsed only after the folder is found, so a missing
                // folder never reaches the parser.
                List<IEDoc2MetaObjType> metaObjTypes = this.GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, false);
                result1 = WebsiteUtility.Instance.EDoc2FolderManagement.UpdateFolderMeta(WebsiteUtility.CurrentUserToken, fldId, metaObjTypes, objType, blAllUpdate);
            }
            result["result"] = result1;
        }

        /// <summary>
        /// 设置文件的元数据
        /// </summary>
        private int SetFileMeta(int fileId, string strMeta, int isInherit)
        {
            // Updates one file's metadata for UpdateSysFileMetaDataVer5. It returns the value the
            // service writes into tmp, or -1 when the file is not found.
            IEDoc2File file = null;
            // tmp keeps -1 when the file lookup fails, which is how the caller tells a missing
            // file apart.
            int tmp = -1;
            GetFileById(fileId, out file);
            if (file != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes = this.GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, false);
                // The update call's own return code is not kept; only tmp goes back to the caller.
                WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileMeta(WebsiteUtility.CurrentUserToken, metaObjTypes, fileId, ref tmp);
            }
            return tmp;
        }
        /// <summary>
        /// 更新文件的元数据
        /// </summary>
        public void UpdateSysFileMetaData(Dictionary<string, object> result)
        {
            // Single-file form of the metadata update. lastVerId carries the value the service
            // writes into tmp and is sent only when the file exists.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                isInherit = Convert.ToInt32(isInheritStr);
            }
            string strMeta = Context.Request.Form["strMeta"];
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes = this.GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, false);
                int tmp = -1;
                // The update code replaces the lookup code, and tmp starts at -1 until the service
                // writes it.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileMeta(WebsiteUtility.CurrentUserToken, metaObjTypes, fileId, ref tmp);
                result["lastVerId"] = tmp;
            }
            result["result"] = resultNum;
        }

        private List<IEDoc2MetaObjType> GetMetaObjTypeByStrMeta(string strMeta, int inherit, int objType, int objId, bool isApply)
        {
            // Parses strMeta into metadata type objects. Records are split on U+0003 and fields on
            // U+0004: field 0 is the type id, 1 the attribute text kept as one string, 2 the
            // source-inherited flag, 3 the inherit flag, then optionally 4 haveInherit, 5 a target
            // object id and 6 a target path. Fields 0 to 3 must be present, or
            // IndexOutOfRangeException is thrown. Empty records, such as the one after a trailing
            // U+0003, are skipped.
            List<IEDoc2MetaObjType> retMetaObjTypes = new List<IEDoc2MetaObjType>();
            string[] metaObjTypesArr = strMeta.Split('\u0003');
            foreach (string metaobj in metaObjTypesArr)
            {
                if (!string.IsNullOrEmpty(metaobj))
                {
                    string[] metaArr = metaobj.Split('\u0004');
                    string typeIdStr = metaArr[0];
                    string attrsStr = metaArr[1];
                    int sourceInherited = 0;
                    // When isApply is true, field 2 is ignored and sourceInherited starts at 0, so
                    // only field 3 can mark the type as inherited.
                    if (!isApply)
                    {
                        // An empty field counts as 0. For example, fields ["7", attrs, "", "1"]
                        // give 0 here, and field 3 then raises the final flag to 1.
                        sourceInherited = Convert.ToInt32(metaArr[2] == "" ? "0" : metaArr[2]);
                    }
                    //继承的元数据不能取消
                    inherit = Convert.ToInt32(metaArr[3] == "" ? "0" : metaArr[3]);
                    // The two flags are ORed so a type marked inherited by either one stays
                    // inherited, e.g. 0|1 = 1 and 1|0 = 1; an inherited type therefore cannot be
                    // cleared from here.
                    sourceInherited = sourceInherited | inherit;
                    // The optional fields fall back when absent: haveInherit to false, the target
                    // id to objId, and the path to "". For example, a 5-field record takes
                    // haveInherit from field 4 and uses objId as the target.
                    bool haveInherit = metaArr.Length >= 5 ? Convert.ToBoolean(metaArr[4]) : false;
                    // Field 4 goes through Convert.ToBoolean, which accepts only "true" or "false"
                    // in any letter case and throws FormatException on "1". Field 5, when present,
                    // must be an integer.
                    int toObjId = metaArr.Length > 5 ? int.Parse(metaArr[5]) : objId;
                    string toObjPath = metaArr.Length > 6 ? metaArr[6] : "";

                    // objId and objType come from the parameters, and every caller here passes 0
                    // for both.
                    EDoc2MetaObjType metaObjTypeValue = new EDoc2MetaObjType(sourceInherited, objId, objType, typeIdStr, 0, attrsStr, toObjId, haveInherit, toObjPath);
                    // The attribute text reaches the constructor as one string, unlike
                    // SaveUploadFileMeta and UpdataFileMetaAfterUpload, which first split it into
                    // value objects.
                    retMetaObjTypes.Add(metaObjTypeValue);
                }
            }
            return retMetaObjTypes;
        }



        public void CreateSysFileMetaData(Dictionary<string, object> result)
        {
            // Adds metadata to a file from the same strMeta format as the update handlers.
            // lastVerId is sent only when the file exists.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                isInherit = Convert.ToInt32(isInheritStr);
            }
            string strMeta = Context.Request.Form["strMeta"];
            IEDoc2File file = null;
            int resultNum = GetFileById(fileId, out file);
            if (file != null)
            {
                // Parsed with isApply false, so field 2 of each record counts toward the inherited
                // flag.
                List<IEDoc2MetaObjType> metaObjTypes = GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, false);
                int tmp = -1;
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.CreateSysMetaData(WebsiteUtility.CurrentUserToken, metaObjTypes, fileId, ref tmp);
                result["lastVerId"] = tmp;
            }
            result["result"] = resultNum;
        }

        protected void SaveUploadFileMeta(Dictionary<string, object> result)
        {
            // -1 is only a starting value; the save call below replaces it whenever parsing
            // completes.
            int resultCode = -1;
            // Maps each posted file id to its parsed types. strMeta holds file entries split on
            // U+0002, and each entry is an id, a flag and records split on U+0001. Records split
            // on U+0003, fields on U+0004 (type id, attributes, source-inherited flag), attributes
            // on U+0005, and each attribute on U+0006 into id, path and value.
            Dictionary<string, List<IEDoc2MetaObjType>> fileIdMetaObjTypeDict = new Dictionary<string, List<IEDoc2MetaObjType>>();
            string strData = Context.Request.Form["strMeta"];
            foreach (string item in strData.Split('\u0002', StringSplitOptions.None))
            {
                string[] itemArray = item.Split('\u0001', StringSplitOptions.None);
                List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
                // itemArray[2] is read, so each file entry needs all three U+0001 parts.
                foreach (string metaItem in itemArray[2].Split('\u0003', StringSplitOptions.None))
                {
                    if (!string.IsNullOrEmpty(metaItem))
                    {
                        string[] metaArray = metaItem.Split('\u0004', StringSplitOptions.None);
                        string typeId = metaArray[0];
                        // Only fields 0 to 2 of a record are read here, with no inherit OR step as
                        // in GetMetaObjTypeByStrMeta.
                        int sourceInherited = Convert.ToInt32(metaArray[2] == "" ? "0" : metaArray[2]);
                        List<IEDoc2MetaValue> metaValues = new List<IEDoc2MetaValue>();
                        string[] attrArray = metaArray[1].Split('\u0005', StringSplitOptions.None);
                        for (int index = 0; index < attrArray.Length; index++)
                        {
                            // Empty attribute pieces, such as the one left by a trailing U+0005,
                            // are skipped. A non-empty piece needs all three U+0006 parts and an
                            // integer id.
                            if (!(attrArray[index] == "") && attrArray[index] != null)
                            {
                                string[] attrValueArray = attrArray[index].Split('\u0006', StringSplitOptions.None);
                                IEDoc2MetaValue metaValue = new EDoc2MetaValue()
                                {
                                    AttrId = Convert.ToInt32(attrValueArray[0]),
                                    AttrPath = attrValueArray[1],
                                    AttrValue = attrValueArray[2]
                                };
                                metaValues.Add(metaValue);
                            }
                        }
                        // This constructor takes the parsed value list rather than raw attribute
                        // text.
                        EDoc2MetaObjType metaObjTypeValue = new EDoc2MetaObjType(sourceInherited, 0, 0, typeId, 0, metaValues);
                        // With flag "0" the type is sent with IsHas = false so the service treats
                        // it as removed rather than updated.
                        if (itemArray[1] == "0")
                        {
                            // The flag applies to every type in the file's entry. Any flag other
                            // than "0" leaves IsHas as the constructor set it.
                            metaObjTypeValue.IsHas = false;
                        }
                        metaObjTypes.Add(metaObjTypeValue);
                    }
                }
                // The indexer is used instead of Add, so if the same file id appears twice, the
                // later entry replaces the earlier one instead of throwing.
                fileIdMetaObjTypeDict[itemArray[0]] = metaObjTypes;
            }
            // All files go to the service in one call, so one code covers the whole batch, unlike
            // UpdataFileMetaAfterUpload, which updates files one by one.
            resultCode = WebsiteUtility.Instance.DocumentManagement.SaveUploadFileMeta(WebsiteUtility.CurrentUserToken, fileIdMetaObjTypeDict);
            result["result"] = resultCode;
        }

        /// <summary>
        /// 将IEDoc2FileVer对象转换为dictionary
        /// </summary>
        protected Dictionary<string, object> GetFileVersionDict(IEDoc2FileVer fileVer)
        {
            // Builds the standard per-version keys with one org lookup for the creator name. It
            // has no secState or fileVerCreateType.
            Dictionary<string, object> fileVerDict = new Dictionary<string, object>();
            fileVerDict["dirId"] = fileVer.Dir_Id;
            BasicInfo createOperator = OrgServiceFactory.UserService.GetBasicInfo(fileVer.File_CreateOperator);
            if (createOperator != null)
            {
                fileVerDict["createOperator"] = createOperator.Name;
            }
            else
            {
                fileVerDict["createOperator"] = "";
            }
            fileVerDict["createOperatorId"] = fileVer.File_CreateOperator;
            fileVerDict["createTime"] = fileVer.File_CreateTime;
            fileVerDict["createType"] = fileVer.File_CreateType;
            fileVerDict["fileId"] = fileVer.File_Id;
            fileVerDict["remark"] = fileVer.File_Remark;
            fileVerDict["fileSize"] = fileVer.File_Size;
            fileVerDict["subVerNum"] = fileVer.File_SubVerNum;
            fileVerDict["verCode"] = fileVer.File_VerCode;
            fileVerDict["fileVerId"] = fileVer.File_VerId;
            fileVerDict["verNum"] = fileVer.File_VerNum;
            fileVerDict["extName"] = fileVer.File_VerExtName;
            fileVerDict["name"] = fileVer.File_VerName;
            return fileVerDict;
        }

        /// <summary>
        /// 将IEDoc2File对象转换为dictionary
        /// </summary>
        protected Dictionary<string, object> GetFileDict(int fileId)
        {
            // Looks the file up afresh on every call, so the snapshot shows current state.
            IEDoc2File file;
            GetFileById(fileId, out file);
            if (file == null)
            {
                // Callers place this null into the reply as it is, so a client can receive file:
                // null.
                return null;
            }
            Dictionary<string, object> fileDict = new Dictionary<string, object>();

            fileDict["id"] = file.FileId;
            fileDict["name"] = file.FileName;
            // A file without a current version reports the last version's size.
            if (file.FileCurVerId == 0)
            {
                fileDict["size"] = file.FileLastSize;
            }
            else
            {
                // Example: with FileCurVerId 15 the size is FileCurSize; with 0 and a FileLastSize
                // of 2048, 2048 is sent.
                fileDict["size"] = file.FileCurSize;
            }
            // The code, times, operator and version fields are copied directly from the file
            // object, with no extra lookups.
            fileDict["code"] = file.FileCurCode;
            fileDict["modifyTime"] = file.FileModifyTime;
            fileDict["editorName"] = file.FileModifyOperatorName;
            fileDict["currentOperator"] = file.FileCurrentOperatorName;
            fileDict["currentOperatorId"] = file.FileCurrentOperatorId;
            fileDict["curVerId"] = file.FileCurVerId;
            fileDict["lastVerId"] = file.FileLastVerId;
            fileDict["curVerNumStr"] = file.FileCurVerNumStr;
            fileDict["lastVerNumStr"] = file.FileLastVerNumStr;
            fileDict["state"] = file.FileState;
            fileDict["remark"] = file.FileRemark;
            fileDict["incId"] = file.IncId;
            fileDict["isDeleted"] = file.IsDeleted;
            fileDict["securityLevelId"] = file.SecurityLevelId;
            // The level name is looked up only for a positive level id; otherwise it is "".
            if (file.SecurityLevelId > 0)
            {
                string securityLevelName = "";
                // The level name comes back through the out parameter; the call's return code is
                // not checked.
                WebsiteUtility.Instance.DocumentManagement.GetSecurityLevel(file.SecurityLevelId, out securityLevelName);
                fileDict["securityLevelName"] = securityLevelName;
            }
            else
            {
                fileDict["securityLevelName"] = "";
            }
            // A null value or DateTime.MinValue.Date means no date was set, and is sent as ""
            // instead of a date.
            fileDict["effectiveTime"] = (file.FileEffectiveTime == null || file.FileEffectiveTime == DateTime.MinValue.Date) ? "" : file.FileEffectiveTime;
            fileDict["expirationTime"] = (file.FileExpirationTime == null || file.FileExpirationTime == DateTime.MinValue.Date) ? "" : file.FileExpirationTime;
            return fileDict;
        }

        public void CustomVersionNumber(Dictionary<string, object> result)
        {
            // Sets a custom version number on a file. No lookup is made here; the three integers
            // go straight to the service, for example fileId 40 with verNum 3 and subVerNum 2.
            string userToken = WebsiteUtility.CurrentUserToken;
            int fileId = PageHelper.GetFormValue("fileId", 0);
            // Missing form values default to 0.
            int verNum = PageHelper.GetFormValue("verNum", 0);
            int subVerNum = PageHelper.GetFormValue("subVerNum", 0);
            int resultNum = WebsiteUtility.Instance.EDoc2FileVerManagement.CustomVersionNumber(userToken, fileId, verNum, subVerNum);
            result["result"] = resultNum;
        }

        /// <summary>
        /// 重新应用元数据
        /// </summary>
        protected void AnewApplyFolderMetaData(Dictionary<string, object> result)
        {
            // Reapplies folder metadata. blReplace and blUpdateStrategy are true only for the
            // exact text "1". docType is converted directly and passed along with them.
            string strMeta = Context.Request.Form["strMeta"];
            int fldId = Convert.ToInt32(Context.Request.Form["fldId"]);
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                isInherit = Convert.ToInt32(isInheritStr);
            }
            bool blReplace = (Context.Request.Form["blReplace"] == "1" ? true : false);
            bool blAllUpdate = (Context.Request.Form["blUpdateStrategy"] == "1" ? true : false);
            int docType = Convert.ToInt32(Context.Request.Form["docType"]);
            IEDoc2Folder folder = null;
            // result1 is the folder lookup code unless the folder is found, in which case the
            // reapply code replaces it.
            int result1 = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);
            if (folder != null)
            {
                // Apply mode (isApply true) ignores field 2 of each record, so only the explicit
                // inherit field marks a type as inherited.
                List<IEDoc2MetaObjType> metaObjTypes = this.GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, true);
                result1 = WebsiteUtility.Instance.EDoc2FolderManagement.AnewApplyFolderMetaData(WebsiteUtility.CurrentUserToken, fldId, metaObjTypes, docType, blReplace, blAllUpdate);
            }
            result["result"] = result1;
        }

        public void GetFldMetaTypesAndValues(Dictionary<string, object> result)
        {
            // Returns a folder's metadata types and values, plus whether they are inherited.
            // objType defaults to 1.
            int fldId = Convert.ToInt32(Context.Request.Form["fldId"]);
            string objTypeStr = Context.Request.Form["objType"];
            int objType = 1;
            if (!string.IsNullOrEmpty(objTypeStr))
            {
                objType = Convert.ToInt32(objTypeStr);
            }
            // isUploadMetaData is true only for "1"; a missing, empty or other value leaves it
            // false.
            bool isUploadMetaData = false;
            string isUploadMetaDataStr = Context.Request.Form["isUploadMetaData"];
            if (!string.IsNullOrEmpty(isUploadMetaDataStr))
            {
                isUploadMetaData = (isUploadMetaDataStr == "1" ? true : false);
            }
            IEDoc2Folder folder = null;
            // For a missing folder the lookup code is returned as it is, with no metaObjTypes.
            int resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);

            if (folder != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
                bool isPrevInherit = false;

                // isPrevInherit is returned only together with a successful result.
                resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(fldId, objType, ref metaObjTypes, isUploadMetaData, ref isPrevInherit);
                // On a nonzero service code, only "result" is set, and it holds that code.
                if (resultNum == 0)
                {
                    List<Dictionary<string, object>> metaObjTypeLists = new List<Dictionary<string, object>>();
                    // The row shape and the two permission calls per type match GetFileMetaData.
                    foreach (IEDoc2MetaObjType metaObjType in metaObjTypes)
                    {
                        List<IEDoc2MetaValue> metaValues = metaObjType.EDoc2MetaValueList;
                        Dictionary<string, object> metaObjTypeValue = new Dictionary<string, object>();
                        metaObjTypeValue["objData"] = metaObjType.ObjData;
                        metaObjTypeValue["objId"] = metaObjType.ObjId;
                        metaObjTypeValue["objType"] = metaObjType.ObjType;
                        metaObjTypeValue["typeId"] = metaObjType.TypeId;
                        int typePermResult;
                        WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out typePermResult);
                        metaObjTypeValue["permData"] = typePermResult;

                        int attrPermsResult;
                        WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypeAttrPerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out attrPermsResult);
                        metaObjTypeValue["attrPermData"] = attrPermsResult;

                        List<Dictionary<string, object>> metaAttrValues = new List<Dictionary<string, object>>();
                        foreach (IEDoc2MetaValue metaValue in metaValues)
                        {
                            Dictionary<string, object> metaAttrValue = new Dictionary<string, object>();
                            metaAttrValue["attrId"] = metaValue.AttrId;
                            metaAttrValue["attrPath"] = metaValue.AttrPath;
                            metaAttrValue["attrValue"] = metaValue.AttrValue;
                            metaAttrValue["objId"] = metaValue.ObjId;
                            metaAttrValue["objType"] = metaValue.ObjType;
                            metaAttrValues.Add(metaAttrValue);
                        }
                        metaObjTypeValue["metaAttrValues"] = metaAttrValues;
                        metaObjTypeLists.Add(metaObjTypeValue);
                    }
                    result["metaObjTypes"] = metaObjTypeLists;
                    result["isPrevInherit"] = isPrevInherit;
                }
            }
            result["result"] = resultNum;
        }

        /// <summary>
        /// 更新元数据
        /// </summary>
        public void UpdateFldSysFileMetaData(Dictionary<string, object> result)
        {
            // Updates folder metadata with the same form fields and the same UpdateFolderMeta call
            // as UpdateSysFolderMetaDataVer5.
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                isInherit = Convert.ToInt32(isInheritStr);
            }
            string strMeta = Context.Request.Form["strMeta"];
            int fldId = Convert.ToInt32(Context.Request.Form["fldId"]);
            string objTypeStr = Context.Request.Form["objType"];
            int objType = 1;
            if (!string.IsNullOrEmpty(objTypeStr))
            {
                objType = Convert.ToInt32(objTypeStr);
            }
            bool blAllUpdate = (Context.Request.Form["blUpdateStrategy"] == "1" ? true : false);
            IEDoc2Folder folder = null;
            int resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);
            if (folder != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes = this.GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, false);
                resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.UpdateFolderMeta(WebsiteUtility.CurrentUserToken, fldId, metaObjTypes, objType, blAllUpdate);
            }
            result["result"] = resultNum;
        }

        public void DeleteApplyFileMetaData(Dictionary<string, object> result)
        {
            string typeIdsStr = Context.Request.Form["typeIds"];
            int folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            // Type ids are separated by ';'. Empty pieces are dropped and the rest are packed to
            // the front, leaving null slots at the end; e.g. "3;;5;" becomes ["3","5",null,null].
            string[] typeIdsArr = typeIdsStr.Split(';');
            string[] typeIds = new string[typeIdsArr.Length];
            int n = 0;
            foreach (string typeId in typeIdsArr)
            {
                if (typeId != "")
                {
                    typeIds[n] = typeId;
                    n++;
                }
            }
            IEDoc2Folder folder = null;
            int resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folderId, out folder);
            if (folder != null)
            {
                // The array passed still has its trailing null slots; its length is the number of
                // pieces before filtering.
                resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.DeleteApplyFileMetaData(WebsiteUtility.CurrentUserToken, folderId, typeIds);
            }
            result["result"] = resultNum;
        }

        public void CreateFldSysFileMetaData(Dictionary<string, object> result)
        {
            // Creates folder metadata from strMeta. Form handling matches the update handlers, and
            // the work ends in CreateSysMetaData.
            string strMeta = Context.Request.Form["strMeta"];
            int fldId = Convert.ToInt32(Context.Request.Form["fldId"]);
            string isInheritStr = Context.Request.Form["isInherit"];
            int isInherit = 0;
            if (!string.IsNullOrEmpty(isInheritStr))
            {
                isInherit = Convert.ToInt32(isInheritStr);
            }
            string objTypeStr = Context.Request.Form["objType"];
            int objType = 1;
            if (!string.IsNullOrEmpty(objTypeStr))
            {
                objType = Convert.ToInt32(objTypeStr);
            }
            bool blAllUpdate = (Context.Request.Form["blUpdateStrategy"] == "1" ? true : false);
            IEDoc2Folder folder = null;
            int resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);
            if (folder != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes = GetMetaObjTypeByStrMeta(strMeta, isInherit, 0, 0, false);
                resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.CreateSysMetaData(WebsiteUtility.CurrentUserToken, fldId, metaObjTypes, objType, blAllUpdate);
            }
            result["result"] = resultNum;
        }

        /// <summary>
        /// 更新文件的元数据
        /// </summary>
        public void UpdataFileMetaAfterUpload(Dictionary<string, object> result)
        {
            // Updates metadata for each uploaded file separately, using the same entry format as
            // SaveUploadFileMeta. Entries are handled in posted order, so a repeated id is updated
            // again with its later data.
            int resultCode = -1;
            string strMetaArr = Context.Request.Form["strMeta"];
            // An entry without three U+0001 parts throws on metaSignArr[2] and ends the handler,
            // after earlier entries were already saved.
            string[] fileMetaMaps = strMetaArr.Split('\u0002');
            foreach (string fileMetaMap in fileMetaMaps)
            {
                string[] metaSignArr = fileMetaMap.Split('\u0001');
                List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
                string[] metaObjTypesArr = metaSignArr[2].Split('\u0003');
                foreach (string metaobj in metaObjTypesArr)
                {
                    if (!string.IsNullOrEmpty(metaobj))
                    {
                        string[] metaArr = metaobj.Split('\u0004');
                        string typeIdStr = metaArr[0];
                        // As in SaveUploadFileMeta, only fields 0 to 2 of each record are read.
                        int sourceInherited = Convert.ToInt32(metaArr[2] == "" ? "0" : metaArr[2]);

                        List<IEDoc2MetaValue> metaValues = new List<IEDoc2MetaValue>();
                        string[] attrArr = metaArr[1].Split('\u0005');
                        for (int i = 0; i < attrArr.Length; i++)
                        {
                            if (!(attrArr[i] == "") && attrArr[i] != null)
                            {
                                string[] attrValueArr = attrArr[i].Split('\u0006');
                                IEDoc2MetaValue metaValue = new EDoc2MetaValue()
                                {
                                    AttrId = Convert.ToInt32(attrValueArr[0]),
                                    AttrPath = attrValueArr[1],
                                    AttrValue = attrValueArr[2]
                                };
                                metaValues.Add(metaValue);
                            }
                        }
                        EDoc2MetaObjType metaObjTypeValue = new EDoc2MetaObjType(sourceInherited, 0, 0, typeIdStr, 0, metaValues); ;
                        //如果删除文件元数据此处传入false,不需要设置AllUpdate,如果不传进来这个参数默认传true
                        if (metaSignArr[1] == "0")
                        {
                            metaObjTypeValue.IsHas = false;
                        }


                        metaObjTypes.Add(metaObjTypeValue);
                    }
                }
                // A file entry with no non-empty records is skipped entirely, so no update call is
                // made for it.
                if (metaObjTypes.Count != 0)
                {
                    IEDoc2File file = null;
                    // A file whose lookup fails leaves its lookup code in resultCode, and the loop
                    // moves on to the next entry.
                    resultCode = GetFileById(Convert.ToInt32(metaSignArr[0]), out file);
                    if (file != null)
                    {
                        int tmp = -1;
                        resultCode = WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileMeta(WebsiteUtility.CurrentUserToken, metaObjTypes, file.FileId, ref tmp);
                    }
                }
            }
            // resultCode holds only the outcome of the last file that was updated, or -1 if none
            // were.
            result["result"] = resultCode;
        }

        public void GetDefFolderMetaTypesAndValues(Dictionary<string, object> result)
        {
            // Works like GetFldMetaTypesAndValues, but calls the default-metadata service with the
            // user token and out parameters.
            int fldId = Convert.ToInt32(Context.Request.Form["fldId"]);
            string objTypeStr = Context.Request.Form["objType"];
            int objType = 1;
            if (!string.IsNullOrEmpty(objTypeStr))
            {
                objType = Convert.ToInt32(objTypeStr);
            }
            bool isUploadMetaData = false;
            string isUploadMetaDataStr = Context.Request.Form["isUploadMetaData"];
            if (!string.IsNullOrEmpty(isUploadMetaDataStr))
            {
                isUploadMetaData = (isUploadMetaDataStr == "1" ? true : false);
            }
            IEDoc2Folder folder = null;
            int resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);
            if (folder != null)
            {
                List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
                bool isPrevInherit = false;
                resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.GetDefFolderMetaTypesAndValues(WebsiteUtility.CurrentUserToken
                  , fldId, objType, out metaObjTypes, isUploadMetaData, out isPrevInherit);
                // On a nonzero service code, only "result" is set, and it holds that code.
                if (resultNum == 0)
                {
                    List<Dictionary<string, object>> metaObjTypeLists = new List<Dictionary<string, object>>();
                    foreach (IEDoc2MetaObjType metaObjType in metaObjTypes)
                    {
                        List<IEDoc2MetaValue> metaValues = metaObjType.EDoc2MetaValueList;
                        Dictionary<string, object> metaObjTypeValue = new Dictionary<string, object>();
                        metaObjTypeValue["objData"] = metaObjType.ObjData;
                        metaObjTypeValue["objId"] = metaObjType.ObjId;
                        metaObjTypeValue["objType"] = metaObjType.ObjType;
                        metaObjTypeValue["typeId"] = metaObjType.TypeId;
                        int typePermResult;
                        WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out typePermResult);
                        metaObjTypeValue["permData"] = typePermResult;

                        int attrPermsResult;
                        WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypeAttrPerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out attrPermsResult);
                        metaObjTypeValue["attrPermData"] = attrPermsResult;

                        List<Dictionary<string, object>> metaAttrValues = new List<Dictionary<string, object>>();
                        foreach (IEDoc2MetaValue metaValue in metaValues)
                        {
                            Dictionary<string, object> metaAttrValue = new Dictionary<string, object>();
                            metaAttrValue["attrId"] = metaValue.AttrId;
                            metaAttrValue["attrPath"] = metaValue.AttrPath;
                            metaAttrValue["attrValue"] = metaValue.AttrValue;
                            metaAttrValue["objId"] = metaValue.ObjId;
                            metaAttrValue["objType"] = metaValue.ObjType;
                            metaAttrValues.Add(metaAttrValue);
                        }
                        metaObjTypeValue["metaAttrValues"] = metaAttrValues;
                        metaObjTypeLists.Add(metaObjTypeValue);
                    }
                    result["metaObjTypes"] = metaObjTypeLists;
                    result["isPrevInherit"] = isPrevInherit;
                }
            }
            result["result"] = resultNum;
        }

        protected void GetObjectIds(Dictionary<string, object> result)
        {
            string objIdsStr = Context.Request.Form["objIds"];
            int objType = Convert.ToInt32(Context.Request.Form["objType"]);
            // objIds is a JSON object with int keys and int values. Only the values are used as
            // ids; the keys are ignored.
            Dictionary<int, int> objDic = JsonConvert.DeserializeObject<Dictionary<int, int>>(objIdsStr);

            // objType 2 looks up files and 1 looks up folders. Any other value leaves result
            // untouched, including "result".
            if (objType == 2)
            {
                List<Dictionary<string, object>> retList = new List<Dictionary<string, object>>();
                foreach (KeyValuePair<int, int> kv in objDic)
                {
                    IEDoc2File file = null;
                    // Each lookup runs as the signed-in user, so ids the user cannot reach are
                    // dropped in the same way as missing ones.
                    int resultCode = GetFileById(kv.Value, out file);
                    // Ids whose lookup fails are left out of data, so the list can be shorter than
                    // the input.
                    if (resultCode == 0)
                    {
                        Dictionary<string, object> tmp = new Dictionary<string, object>();
                        // Ids are sent as strings.
                        tmp.Add("id", file.FileId.ToString());
                        tmp.Add("name", file.FileName);
                        retList.Add(tmp);
                    }
                }

                result["data"] = retList;
                result["result"] = 0;
            }
            else if (objType == 1)
            {
                List<Dictionary<string, object>> retList = new List<Dictionary<string, object>>();
                foreach (KeyValuePair<int, int> kv in objDic)
                {
                    IEDoc2Folder folder = null;
                    // This folder overload takes no user token, unlike the token-based folder
                    // lookups elsewhere in the class.
                    int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(kv.Value, out folder);
                    if (resultCode == 0)
                    {
                        Dictionary<string, object> tmp = new Dictionary<string, object>();
                        tmp.Add("id", folder.FolderId.ToString());
                        tmp.Add("name", folder.FolderName);
                        retList.Add(tmp);
                    }
                }

                result["data"] = retList;
                result["result"] = 0;
            }

        }


        public void GetMetaTypesAndValuesV5(Dictionary<string, object> result)
        {
            // The id is read from "objId". It is a folder id when objType is 1 and a file id when
            // it is 2.
            int fldId = Convert.ToInt32(Context.Request.Form["objId"]);
            // objType defaults to 1, which means folder.
            string objTypeStr = Context.Request.Form["objType"];
            bool isUploadMetaData = false;
            string isUploadMetaDataStr = Context.Request.Form["isUploadMetaData"];
            if (!string.IsNullOrEmpty(isUploadMetaDataStr))
            {
                isUploadMetaData = (isUploadMetaDataStr == "1" ? true : false);
            }
            int objType = 1;
            if (!string.IsNullOrEmpty(objTypeStr))
            {
                objType = Convert.ToInt32(objTypeStr);
            }

            List<IEDoc2MetaObjType> metaObjTypes = new List<IEDoc2MetaObjType>();
            bool isPrevInherit = false;
            // For an objType other than 1 or 2, nothing is fetched and tabsData is an empty list.
            // "result" is never set on this success path.
            int resultNum = 0;
            if (objType == 1)
            {
                IEDoc2Folder folder = null;
                resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fldId, out folder);
                if (folder == null)
                {
                    result["result"] = resultNum;
                    return;
                }
                // Folders go through the folder service with ref parameters; isPrevInherit is
                // filled but not put into the reply.
                resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(fldId, objType, ref metaObjTypes, isUploadMetaData, ref isPrevInherit);
            }
            else if (objType == 2)
            {
                IEDoc2File file = null;
                resultNum = GetFileById(fldId, out file);
                if (file == null)
                {
                    result["result"] = resultNum;
                    return;
                }
                // Files use the token overload of GetMetaTypesAndValues with an out list, which
                // replaces the empty starting list.
                resultNum = WebsiteUtility.Instance.EDoc2FileManagement.GetMetaTypesAndValues(WebsiteUtility.CurrentUserToken, fldId, out metaObjTypes);
            }


            IEDoc2MetaAttr attr = null;
            // When the metadata call returns nonzero, the method ends without setting tabsData or
            // result. Rows here differ from GetFileMetaData: objId holds the type id, objName
            // holds the type name, and each attribute becomes key (its AttrRemark), value and
            // name.
            if (resultNum == 0)
            {
                List<Dictionary<string, object>> metaObjTypeLists = new List<Dictionary<string, object>>();
                foreach (IEDoc2MetaObjType metaObjType in metaObjTypes)
                {
                    List<IEDoc2MetaValue> metaValues = metaObjType.EDoc2MetaValueList;
                    Dictionary<string, object> metaObjTypeValue = new Dictionary<string, object>();

                    IEDoc2MetaType tMetaType;
                    // The type definition is read for its name, and tMetaType is used without a
                    // null check, so every listed type id must resolve.
                    WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out tMetaType);
                    int typePermResult;
                    WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, metaObjType.TypeId, out typePermResult);
                    // Types the user has no permission on are left out entirely, and attributes
                    // are filtered the same way by their own permission.
                    if (typePermResult != (int)EDoc2PermType.None)
                    {

                        metaObjTypeValue["objId"] = metaObjType.TypeId;
                        metaObjTypeValue["objData"] = metaObjType.ObjData;
                        metaObjTypeValue["objName"] = tMetaType.TypeName;

                        List<Dictionary<string, object>> metaAttrValues = new List<Dictionary<string, object>>();
                        foreach (IEDoc2MetaValue metaValue in metaValues)
                        {
                            int attrPermResult;
                            // Permission is checked per attribute id, one call per value, and a
                            // second call then reads the attribute definition.
                            WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaAttrPerm(WebsiteUtility.CurrentUserToken, metaValue.AttrId, out attrPermResult);
                            if (attrPermResult != (int)EDoc2PermType.None)
                            {
                                WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(WebsiteUtility.CurrentUserToken, metaValue.AttrId, out attr);
                                // Attributes whose definition cannot be loaded are left out rather
                                // than sent without a name.
                                if (attr != null)
                                {
                                    Dictionary<string, object> metaAttrValue = new Dictionary<string, object>();
                                    metaAttrValue["key"] = attr.AttrRemark;
                                    metaAttrValue["value"] = metaValue.AttrValue;
                                    metaAttrValue["name"] = attr.AttrName;
                                    metaAttrValues.Add(metaAttrValue);
                                }
                            }
                        }



                        metaObjTypeValue["metaAttrValues"] = metaAttrValues;
                        metaObjTypeLists.Add(metaObjTypeValue);
                    }
                }
                result["tabsData"] = metaObjTypeLists;
            }

        }

        public int UpdateSysFileMetaDataV5(List<MelvoZa.MetaData.EDoc2MetaObjType> datas, int fileType, int fileId)
        {
            // Applies already-built metadata objects to a folder or a file and returns the service
            // code.
            int resultNum = 0;
            // The items are copied into a List<IEDoc2MetaObjType> because List<T> is invariant, so
            // a List<EDoc2MetaObjType> cannot be passed where the interface list is expected.
            List<IEDoc2MetaObjType> iMetaObjType = new List<IEDoc2MetaObjType>();
            foreach (MelvoZa.MetaData.EDoc2MetaObjType metaObjType in datas)
            {
                iMetaObjType.Add(metaObjType);
            }
            // fileType 1 means the id is a folder and 2 means it is a file. Any other value
            // returns 0 without updating anything.
            if (fileType == 1)
            {
                IEDoc2Folder folder = null;
                resultNum = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, fileId, out folder);
                if ((folder != null))
                {
                    // For folders, fileType (1 on this branch) goes in as the object type, and the
                    // strategy flag is false.
                    resultNum = WebsiteUtility.Instance.EDoc2FolderManagement.UpdateFolderMeta(WebsiteUtility.CurrentUserToken, folder.FolderId, iMetaObjType, fileType, false);
                }
            }
            else if (fileType == 2)
            {
                IEDoc2File file = null;
                resultNum = GetFileById(fileId, out file);
                if (file != null)
                {
                    int tmp = -1;
                    // tmp receives the service's out value, but only the code is returned.
                    resultNum = WebsiteUtility.Instance.EDoc2FileManagement.UpdateFileMeta(WebsiteUtility.CurrentUserToken, iMetaObjType, fileId, ref tmp);
                }
            }
            return resultNum;
        }

        protected void AddUpdatedVersion(Dictionary<string, object> result)
        {
            // int.Parse throws when the value is not a number.
            int strategyType = int.Parse(Context.Request.Form["productType"].ToString() ?? "1");
            // versionNumber and remarks are read as text and passed on unvalidated.
            string verNum = Context.Request.Form["versionNumber"].ToString();
            string remarks = Context.Request.Form["remarks"].ToString();
            int resultNum = 0;

            // The formatting round trip drops fractional seconds, e.g. 12:30:05.678 is stored as
            // 12:30:05.
            resultNum = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(WebsiteUtility.CurrentUserToken, strategyType, verNum, Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), remarks, null);

            result["result"] = resultNum;


        }
        protected void AddUpgradingStrategy(Dictionary<string, object> result)
        {
            // Adds an upgrade strategy tied to the latest released version of the posted type.
            // distributionType, strategyType and level go through int.Parse, which throws on
            // non-numeric text.
            int distributionType = int.Parse(Context.Request.Form["distributionType"].ToString());
            int strategyType = int.Parse(Context.Request.Form["strategyType"].ToString() ?? "1");
            string versionNumber = string.Empty;
            string strategContent = Context.Request.Form["strategContent"].ToString();
            string remarks = Context.Request.Form["remarks"].ToString();
            // level is parsed directly from the form, so a missing level also throws.
            int level = int.Parse(Context.Request.Form["level"]);
            int resultNum = 0;
            EDoc2UpdatedVersion updatedVersion;
            // Strategy type 6 looks up the latest version with distribution 1; every other type
            // uses distribution 2.
            WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, strategyType, (strategyType == 6) ? 1 : 2, out updatedVersion);
            // The strategy is added only when a release is found for the type.
            if (updatedVersion != null)
            {
                versionNumber = updatedVersion.VersionNumber;

                // The version number and release time come from the looked-up release, not from
                // the form.
                resultNum = WebsiteUtility.Instance.SystemManagement.AddUpgradingStrategy(WebsiteUtility.CurrentUserToken, distributionType, strategyType, versionNumber, strategContent, updatedVersion.ReleaseTime, remarks, level);
            }
            else
            {
                // 1 is returned when no released version exists for the type, and no strategy is
                // added, because a strategy needs that version's number and release time.
                resultNum = 1;
            }

            result["result"] = resultNum;
        }

        protected void AddLinuxUpgradingStrategy(Dictionary<string, object> result)
        {
            // Linux strategies always use distribution 2, whatever the request contains.
            int distributionType = 2;
            int strategyType = int.Parse(Context.Request.Form["strategyType"].ToString() ?? "2");
            string versionNumber = string.Empty;
            string strategContent = Context.Request.Form["strategContent"].ToString();
            string remarks = Context.Request.Form["remarks"].ToString();
            int level = int.Parse(Context.Request.Form["level"]);
            int resultNum = 0;
            EDoc2UpdatedVersion updatedVersion;

            // The release is looked up with distribution 2 and the posted type.
            WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, strategyType, distributionType, out updatedVersion);
            if (updatedVersion != null)
            {
                versionNumber = updatedVersion.VersionNumber;
                resultNum = WebsiteUtility.Instance.SystemManagement.AddUpgradingStrategy(WebsiteUtility.CurrentUserToken, distributionType, strategyType, versionNumber, strategContent, updatedVersion.ReleaseTime, remarks, level);
            }
            else
            {
                // As in AddUpgradingStrategy, 1 means no release exists for the type, and nothing
                // is added.
                resultNum = 1;
            }

            result["result"] = resultNum;

        }

        protected void GetUpdatedVersion(Dictionary<string, object> result)
        {
            // Returns the latest release for one type, using the lookup without a distribution
            // argument.
            int strategyType = int.Parse(Context.Request.Form["strategyType"].ToString() ?? "1");
            // UNKNOWNERROR is only an initial value; it is always replaced by the service's return
            // code.
            int resultNum = (int)CommonRetCode.UNKNOWNERROR;
            EDoc2UpdatedVersion updatedVersion;
            resultNum = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, strategyType, out updatedVersion);
            // UpdatedVersion is sent only with an OK code and a non-null record; "result" is sent
            // either way.
            if (resultNum == (int)CommonRetCode.OK && updatedVersion != null)
            {
                result["UpdatedVersion"] = updatedVersion;
            }
            result["result"] = resultNum;
        }

        /// <summary>
        /// 获取所有展示的版本
        /// </summary>
        protected void GetAllUpadateVersion(Dictionary<string, object> result)
        {
            // Collects the latest release for each of the product types 1 to 9 into one reply.
            // Each release goes under its own key, and only when its lookup succeeded.
            EDoc2UpdatedVersion updatedVersionVd;
            EDoc2UpdatedVersion updatedVersionWin;
            EDoc2UpdatedVersion updatedVersionMac;
            EDoc2UpdatedVersion updatedVersionOffice;
            EDoc2UpdatedVersionInfo updatedVersionCode;
            EDoc2UpdatedVersion updatedVersionVdMac;
            EDoc2UpdatedVersion updatedVersionIPad;
            EDoc2UpdatedVersion updatedVersionLinuxRpm;
            EDoc2UpdatedVersion updatedVersionLinuxDeb;
            // Type 1 is queried with distribution 1. Type 5 uses the info variant, which carries
            // an image.
            int resultVd = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 1, 1, out updatedVersionVd);

            // Types 2 to 4 and 6 to 9 use the lookup without a distribution argument.
            int resultWin = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 2, out updatedVersionWin);

            int resultMac = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 3, out updatedVersionMac);

            int resultOffice = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 4, out updatedVersionOffice);

            // Type 5 fills an EDoc2UpdatedVersionInfo, the only variable of that type here.
            int resultCode = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersionInfo(WebsiteUtility.CurrentUserToken, 5, out updatedVersionCode);

            int resultVdMac = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 6, out updatedVersionVdMac);

            int resultIPad = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 7, out updatedVersionIPad);

            int resultLinuxRpm = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 8, out updatedVersionLinuxRpm);

            int resultLinuxDeb = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 9, out updatedVersionLinuxDeb);

            // A release is added only when its code is OK and its record is non-null, so a client
            // must check both resultN and the key. The iPad key is spelled "UpdateVersionIPad",
            // not "UpdatedVersion…", and must be read under that exact name.
            if (resultVd == (int)CommonRetCode.OK && updatedVersionVd != null)
            {
                result["UpdatedVersionVd"] = updatedVersionVd;
            }
            if (resultWin == (int)CommonRetCode.OK && updatedVersionWin != null)
            {
                result["UpdatedVersionWin"] = updatedVersionWin;
            }
            if (resultMac == (int)CommonRetCode.OK && updatedVersionMac != null)
            {
                result["UpdatedVersionMac"] = updatedVersionMac;
            }
            if (resultOffice == (int)CommonRetCode.OK && updatedVersionOffice != null)
            {
                result["UpdatedVersionOffice"] = updatedVersionOffice;
            }
            if(resultCode == (int)CommonRetCode.OK && updatedVersionCode != null)
            {
                // Convert.ToBase64String throws ArgumentNullException if Image is null, so the
                // record must carry image bytes.
                result["UpdatedVersionCode"] = updatedVersionCode;
                // The stored image bytes are sent as a PNG data URI so the page can use them
                // directly as an img source.
                result["Image"] = "data:image/png;base64," + Convert.ToBase64String(updatedVersionCode.Image);
            }
            if (resultVdMac == (int)CommonRetCode.OK && updatedVersionVdMac != null)
            {
                result["UpdatedVersionVdMac"] = updatedVersionVdMac;

            }
            if (resultIPad == (int)CommonRetCode.OK && updatedVersionIPad != null)
            {
                result["UpdateVersionIPad"] = updatedVersionIPad;
                // The iPad release also carries an image, sent as a PNG data URI like the type 5
                // one.
                result["IpadImage"] = "data:image/png;base64," + Convert.ToBase64String(updatedVersionIPad.Image);
            }
            if (resultLinuxRpm == (int)CommonRetCode.OK && updatedVersionLinuxRpm != null)
            {
                result["UpdatedVersionLinuxRpm"] = updatedVersionLinuxRpm;
            }
            if (resultLinuxDeb == (int)CommonRetCode.OK && updatedVersionLinuxDeb != null)
            {
                result["UpdatedVersionLinuxDeb"] = updatedVersionLinuxDeb;
            }
            // Each lookup's own code is returned, numbered in query order (result1 = type 1 ...
            // result9 = type 9), so the client can tell which ones failed. There is no single
            // "result" key here.
            result["result1"] = resultVd;
            // result2 to result9 follow the same numbering, one per product type.
            result["result2"] = resultWin;
            result["result3"] = resultMac;
            result["result4"] = resultOffice;
            result["result5"] = resultCode;
            result["result6"] = resultVdMac;
            result["result7"] = resultIPad;
            result["result8"] = resultLinuxRpm;
            result["result9"] = resultLinuxDeb;

        }

        protected void UpdateUpgradingStrategy(Dictionary<string, object> result)
        {
            // Updates an existing strategy by its id. The posted distributionType is parsed first
            // and then overridden for the fixed types, so it must still be numeric for those
            // types.
            int distributionType = int.Parse(Context.Request.Form["distributionType"].ToString());
            int strategyType = int.Parse(Context.Request.Form["strategyType"].ToString() ?? "1");
            // Types 2, 3, 8 and 9 always use distribution 2; the posted distributionType is
            // overridden for them.
            if (strategyType == 2 || strategyType == 3 ||
                strategyType == 9 || strategyType == 8)
            {
                distributionType = 2;
            }
            // strategyId is passed as text and is not parsed.
            string strategyId = Context.Request.Form["strategyId"].ToString();
            string strategContent = Context.Request.Form["strategContent"].ToString();
            string remarks = Context.Request.Form["remarks"].ToString();
            int level = int.Parse(Context.Request.Form["level"]);
            // level is parsed with int.Parse, and the service code is returned unchanged.
            int resultNum = WebsiteUtility.Instance.SystemManagement.UpdateUpgradingStrategy(WebsiteUtility.CurrentUserToken, strategyId, distributionType, strategyType, strategContent, remarks, level);

            result["result"] = resultNum;
        }
        protected void GetVDriveUpdateVersion(Dictionary<string, object> result)
        {
            // The (string) cast gives null when the field is absent, and ?? then supplies 1 for
            // pageNum and 20 for pageSize. An empty or non-numeric value still reaches int.Parse
            // and throws.
            int pageNum = int.Parse((string)Context.Request.Form["pageNum"] ?? "1");
            int pageSize = int.Parse((string)Context.Request.Form["pageSize"] ?? "20");
            List<EDoc2UpdatedVersion> updatedVersionList;
            int totalCount = 0;
            int resultNum = (int)CommonRetCode.UNKNOWNERROR;
            // The service fills totalCount and the list, and all three keys are sent whatever the
            // code is.
            resultNum = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out updatedVersionList);

            result["result"] = resultNum;
            result["totalCount"] = totalCount;
            result["updatedVersionList"] = updatedVersionList;
        }

        protected void GetCurerentUpdateVersion(Dictionary<string, object> result)
        {
            // Uses the same paging defaults as GetVDriveUpdateVersion, with proType added as a
            // filter for the service.
            int pageNum = int.Parse((string)Context.Request.Form["pageNum"] ?? "1");
            int pageSize = int.Parse((string)Context.Request.Form["pageSize"] ?? "20");
            // proType is read through ToString, so only the paging values get the null fallback.
            int proType = int.Parse(Context.Request.Form["proType"].ToString() ?? "1");
            List<EDoc2UpdatedVersion> updatedVersionList;
            int totalCount = 0;
            int resultNum = (int)CommonRetCode.UNKNOWNERROR;
            resultNum = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, pageNum, pageSize, proType, out totalCount, out updatedVersionList);

            result["result"] = resultNum;
            result["totalCount"] = totalCount;
            result["updatedVersionList"] = updatedVersionList;
        }

        protected void DeleteUpdateVersionById(Dictionary<string, object> result)
        {
            // Deletes a release record and then its file on disk. Example: proType 2 with fileName
            // "x/setup.exe" deletes WebRootPath/external/client/setup.exe if that file exists.
            string versionId = Context.Request.Form["versionId"].ToString();
            string version = Context.Request.Form["version"].ToString();
            string fileName = Context.Request.Form["fileName"].ToString();
            int proType = int.Parse(Context.Request.Form["proType"].ToString() ?? "1");
            int resultNum = 0;
            // The record is addressed by both versionId and the version text.
            resultNum = WebsiteUtility.Instance.SystemManagement.DeleteUpdatedVersionById(WebsiteUtility.CurrentUserToken, versionId, version);
            // The file is removed only after the version record has been deleted successfully.
            if (resultNum == (int)CommonRetCode.OK)
            {
                string targetPath = "";
                if (proType == 1)
                {
                    targetPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "vdrivex");
                }
                else if (proType == 2 || proType == 3)
                {
                    targetPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "client");
                }
                else if (proType == 4)
                {
                    targetPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "officeaddin");
                }
                else if (proType == 5)
                {
                    targetPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "QRcode");
                }

                // Path.GetFileName drops any directory part of the posted name, so only a file
                // directly in the target folder is addressed. For a proType other than 1 to 5,
                // targetPath stays empty and the name resolves against the process working
                // directory.
                string filePath = Path.Combine(targetPath, Path.GetFileName(fileName));
                // A missing file is not an error: the delete is skipped, and the record deletion
                // code is still returned.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }

            result["result"] = resultNum;
        }
        protected void DeleteUpgradingStrategyById(Dictionary<string, object> result)
        {
            // Deletes a strategy by its id text and returns the service code.
            string strategyId = Context.Request.Form["strategyId"].ToString();

            int resultNum = 0;
            resultNum = WebsiteUtility.Instance.SystemManagement.DeleteUpgradingStrategyById(WebsiteUtility.CurrentUserToken, strategyId);

            result["result"] = resultNum;
        }
        protected void GetAllUpgradingStrategy(Dictionary<string, object> result)
        {
            // Lists strategies page by page and, for custom pushes, turns the department and user
            // ids in StrategyContent into names.
            int pageNum = int.Parse((string)Context.Request.Form["pageNum"] ?? "1");
            int pageSize = int.Parse((string)Context.Request.Form["pageSize"] ?? "20");
            int strategyType = int.Parse(Context.Request.Form["strategyType"].ToString() ?? "1");
            List<EDoc2UpgradingStrategy> upgradingStrategyList;
            int totalCount = 0;
            int resultNum = (int)CommonRetCode.UNKNOWNERROR;
            resultNum = WebsiteUtility.Instance.SystemManagement.GetAllUpgradingStrategy(WebsiteUtility.CurrentUserToken, pageNum, pageSize, strategyType, out totalCount, out upgradingStrategyList);

            // Only strategies with the custom push type are enriched; the others are returned as
            // stored.
            if (upgradingStrategyList != null && upgradingStrategyList.Count > 0)
            {
                // The list items are changed in place, so the enriched objects themselves are what
                // "upgradingStrategyList" sends.
                for (int i = 0; i < upgradingStrategyList.Count; i++)
                {
                    // For custom pushes, StrategyContent is a JSON object whose "detpIds" and
                    // "userIds" values are id lists joined by CommonConst.COMMPA_STRING. Each id
                    // is parsed with int.Parse.
                    if (upgradingStrategyList[i].DistributionType == (int)PushType.Custome)
                    {
                        Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(upgradingStrategyList[i].StrategyContent);

                        // userInfo and detpartInfo are created fresh for each custom strategy.
                        // Dictionary.Add throws ArgumentException if the same department or user
                        // id appears twice in the content.
                        upgradingStrategyList[i].userInfo = new Dictionary<int, string>();
                        upgradingStrategyList[i].detpartInfo = new Dictionary<int, string>();
                        foreach (var item in dictionary)
                        {

                            string[] arr = item.Value.Split(CommonConst.COMMPA_STRING, StringSplitOptions.None);

                            for (int j = 0; j < arr.Length; j++)
                            {
                                // Keys other than "detpIds" and "userIds" are split but produce
                                // nothing. An empty value splits into one empty piece, and
                                // int.Parse then throws FormatException. Example: detpIds "4" sep
                                // "9" with userIds "12" yields two department entries and one user
                                // entry.
                                if (item.Key == "detpIds")
                                {
                                    // Departments are looked up one id at a time, one org call per
                                    // id.
                                    DepartmentInfo department = OrgServiceFactory.DepartmentService.GetDepartmentByIdentityId(int.Parse(arr[j]));
                                    if (department != null)
                                    {
                                        upgradingStrategyList[i].detpartInfo.Add(department.IdentityId, department.Name);
                                        // Names are appended with a trailing comma, e.g. two
                                        // departments give "A,B,". Ids that cannot be found are
                                        // skipped silently.
                                        upgradingStrategyList[i].name += department.Name + ",";
                                    }

                                }
                                else if (item.Key == "userIds")
                                {
                                 
                                    // Users are looked up one id at a time, as departments are.
                                    BasicInfo userInfo = OrgServiceFactory.UserService.GetBasicInfo(int.Parse(arr[j]));

                                    if (userInfo != null)
                                    {
                                        upgradingStrategyList[i].userInfo.Add(userInfo.IdentityId, userInfo.Name);
                                        upgradingStrategyList[i].name += userInfo.Name + ",";
                                    }
                                }

                            }
                        }
                    }
                }
            }

            result["result"] = resultNum;
            result["totalCount"] = totalCount;
            result["upgradingStrategyList"] = upgradingStrategyList;
        }

        protected void GetInstallationlogByStrategyId(Dictionary<string, object> result)
        {
            // Pages installation logs for one strategy, filtered by IP address, version, a time
            // range, state, user account and VdType. The form keys "startegyId" and "User_account"
            // are read exactly as spelled. optTimeStart and optTimeEnd go through
            // Convert.ToDateTime and must be valid dates.
            string startegyId = Context.Request.Form["startegyId"].ToString();

            int pageNum = int.Parse((string)Context.Request.Form["pageNum"] ?? "1");
            int pageSize = int.Parse((string)Context.Request.Form["pageSize"] ?? "20");
            string ipAddress = Context.Request.Form["IpAddress"].ToString();
            int vdType = 0;
            // An empty VdType means 0.
            if (!string.IsNullOrEmpty(Context.Request.Form["VdType"].ToString()))
            {
                // A non-empty VdType must be numeric, or int.Parse throws.
                vdType = int.Parse(Context.Request.Form["VdType"].ToString());
            }
            string state = Context.Request.Form["UpdateState"].ToString();
            string userAccount = Context.Request.Form["User_account"].ToString();
            DateTime optTimeStart = Convert.ToDateTime(Context.Request.Form["optTimeStart"]);
            DateTime optTimeEnd = Convert.ToDateTime(Context.Request.Form["optTimeEnd"]);
            string version = Context.Request.Form["Version"].ToString();
            List<EDoc2Installationlog> InstallationlogList;
            int totalCount = 0;
            int resultNum = (int)CommonRetCode.UNKNOWNERROR;
            // The filters come first, then the strategy id, VdType and paging. totalCount and the
            // list are sent whatever the code is.
            resultNum = WebsiteUtility.Instance.SystemManagement.GetInstallationlogByStrategyId(WebsiteUtility.CurrentUserToken, ipAddress, version, optTimeStart, optTimeEnd, state, userAccount, startegyId, vdType, pageNum, pageSize, out totalCount, out InstallationlogList);

            result["result"] = resultNum;
            result["totalCount"] = totalCount;
            result["InstallationlogList"] = InstallationlogList;
        }

        protected void GetLinuxInstallationlogByStrategyId(Dictionary<string, object> result)
        {
            // Same as GetInstallationlogByStrategyId, except that the type comes from the "Type"
            // field and GetClientInstallationlog is called.
            string startegyId = Context.Request.Form["startegyId"].ToString();

            int pageNum = int.Parse((string)Context.Request.Form["pageNum"] ?? "1");
            int pageSize = int.Parse((string)Context.Request.Form["pageSize"] ?? "20");
            string ipAddress = Context.Request.Form["IpAddress"].ToString();
            int type = 0;
            // An empty Type means 0.
            if (!string.IsNullOrEmpty(Context.Request.Form["Type"].ToString()))
            {
                // A non-empty Type must be numeric, or int.Parse throws.
                type = int.Parse(Context.Request.Form["Type"].ToString());
            }
            string state = Context.Request.Form["UpdateState"].ToString();
            string userAccount = Context.Request.Form["User_account"].ToString();
            DateTime optTimeStart = Convert.ToDateTime(Context.Request.Form["optTimeStart"]);
            DateTime optTimeEnd = Convert.ToDateTime(Context.Request.Form["optTimeEnd"]);
            string version = Context.Request.Form["Version"].ToString();
            List<EDoc2Installationlog> InstallationlogList;
            int totalCount = 0;
            int resultNum = (int)CommonRetCode.UNKNOWNERROR;
            // The argument order mirrors the VdType variant, with the type in the same position.
            resultNum = WebsiteUtility.Instance.SystemManagement.GetClientInstallationlog(WebsiteUtility.CurrentUserToken, ipAddress, version, optTimeStart, optTimeEnd, state, userAccount, startegyId, type, pageNum, pageSize, out totalCount, out InstallationlogList);
            result["result"] = resultNum;
            result["totalCount"] = totalCount;
            result["InstallationlogList"] = InstallationlogList;
        }
    }
}
