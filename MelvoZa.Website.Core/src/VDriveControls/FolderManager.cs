/*
 * Handles folder requests: renaming with a check against sibling names, creating folders (one
 * variant also setting a version strategy on the new folder), reporting size and child counts, and
 * resolving a folder's path. The request handlers read their inputs through PageHelper, call
 * WebsiteUtility.Instance.DocumentManagement, and write their outcome into the caller's dictionary
 * under "Result". Three of them write a JSON-serialized result object there, while
 * GetFolderPathById writes the plain path string. Rename instead takes its arguments directly and
 * returns a ResultInfo. Result code 1 marks a caught exception; Rename sets 806 itself for a name
 * clash, and the create handlers answer 806 from CreateFolder by fetching the folder of that name.
 */
using MelvoZa.Document;
using MelvoZa.Package.Log;
using MelvoZa.Website.Core.Model.VDriveModels;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using MelvoZa.Website.Core.Utils.VDriveUtils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.VDriveControls
{
    /// <summary>
    /// 文件柜文件管理类
    /// </summary>
    public class FolderManager : RichClientControl
    {
        /// <summary>
        /// 重命名文件夹
        /// </summary>
        /// <param name="token"></param>
        /// <param name="folderId"></param>
        /// <param name="newFolderName"></param>
        /// <returns></returns>
        public ResultInfo Rename(string token, int folderId, string newFolderName)
        {
            var resultInfo = new ResultInfo();
            resultInfo.Message = string.Empty;

            // Starts at 1, so a failure before any call assigns it still reports an error code.
            var resultCode = 1;

            try
            {
                IEDoc2Folder folder;
                // If the lookup fails, the sibling-name check is skipped and the rename call below
                // still runs; its code then replaces the lookup's.
                resultCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out folder);
                if (resultCode == 0)
                {
                    int parentId = folder.ParentFolderId;
                    // The comparison ignores case, so renaming "Docs" to "docs" skips the sibling
                    // check and goes straight to RenameFolder. A null newFolderName throws here
                    // and ends with code 1.
                    if (newFolderName.ToLower() != folder.FolderName.ToLower())
                    {
                        bool isExists = false;
                        // Only the out flag is used; the call's own return code is ignored.
                        WebsiteUtility.Instance.DocumentManagement.ExistsFolder(token, parentId, newFolderName, out isExists);
                        if (isExists)
                        {
                            resultCode = 806;
                            // The finally block still runs after this return and writes 806 into
                            // the same object, so the caller sees ResultCode 806 with an empty
                            // Message.
                            return resultInfo;
                        }
                    }
                }
                resultCode = WebsiteUtility.Instance.DocumentManagement.RenameFolder(token, folderId, newFolderName);
            }
            catch (Exception ex)
            {
                resultCode = 1;
                resultInfo.Message = ex.ToString();
            }
            finally
            {
                // Runs on every path, including the early return and the catch, so ResultCode
                // always reflects the last value assigned to resultCode.
                resultInfo.ResultCode = resultCode;
            }

            return resultInfo;
        }

        /// <summary>
        /// 新增文件柜
        /// </summary>
        /// <param name="result"></param>
        /// <remarks>
        /// 异步接受token:确定用户，name:文件夹名称，parentFolderId:父级文件夹ID(默认为根结文件柜)，code:文件夹编码，remark:备注
        /// </remarks>
        public void CreateFolder(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("Token");
            var folderName = PageHelper.GetRequestValue("Name");
            var parentFolderid = PageHelper.GetFormValue("ParentFolderId", 0);
            var code = PageHelper.GetRequestValue("Code");
            // These conversions run before the try block, so an exception from them is not caught
            // here and no "Result" entry is written.
            long folderMaxSize = Convert.ToInt64(PageHelper.GetRequestValue("FolderMaxSize"));
            long fileMaxSize = Convert.ToInt64(PageHelper.GetRequestValue("FileMaxSize"));
            long alertSize = Convert.ToInt64(PageHelper.GetRequestValue("AlertSize"));
            var strongholdExt = PageHelper.GetRequestValue("ForbiddenExts");
            int securityLevelId = PageHelper.GetFormValue("SecurityLevelId", 0);
            var remark = PageHelper.GetRequestValue("Remark");

            var resultInfo = new FolderResultInfo();
            var builder = new BuilderInfoUtil();
            resultInfo.Message = string.Empty;

            var resultCode = 1;

            try
            {
                IEDoc2Folder newFolder;
                // Optional text inputs are turned from null or empty into string.Empty, and
                // negative sizes or levels are clamped to 0. For example, FolderMaxSize -5 is sent
                // as 0, while 1024 is passed unchanged.
                resultCode = WebsiteUtility.Instance.DocumentManagement.CreateFolder(token, parentFolderid, folderName, string.IsNullOrEmpty(code) ? string.Empty : code, folderMaxSize <= 0 ? 0 : folderMaxSize, fileMaxSize <= 0 ? 0 : fileMaxSize, alertSize <= 0 ? 0 : alertSize, string.IsNullOrEmpty(remark) ? string.Empty : remark, string.IsNullOrEmpty(strongholdExt) ? string.Empty : strongholdExt, securityLevelId <= 0 ? 0 : securityLevelId, out newFolder, "");
                if (resultCode == 0)
                {
                    // On success the reply is rebuilt from the created folder, replacing the empty
                    // FolderResultInfo made above.
                    resultInfo = builder.FolderToResultInfo(newFolder, null, token);
                }
                else if (resultCode == 806)
                {
                    // For 806 the existing folder with this name under the same parent is fetched
                    // and returned. ResultCode stays 806, so the client can tell it was not newly
                    // created. If nothing is found, the empty result object is kept.
                    WebsiteUtility.Instance.DocumentManagement.GetFolderByName(token, parentFolderid, folderName, ref newFolder);
                    if (newFolder != null)
                    {
                        resultInfo = builder.FolderToResultInfo(newFolder, null, token);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, while the reply carries the full exception
                // text.
                LogManager.Error(string.Empty, ex.Message, null);
                resultCode = 1;
                resultInfo.Message = ex.ToString();
            }
            finally
            {
                resultInfo.ResultCode = resultCode;
            }
            // The object is serialized after finally has set ResultCode, so the JSON always
            // includes the final code.
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 新增隐藏文件柜
        /// </summary>
        /// <param name="result"></param>
        /// <remarks>
        /// 异步接受token:确定用户，name:文件夹名称，parentFolderId:父级文件夹ID(默认为根结文件柜)，code:文件夹编码，remark:备注
        /// </remarks>
        public void CreateHideFolder(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("Token");
            var folderName = PageHelper.GetRequestValue("Name");
            var parentFolderId = PageHelper.GetFormValue("ParentFolderId", 0);
            var code = PageHelper.GetRequestValue("Code");
            long folderMaxSize = Convert.ToInt64(PageHelper.GetRequestValue("FolderMaxSize"));
            long fileMaxSize = Convert.ToInt64(PageHelper.GetRequestValue("FileMaxSize"));
            long alertSize = Convert.ToInt64(PageHelper.GetRequestValue("AlertSize"));
            var strongholdExt = PageHelper.GetRequestValue("ForbiddenExts");
            int securityLevelId = PageHelper.GetFormValue("SecurityLevelId", 0);
            var remark = PageHelper.GetRequestValue("Remark");

            var resultInfo = new FolderResultInfo();
            var builder = new BuilderInfoUtil();
            resultInfo.Message = string.Empty;

            var resultCode = 1;

            try
            {
                IEDoc2Folder newFolder;
                // These creation arguments match CreateFolder. The only difference from it is the
                // version strategy applied after a successful create.
                resultCode = WebsiteUtility.Instance.DocumentManagement.CreateFolder(token, parentFolderId, folderName, string.IsNullOrEmpty(code) ? string.Empty : code, folderMaxSize <= 0 ? 0 : folderMaxSize, fileMaxSize <= 0 ? 0 : fileMaxSize, alertSize <= 0 ? 0 : alertSize, string.IsNullOrEmpty(remark) ? string.Empty : remark, string.IsNullOrEmpty(strongholdExt) ? string.Empty : strongholdExt, securityLevelId <= 0 ? 0 : securityLevelId, out newFolder, "");
                if (resultCode == 0)
                {
                    // This must come before SetVersionStrategy, which takes the new folder's id
                    // from resultInfo.FolderId.
                    resultInfo = builder.FolderToResultInfo(newFolder, null, token);
                    var isOwn = false;
                    var versionCount = 1;
                    var versionDays = -1;
                    var versionSize = -1;
                    var isOpenIncrementFile = false;
                    bool isSymbolicUpdate = false;
                    bool isDocDocxConvertHtml = false;
                    bool isZipFileRecursion = false;
                    bool isRarFileRecursion = false;
                    bool isZipSaveFile = false;
                    bool isRarSaveFile = false;
                    // The form value defaults to 1 when absent and is passed straight through as
                    // the overlay strategy.
                    var overlayStrategy = PageHelper.GetFormValue("overlayStrategy", 1);
                    bool isDocxConvertPdf = false;
                    // The folder's own strategy in this program's form (needApprove, versionType, main and sub version counts,
                    // meta versions, check-out, four auto-deletes and publishes, overlay, sub versions): versionCount major
                    // versions, the overlay strategy asked for; the days, size, increment, conversion and archive options
                    // have no place in it.
                    WebsiteUtility.Instance.EDoc2FolderManagement.SetVersionStrategy(token, resultInfo.FolderId, false, (int)MELVOZA_VERSIONTYPE.MAJORVERSION, versionCount, -1, false, false, false, false, false, false, overlayStrategy, false);
                }
                else if (resultCode == 806)
                {
                    // As in CreateFolder, an 806 returns the existing same-named folder and
                    // applies no version strategy to it.
                    WebsiteUtility.Instance.DocumentManagement.GetFolderByName(token, parentFolderId, folderName, ref newFolder);
                    if (newFolder != null)
                    {
                        resultInfo = builder.FolderToResultInfo(newFolder, null, token);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(string.Empty, ex.Message, null);
                resultCode = 1;
                resultInfo.Message = ex.ToString();
            }
            finally
            {
                resultInfo.ResultCode = resultCode;
            }
            // ResultCode reports only the creation call, because the return value of
            // SetVersionStrategy is not kept.
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 获取文件总大小及总文件数和总目录数
        /// </summary>
        /// <param name="result"></param>
        /// <remarks>
        /// 异步接受token:确定用户，folderId:目标文件夹ID
        /// </remarks>
        public void GetFolderSizeChildCount(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("Token");
            var folderId = PageHelper.GetFormValue("FolderId", 0);
            var resultInfo = new FolderSizeChildResultInfo();
            IFolderSizeChildCacheEntity entity;
            // Unlike the other handlers, this one starts at 0 and leaves Message unset unless an
            // exception occurs.
            var resultCode = 0;
            try
            {
                // A FolderId of 0 (also the default when absent) selects
                // GetDeleteFolderSizeChildCount, which takes the token rather than a folder id.
                // Any other id goes to GetFolderSizeChildCount without the token.
                if (folderId == 0)
                {
                    resultCode = WebsiteUtility.Instance.DocumentManagement.GetDeleteFolderSizeChildCount(token, out entity);
                }
                else
                {
                    resultCode = WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(folderId, out entity, false);
                }

                resultInfo.ResultCode = resultCode;
                // The totals are copied whatever the result code is. An exception while reading
                // entity is caught below and reported as code 1.
                resultInfo.FolderSize = entity.FolderSize;
                resultInfo.ChildFiles = entity.ChildFiles;
                resultInfo.ChildFolders = entity.ChildFolders;
                resultInfo.ChildFileCurr = entity.ChildFileCurr;
                resultInfo.ChildFolderCurr = entity.ChildFolderCurr;
            }
            catch (Exception ex)
            {
                resultInfo.ResultCode = 1;
                // The reply carries the message and stack trace separated by a CRLF, and nothing
                // is logged.
                resultInfo.Message = ex.Message + "\r\n" + ex.StackTrace;
            }
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }


        /// <summary>
        /// 根据文件夹ID获取路径
        /// </summary>
        /// <param name="result"></param>
        /// <remarks>
        /// 异步接受folderId:目标文件夹ID
        /// </remarks>
        public void GetFolderPathById(Dictionary<string, object> result)
        {
            var folderId = PageHelper.GetFormValue("FolderId", 0);
            // No token is read and there is no try block, so an exception from this call leaves
            // the method without writing "Result".
            string folderPath = WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(folderId);
            // The path is stored as a plain string, not as JSON like the other handlers' replies.
            result["Result"] = folderPath;
        }
    }
}
