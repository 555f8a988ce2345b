/*
 * Serves the virtual-drive document pages: each public method that takes a result dictionary reads
 * the token and its other parameters from the current request, calls the document, share,
 * organization, conversion or search services reached through WebsiteUtility.Instance, and stores
 * one JSON string under result["Result"]. Several handlers hand the real work to a public
 * companion that returns data instead of JSON: GetTopFolderList uses GetTopFolderListData, and the
 * two paged listings use SearchDocumentListPager and SearchDocumentListWithOutFormFolderPager.
 * Outcomes travel as numeric result codes, with exception text placed in a Message field where a
 * handler catches errors. Id lists arrive as comma-separated strings and become int arrays through
 * ObjectUtil. Three handlers that take a shareId may swap the token for one impersonating the
 * share's owner before they read folder contents.
 */
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Document;
using MelvoZa.Form;
using MelvoZa.Package.Log;
using MelvoZa.Share;
using MelvoZa.Website.Core.Model;
using MelvoZa.Website.Core.Model.VDriveModels;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using MelvoZa.Website.Core.Utils.VDriveUtils;
using DocListInfo = MelvoZa.Website.Core.Model.VDriveModels.Document.DocListInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MelvoZa.Website.VDriveControls
{
    /// <summary>
    /// Holds no fields of its own, so the only state a call uses is the current request, reached
    /// through PageHelper and Context, and the token that each handler reads from it.
    /// </summary>
    public class DocumentManager : RichClientControl
    {
        #region 获取最上级文件夹列表

        /// <summary>
        /// 获取最上级的文件夹列表
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012/9/4</time>
        public void GetTopFolderList(Dictionary<string, object> result)
        {
            // An empty or missing token is not rejected here; GetTopFolderListData turns it into a
            // Failed code with an empty list.
            string token = PageHelper.GetRequestValue("token");
            List<IEDoc2Folder> folderList;
            // The companion always assigns folderList to a new list before any early return, so
            // the Select below never runs on null.
            int resultCode = GetTopFolderListData(token, out folderList);
            //定义实体转换实类
            BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
            //将返回结果转换为Info信息
            List<FolderInfo> resultFolderList = folderList
                .Select(f => builderInfoUtil.EDoc2FolderToInfo(f, null, token)).ToList();
            //返回结果
            FolderListResultInfo folderListResultInfo = new FolderListResultInfo()
            {
                ResultCode = resultCode,
                FolderList = resultFolderList
            };
            // The folder list is converted to FolderInfo entries in the same order
            // GetTopFolderListData added them.
            result["Result"] = JsonConvert.SerializeObject(folderListResultInfo);
        }

        /// <summary>
        /// 获取最上级的文件夹列表
        /// </summary>
        /// <param name="token">token</param>
        /// <param name="folderList">输出的文件夹列表</param>
        /// <returns>结果码</returns>
        /// <time>2012/9/4</time>
        public int GetTopFolderListData(
            string token, out List<IEDoc2Folder> folderList)
        {
            // The list is assigned before the token check so the out parameter holds an empty list
            // even on the early Failed return.
            folderList = new List<IEDoc2Folder>();

            // Both null and "" count as a missing token.
            if (string.IsNullOrEmpty(token))
            {
                return (int)EDoc2ResultCode.Failed;
            }

            // 获取公共文档的顶层元素ID
            int publicFolderId;
            // Only this call's code decides the outcome; with a non-zero code no folders are added
            // and that code is returned as is.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetTopPublicFolderId(token, out publicFolderId);

            // 获取个人文档的顶层元素ID
            int personalFolderId;
            // The return code of this call is ignored, so a failed personal lookup only leaves
            // personalFolderId unusable and, at most, drops the second entry.
            WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(token, out personalFolderId);

            // Zero is tested directly here rather than through EDoc2ResultCode.Success.
            if (resultCode == 0)
            {
                // 添加公共文件的顶级目录
                IEDoc2Folder folder;
                // This overload takes no token; a folder that cannot be found is skipped rather
                // than treated as an error.
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(publicFolderId, out folder);
                if (folder != null)
                {
                    folderList.Add(folder);
                }

                // 添加个人文件的顶级目录
                IEDoc2Folder folderTop;
                // The personal top folder is added after the public one, so when both exist the
                // list order is public first, personal second.
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(personalFolderId, out folderTop);
                if (folderTop != null)
                {
                    folderList.Add(folderTop);
                }
            }

            // The caller gets the public-folder lookup code even when one or both folders were
            // missing and the list is shorter than two.
            return resultCode;
        }

        #endregion
        #region 根据参数分页获取文档列表数据

        /// <summary>
        /// 根据参数进行分页查询
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012/7/31</time>
        public void GetDocumentListPager(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            // Form values that are absent fall back to 0 here, including pageIndex and pageSize,
            // unlike the 1 and 30 used by the variant without form folders.
            int folderId = PageHelper.GetFormValue("folderId", 0);
            int pageIndex = PageHelper.GetFormValue("pageIndex", 0);
            int pageSize = PageHelper.GetFormValue("pageSize", 0);
            string sortBy = PageHelper.GetRequestValue("sortBy");
            // Convert.ToBoolean gives false for null, accepts "true" or "false" in any case, and
            // throws FormatException for any other text, including an empty string; that exception
            // is not caught in this handler.
            bool isDesc = Convert.ToBoolean(PageHelper.GetRequestValue("isDesc"));
            // All request values are copied into one DocPagerArgsInfo so that
            // SearchDocumentListPager can be called the same way from code that has no request.
            DocPagerResultInfo pagerResultInfo = this.SearchDocumentListPager(new DocPagerArgsInfo
            {
                Token = token,
                FolderId = folderId,
                PageIndex = pageIndex,
                PageSize = pageSize,
                SortBy = sortBy,
                IsDesc = isDesc
            });
            result["Result"] = JsonConvert.SerializeObject(pagerResultInfo);
        }

        /// <summary>
        /// 根据参数进行分页查询
        /// </summary>
        /// <param name="argsInfo">分页查询参数</param>
        /// <returns>DocPagerResultInfo</returns>
        /// <time>2012/8/21</time>
        public DocPagerResultInfo SearchDocumentListPager(DocPagerArgsInfo argsInfo)
        {
            // Starts as Failed so the code stays Failed if an exception interrupts the try block
            // before the final Success assignment.
            int nResult = (int)EDoc2ResultCode.Failed;
            DocPagerResultInfo resultInfo = null;
            resultInfo = new DocPagerResultInfo();
            try
            {
                //定义实体转换实类
                BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();

                //定义实体转换类
                ObjectUtil objectUtil = new ObjectUtil();

                //查询参数XML转换
                string docArgsXml = builderInfoUtil.BuilderDocArgsXml(argsInfo);

                //查询协同系统中的文件夹及文件表集合
                IDocListInfo docListInfo;
                // The arguments become an XML string through BuilderDocArgsXml, and the folder's
                // children are queried with view id 0.
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(
                    argsInfo.Token, argsInfo.FolderId
                    , 0, docArgsXml, out docListInfo);
                // A non-Success service code is thrown as a WebApiException and ends up in Message
                // with the code forced back to Failed.
                if (nResult != (int)EDoc2ResultCode.Success)
                {
                    throw new WebApiException(nResult, string.Format("SearchDocumentListPager error nResult:{0}!", nResult));
                }
                // A Success code with no list object is also treated as an error rather than
                // returning an empty page.
                if (docListInfo == null)
                {
                    throw new Exception("docListInfo is null");
                }
                resultInfo.PageIndex = argsInfo.PageIndex;
                // The total comes from the "totalCount" setting and falls back to 0 when
                // ConvertToInt cannot read it; an absent key would raise an exception from the
                // indexer and land in the catch below.
                resultInfo.Total = objectUtil.ConvertToInt(docListInfo.Settings["totalCount"], 0);
                resultInfo.DocumentList = new List<DocumentInfo>();

                //获取文件夹信息的List集合
                builderInfoUtil.DictListToDocumentList(
                    (int)DocType.Folder
                    , docListInfo.FoldersInfo
                    , resultInfo.DocumentList);

                //获取文件信息的List集合
                builderInfoUtil.DictListToDocumentList(
                    (int)DocType.File
                    , docListInfo.FilesInfo
                    , resultInfo.DocumentList);

                // Folders are appended to DocumentList before files, so a page always lists its
                // folder entries first.
                nResult = (int)EDoc2ResultCode.Success;
            }
            catch (WebApiException ex)
            {
                // Either catch overwrites the code with Failed and keeps the full exception text,
                // including the stack trace, in Message.
                nResult = (int)EDoc2ResultCode.Failed;
                resultInfo.Message = ex.ToString();
            }
            catch (Exception ex)
            {
                nResult = (int)EDoc2ResultCode.Failed;
                resultInfo.Message = ex.ToString();
            }
            // The code is copied at the end so every path, normal or caught, reports it in the
            // same field.
            resultInfo.ResultCode = nResult;
            return resultInfo;
        }

        #endregion

        #region 根据参数分页获取文档列表数据(不含表单文档夹)

        /// <summary>
        /// 根据参数进行分页查询(不含表单文档夹)
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012/11/27</time>
        public void GetDocumentListWithOutFormFolderPager(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int folderId = PageHelper.GetFormValue("folderId", 0);
            // Defaults here are page 1 with 30 entries per page.
            int pageIndex = PageHelper.GetFormValue("pageIndex", 1);
            int pageSize = PageHelper.GetFormValue("pageSize", 30);
            string sortBy = PageHelper.GetRequestValue("sortBy");
            bool isDesc = Convert.ToBoolean(PageHelper.GetFormValue("isDesc"));
            // A positive shareId makes the request try to act as the user who created the share.
            int shareId = PageHelper.GetFormValue("shareId", 0);      //分享ID
            // noCalcPerm is passed on to GetFolderChildren as its last argument for folders
            // outside the "2\" path prefix.
            bool noCalcPerm = PageHelper.GetFormValue("noCalcPerm", false);    //不计算权限
            bool isImpersonate = false;
            // Share lookup failures are not checked; a missing share or folder leaves the caller's
            // own token in place.
            if (shareId > 0)
            {
                EDoc2Share share = null;
                WebsiteUtility.Instance.ShareManagement.GetShareById(token, shareId, out share);
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
                // The folder qualifies when any share entry with EntryType 1 appears as a whole
                // segment of its backslash-separated path; for example a path "1\15\42" and an
                // entry id 15 match, while an entry id 5 does not.
                if (share != null && folder != null && share.EDoc2ShareDocList.Any(d => d.EntryType == 1 && folder.FolderPath.Split('\\').Contains(d.EntryId.ToString())))
                {
                    int userId = share.UserId;
                    string host = Context.Request.Host.Value;
                    // On the SecretEdition configuration the token is not replaced, yet
                    // isImpersonate is still set below.
                    if (!WebsiteUtility.Instance.InstanceConfiguration.SecretEdition)
                    {
                        WebsiteUtility.Instance.OrgnizationManagement.Impersonate(userId, host, ImpersonateHelper.GetAccessToken(), out token);
                    }
                    // The flag records that the share check passed, so the undo step after the
                    // query runs only for requests that took this branch.
                    isImpersonate = true;
                }
            }
            // With the Redis cache module active, every call waits 500 ms before querying.
            if (EDoc2CacheManager.CacheModule.ToLower() == "redis")
            {
                Thread.Sleep(500);
            }
            // The token passed here is the impersonated one when the share branch replaced it.
            DocPagerResultInfo pagerResultInfo = this.SearchDocumentListWithOutFormFolderPager(new DocPagerArgsInfo
            {
                Token = token,
                FolderId = folderId,
                PageIndex = pageIndex,
                PageSize = pageSize,
                SortBy = sortBy,
                IsDesc = isDesc,
                NoCalcPerm = noCalcPerm
            });
            // Undo repeats the SecretEdition test so it runs only when Impersonate was actually
            // called, and it runs after the query has finished with the impersonated token.
            if (isImpersonate && shareId > 0 && !WebsiteUtility.Instance.InstanceConfiguration.SecretEdition)
            {
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
            }
            // The undo happens before serialization, but the page data was already collected under
            // the impersonated identity.
            result["Result"] = JsonConvert.SerializeObject(pagerResultInfo);
        }

        /// <summary>
        /// 根据参数进行分页查询(不含表单文档夹)
        /// </summary>
        /// <param name="argsInfo">分页查询参数</param>
        /// <returns>DocPagerResultInfo</returns>
        /// <time>2012/11/27</time>
        public DocPagerResultInfo SearchDocumentListWithOutFormFolderPager(DocPagerArgsInfo argsInfo)
        {
            // When the folder lookup below returns null, this variable ends as the lookup's code
            // and the result carries no page data.
            int nResult = (int)EDoc2ResultCode.Failed;
            DocPagerResultInfo resultInfo = null;
            resultInfo = new DocPagerResultInfo();
            try
            {
                //定义实体转换实类
                BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();

                //定义实体转换类
                ObjectUtil objectUtil = new ObjectUtil();

                //查询参数XML转换
                string docArgsXml = builderInfoUtil.BuilderDocArgsXml(argsInfo);

                //查询协同系统中的文件夹及文件表集合
                IDocListInfo docListInfo;
                IEDoc2Folder folder;
                // This overload takes no token, so the folder record is read regardless of the
                // caller's permissions, and its code becomes the provisional result.
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(argsInfo.FolderId, out folder);
                if (folder != null)
                {
                    // Folders whose path starts with "2\" are listed through
                    // GetPersonFolderChildren, all others through GetFolderChildren; only the
                    // latter receives NoCalcPerm.
                    if (folder.FolderPath.StartsWith("2\\"))
                    {
                        IEDoc2Folder personFolder;
                        Dictionary<string, object> personFolderInfo;
                        // The extra folder and folder-info outputs of this call are not used
                        // afterwards.
                        nResult = WebsiteUtility.Instance.DocumentManagement.GetPersonFolderChildren(argsInfo.Token, argsInfo.FolderId, docArgsXml
                            , out personFolder, out personFolderInfo, out docListInfo);
                    }
                    else
                    {
                        // The same XML built from argsInfo is used for both branches, and view id
                        // 0 is passed as in SearchDocumentListPager.
                        nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(argsInfo.Token, argsInfo.FolderId
                            , 0, docArgsXml, out docListInfo, argsInfo.NoCalcPerm);
                    }
                    // Errors from either branch are turned into a WebApiException, whose message
                    // reuses the SearchDocumentListPager text.
                    if (nResult != (int)EDoc2ResultCode.Success)
                    {
                        throw new WebApiException(nResult, string.Format("SearchDocumentListPager error nResult:{0}!", nResult));
                    }
                    if (docListInfo == null)
                    {
                        throw new Exception("docListInfo is null");
                    }
                    resultInfo.PageIndex = argsInfo.PageIndex;
                    // The total starts from the service's "totalCount" and is reduced below by the
                    // number of form folders removed from this page.
                    resultInfo.Total = objectUtil.ConvertToInt(docListInfo.Settings["totalCount"], 0);
                    resultInfo.DocumentList = new List<DocumentInfo>();
                    try
                    {
                        // The cast assumes FoldersInfo is a List of dictionaries; a different
                        // type, a null list, or a bad folderType throws and is only logged,
                        // leaving the list and the total unfiltered.
                        int count = ((List<Dictionary<string, object>>)docListInfo.FoldersInfo).Count;
                        //过滤表单文件夹
                        docListInfo.FoldersInfo = ((List<Dictionary<string, object>>)docListInfo.FoldersInfo)
                            .Where(delegate (Dictionary<string, object> folderDict) {
                                // Each folder's "folderType" is read as text and parsed as int;
                                // entries equal to FolderType.FORM are dropped.
                                return !(int.Parse(folderDict["folderType"].ToString()) == (int)FolderType.FORM);
                            }).ToList();
                        var newCount = ((List<Dictionary<string,object>>)docListInfo.FoldersInfo).Count;
                        var distance = count - newCount;
                        // The total only drops by form folders on the current page; for example a
                        // totalCount of 50 with 10 folders on the page, 2 of them form folders,
                        // reports 48 even if other pages hold more form folders.
                        resultInfo.Total = resultInfo.Total - distance;
                    }
                    catch (Exception e)
                    {
                        // Only e.Message is logged; the handler continues with whatever
                        // FoldersInfo holds at that point.
                        LogManager.Error("SearchDocumentListWithOutFormFolderPager", e.Message);
                    }
                    // Success is set here because the service call succeeded and filtering
                    // failures are deliberately not reported as errors.
                    nResult = (int)EDoc2ResultCode.Success;
                    // Unlike SearchDocumentListPager, this overload of DictListToDocumentList also
                    // receives the parent folder and is skipped for null or empty lists.
                    if (docListInfo.FoldersInfo != null && ((List<Dictionary<string, object>>)docListInfo.FoldersInfo).Count > 0)
                    {
                        //获取文件夹信息的List集合
                        builderInfoUtil.DictListToDocumentList(
                            folder
                            , (int)DocType.Folder
                            , docListInfo.FoldersInfo
                            , resultInfo.DocumentList);
                    }
                    // Files are appended after folders, keeping folders first in DocumentList.
                    if (docListInfo.FilesInfo != null && ((List<Dictionary<string, object>>)docListInfo.FilesInfo).Count > 0)
                    {
                        //获取文件信息的List集合
                        builderInfoUtil.DictListToDocumentList(
                            folder
                            , (int)DocType.File
                            , docListInfo.FilesInfo
                            , resultInfo.DocumentList);
                    }
                }

            }
            catch (WebApiException ex)
            {
                // Neither catch resets nResult, so the reported code is the last one assigned, for
                // example the failing service code carried by the WebApiException.
                resultInfo.Message = ex.ToString();
            }
            catch (Exception ex)
            {
                resultInfo.Message = ex.ToString();
            }
            // The code is set after the try block so the service code, Success or the lookup code
            // is always reported.
            resultInfo.ResultCode = nResult;
            // Records the local server time to the millisecond as a 17-digit string in year,
            // month, day, hour, minute, second, millisecond order.
            resultInfo.DiffTime = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            return resultInfo;
        }

        #endregion

        #region 计算文件权限

        /// <summary>
        /// 计算权限
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012/10/29 16:27</time>
        public void CalcDocPermission(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int docId = PageHelper.GetFormValue("docId", 0);
            int docType = PageHelper.GetFormValue("docType", 0);
            // The permission defaults to 1 and the code to Success, so a docType that is neither
            // File nor Folder answers with these values without calling any service.
            int returnPerm = 1;
            // Each branch overwrites both values through its out parameter and return code.
            int resultCode = (int)EDoc2ResultCode.Success;
            if (docType == (int)DocType.File)
            {
                resultCode = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, docId, out returnPerm);
            }
            else if (docType == (int)DocType.Folder)
            {
                resultCode = WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, docId, out returnPerm);
            }
            // The response is an anonymous object with ResultCode and DocPerm, not one of the
            // shared result classes.
            result["Result"] = JsonConvert.SerializeObject(new { ResultCode = resultCode, DocPerm = returnPerm });
        }

        #endregion

        #region 根据参数进行重命名

        /// <summary>
        /// 根据参数进行重命名
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012/12/08</time>
        public void Rename(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int objType = PageHelper.GetFormValue("objType", 0);
            int objId = PageHelper.GetFormValue("objId", 0);
            string newName = PageHelper.GetRequestValue("newName");
            // newRemark is expected as Base64 text; only the file branch decodes it and passes it
            // to FileManager.Rename, while the folder branch ignores it.
            string newRemark = PageHelper.GetRequestValue("newRemark");//原格式为1,2|||2012/12/4 2013/5/20为描述文件,1,2可能含有特殊字符',',base64加密后在传加密，exif||||1|2013/5/20
            ResultInfo resultInfo = new ResultInfo();
            BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
            resultInfo.Message = string.Empty;
            resultInfo.ResultCode = (int)EDoc2ResultCode.Failed;
            // The user id is looked up before the try block, so an exception here is not turned
            // into a Failed result by this method.
            int userId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
            try
            {
                // objType 1 renames a folder and 2 a file; any other value produces the "Does not
                // support" message with the Failed code set above.
                switch (objType)
                {
                    case 1:
                        #region
                        // The rename result is kept so its code and message can be copied onto the
                        // richer folder result built afterwards.
                        resultInfo = new FolderManager().Rename(token, objId, newName);
                        IEDoc2Folder orderFolder;
                        // The folder is reread after the rename so the response shows its current
                        // name and operator names.
                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, objId, out orderFolder);
                        FolderResultInfo folderResultInfo = new FolderResultInfo();
                        if (orderFolder != null)
                        {
                            //加载收藏信息
                            MelvoZa.Data.DataEntities.DmsFavoriteDataEntity dmsFavorDataEntity;
                            // The favorite entry is looked up by the current user and the folder
                            // id as text; when none exists FavoriteId keeps its default.
                            WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.GetFavorFolderNodeByData(userId, orderFolder.FolderId.ToString(), out dmsFavorDataEntity);
                            folderResultInfo = builderInfoUtil.FolderToResultInfo(orderFolder, folderResultInfo, token);
                            folderResultInfo.FolderCreateOperatorName = orderFolder.FolderCreateOperatorName;
                            folderResultInfo.FolderModifyOperatorName = orderFolder.FolderModifyOperatorName;
                            if (dmsFavorDataEntity != null)
                            {
                                folderResultInfo.FavoriteId = dmsFavorDataEntity.FvId;
                            }
                        }
                        // Code and message are copied last because FolderToResultInfo returns a
                        // new or reused object that may not carry the rename outcome.
                        folderResultInfo.ResultCode = resultInfo.ResultCode;
                        folderResultInfo.Message = resultInfo.Message;
                        result["Result"] = JsonConvert.SerializeObject(folderResultInfo);
                        #endregion
                        return;
                    case 2:
                        #region
                        // The file result is created before the rename so the lock branch below
                        // can return it with only a result code set.
                        FileResultInfo fileResultInfo = new FileResultInfo();
                        // The remark is decoded from Base64 before FileManager.Rename receives it.
                        resultInfo = new FileManager().Rename(token, objId, newName,
                            builderInfoUtil.ConvertBase64ToString(newRemark));
                        IEDoc2File orderFile;
                        WebsiteUtility.Instance.DocumentManagement.GetFileById(token, objId, out orderFile);
                        // The file state is read after FileManager.Rename has already run, and a
                        // locked file makes the response carry only code 723 and none of the
                        // rename result.
                        if (orderFile.FileState == (int)FileState.Lock)
                        {
                            fileResultInfo.ResultCode = 723;
                            result["Result"] = JsonConvert.SerializeObject(fileResultInfo);
                            return;
                        }
                        if (orderFile.FileState == (int)FileState.Lock)
                        {
                            fileResultInfo.ResultCode = 726;
                            result["Result"] = JsonConvert.SerializeObject(fileResultInfo);
                            return;
                        }
                        //加载收藏信息
                        MelvoZa.Data.DataEntities.DmsFavoriteDataEntity dmsFavorDataEntity1;
                        // The favorite lookup uses the file id as text and the current user id.
                        WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.GetFavorFileNodeByData(userId, orderFile.FileId.ToString(), out dmsFavorDataEntity1);
                        if (orderFile != null)
                        {
                            fileResultInfo = builderInfoUtil.FileToResultInfo(orderFile, fileResultInfo, token);
                            fileResultInfo.FileCreateOperatorName = orderFile.FileCreateOperatorName;
                            fileResultInfo.FileModifyOperatorName = orderFile.FileModifyOperatorName;
                            if (dmsFavorDataEntity1 != null)
                            {
                                fileResultInfo.FavoriteId = dmsFavorDataEntity1.FvId;
                            }
                        }
                        // As in the folder branch, the rename code and message overwrite whatever
                        // FileToResultInfo set.
                        fileResultInfo.ResultCode = resultInfo.ResultCode;
                        fileResultInfo.Message = resultInfo.Message;
                        result["Result"] = JsonConvert.SerializeObject(fileResultInfo);
                        return;
                    #endregion
                    default:
                        // Falls through to the shared serialization at the end with the Failed
                        // code set before the switch.
                        resultInfo.Message = "Does not support this type of operation";
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception inside either branch reaches here, so a failure after the rename
                // still reports Failed with the exception text.
                resultInfo.ResultCode = (int)EDoc2ResultCode.Failed;
                resultInfo.Message = ex.ToString();
            }
            // Reached only by the default case or an exception; both named cases return earlier
            // with their own result.
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        #endregion

        #region 获取异步处理的进度

        /// <summary>
        /// 获取异步处理的进度
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012-08-24</time>
        public void GetProgress(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string pTaskId = PageHelper.GetRequestValue("pTaskId");
            string resultValue;
            // pTaskId is passed as text without checks; the progress value comes back as JSON text
            // in resultValue.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetProgress(token, pTaskId, out resultValue);
            ResultString resultString = new ResultString();
            resultString.Result = resultCode;
            // Parsing and reserializing rewrites the service's JSON in Json.NET's own formatting,
            // so resultValue must be valid JSON or this line throws.
            resultString.ResultValue = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(resultValue));
            result["Result"] = JsonConvert.SerializeObject(resultString);
        }

        #endregion

        #region 删除检查文档、文档夹

        /// <summary>
        /// 删除检查文档、文档夹
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 9:20</time>
        public void DeleteCheck(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string fileIds = PageHelper.GetRequestValue("FileIds");
            string folderIds = PageHelper.GetRequestValue("FolderIds");
            ResultInfo resultInfo = new ResultInfo();
            ObjectUtil objectUtil = new ObjectUtil();
            // Empty arrays stand in for absent id lists, so a request with no FolderIds checks
            // files only.
            int[] fldIds = new int[] { };
            if (!string.IsNullOrEmpty(folderIds))
            {
                fldIds = objectUtil.IdListStringToList(folderIds, ",").ToArray();
            }
            int[] fileDocIds = new int[] { };
            if (!string.IsNullOrEmpty(fileIds))
            {
                fileDocIds = objectUtil.IdListStringToList(fileIds, ",").ToArray();
            }
            // The service's check code is returned as is; nothing is deleted by this handler.
            int deleteCheckCode = WebsiteUtility.Instance.DocumentManagement.DeleteCheck(token, fldIds, fileDocIds, true);
            resultInfo.ResultCode = deleteCheckCode;
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        #endregion

        #region 删除文档、文档夹

        /// <summary>
        /// 删除文档、文档夹
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 11:31</time>
        public void DropFolderAndFiles(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string fileIds = PageHelper.GetRequestValue("FileIds");
            string folderIds = PageHelper.GetRequestValue("FolderIds");
            string filePaths = PageHelper.GetRequestValue("FilePaths");
            string folderPaths = PageHelper.GetRequestValue("FolderPaths");
            ObjectUtil objectUtil = new ObjectUtil();
            int[] fldIds = new int[] { };
            if (!string.IsNullOrEmpty(folderIds))
            {
                fldIds = objectUtil.IdListStringToList(folderIds, ",").ToArray();
            }
            int[] fileDocIds = new int[] { };
            if (!string.IsNullOrEmpty(fileIds))
            {
                fileDocIds = objectUtil.IdListStringToList(fileIds, ",").ToArray();
            }
            string[] fldPaths = new string[] { };
            if (!string.IsNullOrEmpty(folderPaths))
            {
                fldPaths = objectUtil.PathListStringToList(folderPaths, ",").ToArray();
            }
            string[] fileDocPaths = new string[] { };
            if (!string.IsNullOrEmpty(filePaths))
            {
                fileDocPaths = objectUtil.PathListStringToList(filePaths, ",").ToArray();
            }
            int resultCode = (int)EDoc2ResultCode.Success;
            //检查所有选定文档状态，文档主要按状态过滤，文件夹不按文件夹状态（目前文件夹及表单）
            List<IEDoc2File> fileList;
            // The raw comma-separated string is passed here, not the parsed array used for
            // deletion.
            resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(token, fileIds, out fileList);
            if (fileList != null)
            {
                // When the lookup gives no list the state checks are skipped and deletion goes
                // ahead.
                foreach (IEDoc2File file in fileList)
                {
                    // The first locked file stops the whole request with code 725, and no folder
                    // or file is deleted.
                    if (file.FileState == (int)FileState.Lock)
                    {
                        ResultString resultStr1 = new ResultString();
                        resultStr1.Result = 725;
                        result["Result"] = JsonConvert.SerializeObject(resultStr1);
                        return;
                    }
                    // A file in the Electricity state stops the request with code 728; checks run
                    // per file in list order, so the first matching file decides the code.
                    if (file.FileState == (int)FileState.Electricity)
                    {
                        ResultString resultStr2 = new ResultString();
                        resultStr2.Result = 728;
                        result["Result"] = JsonConvert.SerializeObject(resultStr2);
                        return;
                    }
                }
            }
            string resultValue;
            // Only the id arrays are sent; the parsed path arrays do not reach the delete call.
            // resultValue is returned to the client unchanged.
            resultCode = WebsiteUtility.Instance.DocumentManagement.DeleteAsync(token, fldIds, fileDocIds, true, out resultValue);
            ResultString resultString = new ResultString();
            resultString.Result = resultCode;
            resultString.ResultValue = resultValue;
            result["Result"] = JsonConvert.SerializeObject(resultString);
        }

        #endregion
        #region 复制检查文档、文档夹

        /// <summary>
        /// 复制检查文档、文档夹
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 9:20</time>
        public void CopyCheck(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            //目标文件夹ID
            int targetFolderId = PageHelper.GetFormValue("targetFolderId", 0);
            string fileIds = PageHelper.GetRequestValue("FileIds");
            string folderIds = PageHelper.GetRequestValue("FolderIds");
            ResultInfo resultInfo = new ResultInfo();
            ObjectUtil objectUtil = new ObjectUtil();
            int[] fldIds = new int[] { };
            if (!string.IsNullOrEmpty(folderIds))
            {
                fldIds = objectUtil.IdListStringToList(folderIds, ",").ToArray();
            }
            int[] fileDocIds = new int[] { };
            if (!string.IsNullOrEmpty(fileIds))
            {
                fileDocIds = objectUtil.IdListStringToList(fileIds, ",").ToArray();
            }
            // The three boolean flags are passed as fixed values, and the check code is the only
            // content of the response.
            resultInfo.ResultCode = WebsiteUtility.Instance.DocumentManagement.CopyCheck(token, fldIds, fileDocIds, targetFolderId,
                true, true, false);
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        #endregion

        #region 复制文档和文件夹

        /// <summary>
        /// 复制文档和文件夹
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 10:48</time>
        public void CopyFileAndFolder(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            //目标文件夹ID
            int targetFolderId = PageHelper.GetFormValue("targetFolderId", 0);
            string fileIds = PageHelper.GetRequestValue("FileIds");
            string folderIds = PageHelper.GetRequestValue("FolderIds");
            string filePaths = PageHelper.GetRequestValue("FilePaths");
            string folderPaths = PageHelper.GetRequestValue("FolderPaths");
            // ShareUserId defaults to 0 when absent and is passed to CopyAsync.
            int shareUserId = PageHelper.GetFormValue("ShareUserId", 0);
            ObjectUtil objectUtil = new ObjectUtil();
            int[] fldIds = new int[] { };
            if (!string.IsNullOrEmpty(folderIds))
            {
                fldIds = objectUtil.IdListStringToList(folderIds, ",").ToArray();
            }
            int[] fileDocIds = new int[] { };
            if (!string.IsNullOrEmpty(fileIds))
            {
                fileDocIds = objectUtil.IdListStringToList(fileIds, ",").ToArray();
            }
            string[] fldPaths = new string[] { };
            if (!string.IsNullOrEmpty(folderPaths))
            {
                fldPaths = objectUtil.PathListStringToList(folderPaths, ",").ToArray();
            }
            string[] fileDocPaths = new string[] { };
            if (!string.IsNullOrEmpty(filePaths))
            {
                fileDocPaths = objectUtil.PathListStringToList(filePaths, ",").ToArray();
            }
            string resultValue;
            // The copy uses the same fixed flags as CopyCheck, and resultValue is returned to the
            // client unchanged alongside the code.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.CopyAsync(token, fldIds, fileDocIds,
                targetFolderId, true, true, false, shareUserId, out resultValue);
            ResultString resultString = new ResultString();
            resultString.Result = resultCode;
            resultString.ResultValue = resultValue;
            result["Result"] = JsonConvert.SerializeObject(resultString);
        }

        #endregion

        #region 移动检查文档、文档夹

        /// <summary>
        /// 移动检查文档、文档夹
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 9:20</time>
        public void MoveCheck(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            //目标文件夹ID
            int targetFolderId = PageHelper.GetFormValue("targetFolderId", 0);
            string folderIds = PageHelper.GetRequestValue("FolderIds");
            string fileIds = PageHelper.GetRequestValue("FileIds");
            ResultInfo resultInfo = new ResultInfo();
            ObjectUtil objectUtil = new ObjectUtil();
            int[] fldIds = new int[] { };
            if (!string.IsNullOrEmpty(folderIds))
            {
                fldIds = objectUtil.IdListStringToList(folderIds, ",").ToArray();
            }
            int[] fileIdList = new int[] { };
            if (!string.IsNullOrEmpty(fileIds))
            {
                fileIdList = objectUtil.IdListStringToList(fileIds, ",").ToArray();
            }
            // The move check passes false as its last flag, and its code is returned without any
            // file-state checks.
            resultInfo.ResultCode = WebsiteUtility.Instance.DocumentManagement.MoveCheck(token, fldIds, fileIdList, targetFolderId, false);

            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        #endregion

        #region 移动文档和文档夹

        /// <summary>
        /// 移动文档和文档夹
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 11:33</time>
        public void MoveFileAndFolder(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            //目标文件夹ID
            int targetFolderId = PageHelper.GetFormValue("targetFolderId", 0);
            string folderIds = PageHelper.GetRequestValue("FolderIds");
            string fileIds = PageHelper.GetRequestValue("FileIds");
            string filePaths = PageHelper.GetRequestValue("FilePaths");
            string folderPaths = PageHelper.GetRequestValue("FolderPaths");
            ObjectUtil objectUtil = new ObjectUtil();
            int[] fldIds = new int[] { };
            if (!string.IsNullOrEmpty(folderIds))
            {
                fldIds = objectUtil.IdListStringToList(folderIds, ",").ToArray();
            }
            int[] fileDocIds = new int[] { };
            if (!string.IsNullOrEmpty(fileIds))
            {
                fileDocIds = objectUtil.IdListStringToList(fileIds, ",").ToArray();
            }
            string[] fldPaths = new string[] { };
            if (!string.IsNullOrEmpty(folderPaths))
            {
                fldPaths = objectUtil.PathListStringToList(folderPaths, ",").ToArray();
            }
            string[] fileDocPaths = new string[] { };
            if (!string.IsNullOrEmpty(filePaths))
            {
                fileDocPaths = objectUtil.PathListStringToList(filePaths, ",").ToArray();
            }
            int resultCode;
            //检查所有选定文档状态，文档主要按状态过滤，文件夹不按文件夹状态（目前文件夹及表单）
            List<IEDoc2File> fileList;
            // The raw id string is passed, as in DropFolderAndFiles, and the returned code is
            // replaced later by the move result.
            resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(token, fileIds, out fileList);
            // A locked file stops the move with 724 and one in the Electricity state with 727; the
            // first match in list order decides, and nothing is moved.
            foreach (IEDoc2File file in fileList)
            {
                if (file.FileState == (int)FileState.Lock)
                {
                    ResultString resultStr1 = new ResultString();
                    resultStr1.Result = 724;
                    result["Result"] = JsonConvert.SerializeObject(resultStr1);
                    return;
                }
                if (file.FileState == (int)FileState.Electricity)
                {
                    ResultString resultStr2 = new ResultString();
                    resultStr2.Result = 727;
                    result["Result"] = JsonConvert.SerializeObject(resultStr2);
                    return;
                }
            }
            string resultValue;
            // Only the id arrays are sent, with a fixed false flag; the parsed path arrays are not
            // used.
            resultCode = WebsiteUtility.Instance.DocumentManagement.MoveAsync(token,
                fldIds,
                fileDocIds,
                targetFolderId,
                false,
                out resultValue);
            ResultString resultString = new ResultString();
            resultString.Result = resultCode;
            resultString.ResultValue = resultValue;
            result["Result"] = JsonConvert.SerializeObject(resultString);
        }

        #endregion

        #region 获取允许预览的文档列表

        /// <summary>
        /// 获取允许预览的文档类型列表
        /// </summary>
        /// <param name="result">返回结果，允许预览的文档类型列表</param>
        /// <time>2012/9/19 11:07</time>
        public void GetAllowPreviewFileTypeListString(Dictionary<string, object> result)
        {
            // The token is read but its value is not used.
            PageHelper.GetRequestValue("token");
            string browserPlatform = PageHelper.GetRequestValue("browserPlatform");
            // A missing browserPlatform defaults to browser type 1; non-numeric text makes
            // Convert.ToInt32 throw outside the try block.
            int browserType = string.IsNullOrEmpty(browserPlatform) ? 1 : Convert.ToInt32(browserPlatform);
            StringResultInfo stringResultInfo = new StringResultInfo();
            try
            {
                // The conversion configuration returns the extensions it can preview for that
                // browser type.
                string[] allowPreviewFileTypeList = WebsiteUtility.Instance.ConversionManagement.Configurations().GetAllSupportExts(browserType);
                // A null or empty list leaves Content null and ResultCode at its default, and the
                // dot stripping below is skipped.
                if (allowPreviewFileTypeList != null && allowPreviewFileTypeList.Length > 0)
                {
                    stringResultInfo.Content = string.Join(",", allowPreviewFileTypeList);
                    stringResultInfo.ResultCode = (int)EDoc2ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                //获取白名单失败直接返回支持的文件类型列表
                stringResultInfo.Content = ".dwg,.dxf,.rar,.zip,.xls,.xlsx,.csv,.flv,.htm,.html,.bmp,.jpeg,.jpg,.png,.gif,.jfif,.psd,.tga,.mht,.pdf,.pdf,.ppt,.pptx,.txt,.log,.xml,.tif,.tiff,.avi,.mpeg,.mp3,.3gp,.wma,.wav,.mid,.mp4,.ape,.asf,.mpg,.wmv,.mov,.rm,.rmvb,.doc,.docx,.dot,.dotx,.rtf,.doc,.docx,.dot,.dotx,.rtf,.vsd,.vss,.vst,.vsx,.vtx,.vdw,.vdx,.mpp";
                // The fallback list is still returned when the lookup throws, but with the Failed
                // code and the exception text.
                stringResultInfo.ResultCode = (int)EDoc2ResultCode.Failed;
                stringResultInfo.Message = ex.ToString();
            }
            // Guards the Replace against a null Content.
            if (!string.IsNullOrEmpty(stringResultInfo.Content))
            {
                // Every dot is removed, not only leading ones, so ".pdf,.docx" becomes "pdf,docx".
                stringResultInfo.Content = stringResultInfo.Content.Replace(".", string.Empty);
            }
            result["Result"] = JsonConvert.SerializeObject(stringResultInfo);
        }

        #endregion

        #region 获取文件夹以及子文件夹的内容

        /// <summary>
        /// 获取文件夹以及子文件夹的内容
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <time>2012/9/19 11:32</time>
        public void GetFolderChildren(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int folderId = PageHelper.GetFormValue("folderId", 0);
            int docViewId = PageHelper.GetFormValue("docViewId", 0);
            string argsXml = PageHelper.GetRequestValue("argsXml");
            DocListInfoResult docListInfoResult = new DocListInfoResult();
            IDocListInfo docListInfo;
            // The return code of this call is ignored; success is judged later from the folder
            // lookup.
            WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(token, folderId
                , docViewId, argsXml, out docListInfo);

            // Parse receives the token with the raw list, and its result is sorted before sending.
            DocListInfo docListInfoEntity = DocListInfo.Parse(token, docListInfo);
            //排序
            docListInfoEntity.FoldersInfo = docListInfoEntity.FoldersInfo.OrderBy(d => d.FolderName).ToList();
            // Folders and files are sorted separately by name with the default string comparer.
            docListInfoEntity.FilesInfo = docListInfoEntity.FilesInfo.OrderBy(d => d.FileName).ToList();
            docListInfoResult.DocListInfo = docListInfoEntity;
            IEDoc2Folder folder;
            // This overload passes the token, unlike the token-free lookups in the share checks.
            int resultCodeOfNow = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out folder);
            if (folder == null)
            {
                // A missing folder never reports Success: a non-Success lookup code is passed
                // through, otherwise Failed is used; the sorted children are still included in the
                // response.
                docListInfoResult.ResultCode = resultCodeOfNow != (int)EDoc2ResultCode.Success ? resultCodeOfNow : (int)EDoc2ResultCode.Failed;
                result["Result"] = JsonConvert.SerializeObject(docListInfoResult);
                return;
            }
            BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
            // The current folder is sent both as a full FolderInfo and as separate id and name
            // fields.
            docListInfoResult.CurrentFolder = builderInfoUtil.EDoc2FolderToInfo(folder, null, token);
            docListInfoResult.CurrentFolderId = folderId;
            docListInfoResult.CurrentFolderName = folder.FolderName;
            docListInfoResult.ResultCode = resultCodeOfNow;
            result["Result"] = JsonConvert.SerializeObject(docListInfoResult);
        }

        #endregion

        #region 根据文件夹ID获取文件夹信息

        /// <summary>
        /// 根据文件夹ID获取文件夹信息
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012-9-20</time>
        public void GetFolderById(Dictionary<string, object> result)
        {
            FolderResultInfo folderResultInfo = new FolderResultInfo();
            string token = PageHelper.GetRequestValue("token");
            int folderId = PageHelper.GetFormValue("folderId", 0);
            IEDoc2Folder folder;
            // The response fields are filled only when the folder exists.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out folder);
            // ResultCode is set only when a folder came back; a non-Success lookup with no folder
            // leaves the default code in the response.
            if (folder != null)
            {
                folderResultInfo.ResultCode = resultCode;
                folderResultInfo.FolderCreateOperatorName = folder.FolderCreateOperatorName;
                folderResultInfo.FolderModifyOperatorName = folder.FolderModifyOperatorName;
            }
            // On Success the folder is assumed non-null; FolderToResultInfo then rebuilds the
            // result while the operator names set above may be replaced.
            if (resultCode == (int)EDoc2ResultCode.Success)
            {
                BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
                try
                {
                    folderResultInfo = builderInfoUtil.FolderToResultInfo(folder, folderResultInfo, token);
                    //处理收藏
                    int userId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
                    if (userId > 0)
                    {
                        MelvoZa.Data.DataEntities.DmsFavoriteDataEntity dmsFavorDataEntity;
                        WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.GetFavorFolderNodeByData(userId, folder.FolderId.ToString(), out dmsFavorDataEntity);
                        // The favorite id is reported only when the favorite entry has FvType 4.
                        if (dmsFavorDataEntity != null && dmsFavorDataEntity.FvType == 4)
                        {
                            folderResultInfo.FavoriteId = dmsFavorDataEntity.FvId;
                        }
                        // A user id of zero or less reports no favorite and Success, but the
                        // finally block overwrites both ResultCode assignments with the lookup
                        // code.
                        folderResultInfo.ResultCode = resultCode;
                    }
                    else
                    {
                        // Reached when no user identity is found for the token.
                        folderResultInfo.FavoriteId = 0;
                        folderResultInfo.ResultCode = (int)EDoc2ResultCode.Success;
                    }
                }
                catch (Exception ex)
                {
                    folderResultInfo.Message = ex.ToString();
                }
                finally
                {
                    // The finally block makes the lookup code the final ResultCode even after an
                    // exception, whose text stays in Message.
                    folderResultInfo.ResultCode = resultCode;
                }
            }
            result["Result"] = JsonConvert.SerializeObject(folderResultInfo);
        }

        #endregion

        #region 通过文件夹路径获取文件夹和文件的文件夹信息

        /// <summary>
        /// 通过文件夹路径获取文件夹和文件的文件夹信息
        /// </summary>
        /// <param name="result"></param>
        /// <time>2013/03/05 10:05</time>
        public void GetFolderByServerPath(Dictionary<string, object> result)
        {
            FolderResultInfo resultInfo = new FolderResultInfo();
            string token = PageHelper.GetRequestValue("token");
            string serverPath = PageHelper.GetRequestValue("serverPath");

            // A blank or whitespace-only path returns an empty FolderResultInfo without calling
            // the service.
            if (string.IsNullOrWhiteSpace(serverPath))
            {
                result["Result"] = JsonConvert.SerializeObject(resultInfo);
                return;
            }

            int folderId = 0;
            // The path is resolved by folder names; only the id and the code are returned, not the
            // folder details.
            resultInfo.ResultCode = WebsiteUtility.Instance.DocumentManagement.GetFolderByNamePath(token, serverPath, out folderId);
            resultInfo.FolderId = folderId;

            result["Result"] = JsonConvert.SerializeObject(resultInfo);
            return;
        }

        #endregion

        #region 根据定制类型获取对应的URL
        /// <summary>
        /// 根据定制类型获取对应的URL
        /// </summary>
        /// <param name="result"></param>
        /// <time>2013/03/12/ 17:05</time>
        public void GetCustomOperationUrl(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int eId = PageHelper.GetFormValue("entityId", 0);
            int eType = PageHelper.GetFormValue("entityType", 0);
            EDoc2ISOInfo dmsUBODataEntity = new EDoc2ISOInfo();
            string url = "";
            bool isProcess = false;
            // The URL and the process flag come back as out values from the service.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetCustomOperationUrl(token, eId, eType, out url, out isProcess);
            // On failure the response is an empty entity; the result code itself is not part of
            // the response.
            if (resultCode == (int)EDoc2ResultCode.Success)
            {
                dmsUBODataEntity.URL = url;
                dmsUBODataEntity.IsProcess = isProcess;
            }
            // The response type has URL and IsProcess but no result code, so the caller can detect
            // failure only by an empty URL.
            result["Result"] = JsonConvert.SerializeObject(dmsUBODataEntity);
        }
        #endregion

        #region 根据文档ID集合获取文档详细信息

        /// <summary>
        /// 根据文档ID集合获取文档详细信息
        /// </summary>
        /// <param name="result"></param>
        /// <time>2012-10-10</time>
        public void GetFilesByIds(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string fileIds = PageHelper.GetRequestValue("fileIds");
            ObjectUtil objectUtil = new ObjectUtil();
            List<int> docIds = new List<int>();
            if (!string.IsNullOrEmpty(fileIds))
            {
                // An empty fileIds string leaves an empty list, which is still passed to the
                // service.
                docIds = objectUtil.IdListStringToList(fileIds, ",");
            }
            FileListResultInfo fileListResultInfo = new FileListResultInfo();
            List<IEDoc2File> edoc2FileList;
            // The file objects are requested with the caller's token.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFilesByIds(
                token, docIds, out edoc2FileList);
            fileListResultInfo.ResultCode = resultCode;
            // FileList is filled only on Success; other codes return the code alone.
            if (resultCode == (int)EDoc2ResultCode.Success)
            {
                BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
                fileListResultInfo.FileList = edoc2FileList.
                    Select(f => builderInfoUtil.EDoc2FileToInfo(f, null, token)).ToList();
            }
            result["Result"] = JsonConvert.SerializeObject(fileListResultInfo);
        }

        #endregion

        #region 查询分享文档夹不包含表单文档夹

        /// <summary>
        /// 查询分享文档夹不包含表单文档夹
        /// </summary>
        /// <param name="result"></param>
        /// <time>2013/10/29 08:15</time>
        public void GetChildFolderListNoSpecial(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int shareId = PageHelper.GetFormValue("shareId", 0);
            int folderId = PageHelper.GetFormValue("folderId", 0);
            bool showForm = Convert.ToBoolean(PageHelper.GetRequestValue("showForm"));
            // A positive shareId triggers the same share-path check as in
            // GetDocumentListWithOutFormFolderPager.
            if (shareId > 0)
            {
                EDoc2Share share = null;
                WebsiteUtility.Instance.ShareManagement.GetShareById(token, shareId, out share);
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
                // The folder matches when a share entry with EntryType 1 is one of its
                // backslash-separated path segments, so subfolders of a shared folder also
                // qualify.
                if (share != null && folder != null && share.EDoc2ShareDocList.Any(d => d.EntryType == 1 && folder.FolderPath.Split('\\').Contains(d.EntryId.ToString())))
                {
                    int userId = share.UserId;
                    // Impersonation here passes an empty host and does not test SecretEdition, and
                    // no undo step follows in this method.
                    WebsiteUtility.Instance.OrgnizationManagement.Impersonate(userId, "", ImpersonateHelper.GetAccessToken(), out token);
                }
            }
            List<EDoc2FolderInfo> edoc2FolderInfos;
            FolderListResultInfo resultInfo = new FolderListResultInfo();
            resultInfo.ResultCode = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(token, folderId, out edoc2FolderInfos);
            BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
            // With showForm true every child folder is returned; otherwise folders of type FORM
            // and WORKFLOW are removed before conversion.
            var folderInfos = edoc2FolderInfos.Where(folder => (showForm || (folder.FolderType != (int)FolderType.FORM && folder.FolderType != (int)FolderType.WORKFLOW)))
                .Select(folder => builderInfoUtil.EDoc2FolderInfoToInfo(folder)).ToList();
            resultInfo.FolderList = folderInfos;
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        #endregion
        #region 获取子文件列表
        /// <summary>
        /// 获取子文件列表
        /// </summary>
        /// <param name="result"></param>
        /// <time>2013/10/29 11:06</time>
        public void GetChildFileListNoSpecial(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int shareId = PageHelper.GetFormValue("shareId", 0);
            int folderId = PageHelper.GetFormValue("folderId", 0);
            // showForm goes through Convert.ToBoolean, so a missing value gives false and text
            // other than true or false throws.
            bool showForm = Convert.ToBoolean(PageHelper.GetRequestValue("showForm"));
            if (shareId > 0)
            {
                EDoc2Share share = null;
                WebsiteUtility.Instance.ShareManagement.GetShareById(token, shareId, out share);
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
                if (share != null && folder != null && share.EDoc2ShareDocList.Any(d => d.EntryType == 1 && folder.FolderPath.Split('\\').Contains(d.EntryId.ToString())))
                {
                    int userId = share.UserId;
                    // Same impersonation as for child folders: empty host, no SecretEdition test
                    // and no undo in this method.
                    WebsiteUtility.Instance.OrgnizationManagement.Impersonate(userId, "", ImpersonateHelper.GetAccessToken(), out token);
                }
            }
            List<IEDoc2File> edoc2Files;
            FileListResultInfo resultInfo = new FileListResultInfo();
            resultInfo.ResultCode = WebsiteUtility.Instance.DocumentManagement.GetChildFileList(token, folderId, out edoc2Files);
            BuilderInfoUtil builderInfoUtil = new BuilderInfoUtil();
            // Unless showForm is true, files whose FileType equals 16 are left out of the list.
            var fileInfos = edoc2Files.Where(file => (showForm || file.FileType != 16))
                .Select(file => builderInfoUtil.EDoc2FileToInfo(file, null, token)).ToList();
            resultInfo.FileList = fileInfos;
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }
        #endregion
        #region 搜索文件名称
        /// <summary>
        /// 搜索文件名称
        /// </summary>
        /// <param name="result"></param>
        /// <time>2013/11/05 12:24</time>
        public void SearchFileName(Dictionary<string, object> result)
        {
            //获取用户token
            string token = (string)Context.Request.Form["token"];
            //文件名，搜索的关键字
            string param = (string)Context.Request.Form["param"];
            //关键字
            string keyWord = (string)Context.Request.Form["keyWord"];
            // The vdlang form value is passed on as the last argument to AutoCompleteSearch.
            string log = (string)Context.Request.Form["vdlang"];
            //返回匹配关键字的前后标签
            string tagPRE = (string)Context.Request.Form["HighLight_PRE_Tags"];
            string tagPOST = (string)Context.Request.Form["HighLight_POSTS_Tags"];

            //获取匹配的列表
            string json = WebsiteUtility.Instance.SearchManagement.AutoCompleteSearch(token, param, keyWord, tagPRE, tagPOST, log);
            // The service already returns JSON text, so it is stored as is rather than passed
            // through JsonConvert like the other handlers.
            result["Result"] = json;
        }
        #endregion
    }
}
