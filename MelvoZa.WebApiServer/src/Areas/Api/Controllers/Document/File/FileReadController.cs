/*
 * Exposes document-file read and maintenance actions that pass the caller's token to
 * WebsiteUtility.Instance.DocumentManagement and EDoc2FileManagement, then map the returned
 * IEDoc2File and IEDoc2FileVer objects into EDocFileInfo and EDocFileVerInfo models. The public
 * paged actions take page size and number from DocWhereInfo or from the arguments and call a
 * private paging helper. They then fill user names, a current/latest version string, a modified
 * time and a display size on each row. Where a service code is checked, 0 means success, and on
 * other codes the actions return a blank model or an empty list instead of throwing. The Convert
 * overloads and DisposeFileSize are shared by all lookups.
 */
using MelvoZa.WebApiServer.Areas.Api.Models.Document;
using MelvoZa.Website;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dto = MelvoZa.Dto;
using Api = MelvoZa.Api;
using Microsoft.AspNetCore.Mvc;
using MelvoZa.Document;
using System.Web;
using MelvoZa.WebApiServer.Common;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Document.File
{
    [Area("Api")]
    public class FileReadController : Controller
    {
        #region 文件增删改查
        /// <summary>
        /// 获取文件夹下的所有文件
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="folderId">用于查询的夹夹ID</param>
        /// <returns>List[EDocFileInfo]</returns>
        public List<EDocFileInfo> GetChildFileListByFolderId(string token, int folderId)
        {

            // Stays empty when the service returns a non-zero code, so callers get an empty list
            // rather than null on failure.
            List<EDocFileInfo> list = new List<EDocFileInfo>();
            //执行服务
            List<IEDoc2File> iChildFiles;
            int result = WebsiteUtility.Instance.DocumentManagement.GetChildFileList(token, folderId, out iChildFiles);
            if (result == 0)
                list = Convert(null, iChildFiles.Where(x => x.FileType == 2).ToList());
            return list;
        }
        /// <summary>
        /// 根据文件夹获取分页的文件信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="folderId">文件夹ID</param>
        /// <param name="pageSize">每页数据数</param>
        /// <param name="pageNum">代表第几页</param>
        /// <param name="whereInfo">分页及文件类型筛选条件</param>
        /// <param name="sortField">排序属性</param>
        /// <param name="sortDesc">排序方向 1 从大到小，0 从小到大</param>
        /// <returns></returns>
        [HttpPost]
        public Dto.Org.PageResult<List<EDocFileInfo>> GetChildFileListPageByFolderId(string token, int folderId, int pageSize, int pageNum, DocWhereInfo whereInfo, string sortField, bool sortDesc)
        {
            // A positive whereInfo.Size or Index overrides pageSize or pageNum: Size 0 with
            // pageSize 20 pages by 20, while Size 50 pages by 50. whereInfo must be non-null
            // because its members are read here.
            var resultData = GetChildFileListPageByFolderId(token, folderId, whereInfo.Size <= 0 ? pageSize : whereInfo.Size, whereInfo.Index <= 0 ? pageNum : whereInfo.Index, sortField, sortDesc, whereInfo.OnlyShowFileType);
            var onlyShowFileType = whereInfo.OnlyShowFileType;
            var noneShowFileType = whereInfo.NoneShowFileType;
            // The exclusion filter applies only when no include filter was given, because the
            // include filter was already sent to the service.
            if (string.IsNullOrEmpty(onlyShowFileType) && !string.IsNullOrEmpty(noneShowFileType))
            {
                //客户端需要
                string[] noneShowFileTypes = noneShowFileType.Split(',');
                // Matching is exact and case-sensitive against FileExtName, with no trimming:
                // "docx, pdf" yields " pdf", which never matches. Filtering runs after paging, so
                // a page may hold fewer than pageSize rows while Total still counts the removed
                // files.
                resultData.Info = resultData.Info.Where(fileInfo => !noneShowFileTypes.Contains(fileInfo.FileExtName)).ToList();
            }
            // Rows are enriched only when the service reported at least one record.
            if (resultData.Total > 0)
            {
                for (int i = 0; i < resultData.Info.Count; i++)
                {
                    // Each row costs two user lookups, one for the creator and one for the last
                    // modifier.
                    resultData.Info[i].CreateUserName = WebUtilities.UserService.GetBasicInfo(resultData.Info[i].FileCreateOperator).Name;
                    resultData.Info[i].ModifyUserName = WebUtilities.UserService.GetBasicInfo(resultData.Info[i].FileModifyOperator).Name;
                    // Joins the current and latest version strings, e.g. "1.0" and "1.2" give
                    // "1.0/1.2"; the current part already falls back to the latest version in
                    // Convert when the file has no current version id.
                    resultData.Info[i].NowOrNewVersions = resultData.Info[i].FileCurVerNumStr + "/" + resultData.Info[i].FileLastVerNumStr;
                    // Copies text that Convert already formatted, so the value keeps the
                    // yyyy-MM-dd HH:mm:ss form.
                    resultData.Info[i].ModifyDateTime = resultData.Info[i].FileModifyTime;
                    // Recomputes the display size from the latest version size, overwriting the
                    // value Convert derived from the current version size.
                    resultData.Info[i].ShowFileSize = DisposeFileSize(resultData.Info[i].FileLastSize);//处理文件大小

                }
            }
            return resultData;

        }
        /// <summary>
        /// 根据文件夹和文件信息 ，模糊搜索分页文件信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="folderId">文件夹Id</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="recursive">是否递归【1：是，0：否】</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="pageNum">代表第几页</param>
        /// <param name="whereInfo">分页及文件类型筛选条件</param>
        /// <returns></returns>
        [HttpPost]
        public Dto.Org.PageResult<List<EDocFileInfo>> GetChildFileListPageByFolderIdAndFileName(string token, int folderId, string fileName, bool recursive, int pageSize, int pageNum, DocWhereInfo whereInfo)
        {
            // Both filters are read before the search, so whereInfo must be non-null.
            var onlyShowFileType = whereInfo.OnlyShowFileType;
            var noneShowFileType = whereInfo.NoneShowFileType;
            // The name is URL-decoded before the search, so "a%20b" searches for "a b"; page size
            // and number follow the same whereInfo override rule as the folder listing.
            var resultData = this.GetChildFileListPageByFolderIdAndFileName(token, folderId, HttpUtility.UrlDecode(fileName), recursive, whereInfo.Size <= 0 ? pageSize : whereInfo.Size, whereInfo.Index <= 0 ? pageNum : whereInfo.Index, onlyShowFileType, noneShowFileType);
            // PageCount holds the requested page number set by the helper, not a count of pages,
            // so this guard passes on any successful call with a positive page number; with no
            // rows the loop runs zero times.
            if (resultData.PageCount > 0)
            {
                for (int i = 0; i < resultData.Info.Count; i++)
                {
                    resultData.Info[i].CreateUserName = WebUtilities.UserService.GetBasicInfo(resultData.Info[i].FileCreateOperator).Name;
                    resultData.Info[i].ModifyUserName = WebUtilities.UserService.GetBasicInfo(resultData.Info[i].FileModifyOperator).Name;
                    resultData.Info[i].NowOrNewVersions = resultData.Info[i].FileCurVerNumStr + "/" + resultData.Info[i].FileLastVerNumStr;
                    resultData.Info[i].ModifyDateTime = resultData.Info[i].FileModifyTime;

                    // Replaces ShowFileSize with the latest version size, the same way as the
                    // folder listing.
                    resultData.Info[i].ShowFileSize = DisposeFileSize(resultData.Info[i].FileLastSize);//处理文件大小

                }
            }
            return resultData;
        }
        /// <summary>
        /// 通过文件Id获得文件信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="fileId">文件Id</param>
        /// <returns></returns>
        public EDocFileInfo GetFileInfoByFileId(string token, int fileId)
        {
            //执行服务
            EDocFileInfo info = new EDocFileInfo();
            IEDoc2File result;
            // On a non-zero code the caller receives a blank EDocFileInfo, never null.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out result);
            if (resultCode == 0)
            {
                info = Convert(result);
            }
            return info;
        }
        /// <summary>
        /// 根据文件ID获取文档信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="fileId">文件ID</param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult GetFileInfoByFileIdToJson(string token, int fileId)
        {
            //执行服务
            EDocFileInfo info = new EDocFileInfo();
            IEDoc2File result;
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out result);
            if (resultCode == 0)
            {
                info = Convert(result);
                if (info != null)
                {
                    SecLevel iSecLevel;
                    // Resolves the display name of the file's security level from SecurityLevelId;
                    // a null name becomes an empty string below.
                    WebsiteUtility.Instance.DocumentManagement.GetSecLevelById("", info.SecurityLevelId, out iSecLevel);
                    info.SecurityLevelName = iSecLevel.SecLevelName ?? "";
                }
            }
            // On failure the blank model is still serialized, so clients must inspect its fields
            // rather than expect an error status.
            return Json(info);
        }

        /// <summary>
        /// Formats a byte count with binary units and two decimals: 500 gives "500Byte", 1536 gives
        /// "1.50KB", 5242880 gives "5.00MB" and 1073741824 gives "1.00GB". Negative values fall
        /// into the first branch.
        /// </summary>
        private string DisposeFileSize(long fileLastSize)
        {
            var fileSize = string.Empty;
            if (fileLastSize < 1024)//print out "Bytes"
            {
                fileSize = fileLastSize + "Byte";
            }
            else if (fileLastSize >= 1024 && fileLastSize < 1024 * 1024)
            {
                //print out "KB"
                fileSize = ((double)fileLastSize / 1024).ToString("0.00") + "KB";
            }
            else if (fileLastSize >= 1024 * 1024 && fileLastSize < 1024 * 1024 * 1024)
            {
                //print out "MB"
                fileSize = ((double)fileLastSize / 1024 / 1024).ToString("0.00") + "MB";
            }
            else if (fileLastSize >= 1024 * 1024 * 1024)
            {
                //print out "GB"
                fileSize = ((double)fileLastSize / 1024 / 1024 / 1024).ToString("0.00") + "GB";
            }
            return fileSize;
        }
        /// <summary>
        /// 根据文件Id字符串，获得文件信息集合（用“,”将文件Id分开）
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="fileIds">文件Id</param>
        /// <returns></returns>
        public List<EDocFileInfo> GetFileInfosByFileIds(string token, string fileIds)
        {
            // A null or empty id string returns null, not an empty list.
            if (!string.IsNullOrEmpty(fileIds))
            {
                List<EDocFileInfo> infos = new List<EDocFileInfo>();
                string[] fileIdss = fileIds.Split(',');
                foreach (var item in fileIdss)
                {
                    int fileId;
                    // Non-numeric parts are skipped silently: "3,x,5" looks up only 3 and 5.
                    if (int.TryParse(item, out fileId))
                    {
                        // Each id costs one service call. An id the service rejects still adds a
                        // blank EDocFileInfo, so the result count equals the number of numeric
                        // parts.
                        infos.Add(this.GetFileInfoByFileId(token, fileId));
                    }
                }
                return infos;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 文件下载操作
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="fileIds">文件Id集合（用“,”进行分割）</param>
        /// <param name="isMulti">是否是多文件下载</param>
        /// <returns>空字符串</returns>
        [HttpGet]
        public string DownloadFile(string token, string fileIds, bool isMulti)
        {
            return "";
        }

        /// <summary>
        /// 文件改名
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="fileId">需要文件改名的文件Id</param>
        /// <param name="newFileName">修改的文件名（要带扩展名）</param>
        /// <param name="newRemark">当前项名称</param>
        /// <returns>成功返回0，失败返回大于0的数</returns>
        [HttpGet]
        public int ChanageFileName(string token, int fileId, string newFileName, string newRemark)
        {
            int resultCode = 1;
            if (string.IsNullOrEmpty(newFileName))
            {
                resultCode = 0;
            }
            else
            {
                // A name without a dot gets the source file's extension appended as stored.
                if (newFileName.IndexOf('.') < 0)
                {
                    IEDoc2File iSrcFile;
                    resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out iSrcFile);
                    // If the lookup yields no file, the name goes to RenameFile unchanged.
                    if (iSrcFile != null)
                    {
                        newFileName = newFileName + iSrcFile.FileExtName;
                    }
                }

                // The RenameFile code is returned directly, so 0 means success as documented
                // above.
                return WebsiteUtility.Instance.DocumentManagement.RenameFile(token, fileId, newFileName, newRemark);
            }
            return resultCode;
        }

        /// <summary>
        /// 文件集合删除操作
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="intoRecycleBin">是否放入回收站</param>
        /// <param name="fileIds">文件Id集合（用“，”分割）</param>
        /// <returns>成功返回0，失败返回大于0的数</returns>
        [HttpGet]
        public int DeleteFileList(string token, bool intoRecycleBin, string fileIds)
        {
            // Empty input returns 1, a failure code, without calling the service.
            if (string.IsNullOrEmpty(fileIds))
                return 1;
            string[] fileIds2 = fileIds.Split(',');
            int[] files = new int[fileIds2.Length];
            for (int i = 0; i < fileIds2.Length; i++)
            {
                // int.Parse throws FormatException on any non-numeric part, such as the empty
                // middle of "1,,2". GetFileInfosByFileIds skips such parts instead.
                files[i] = int.Parse(fileIds2[i]);
            }
            // An empty folder id array is passed, so only the listed files are targeted, and
            // intoRecycleBin is forwarded as given.
            return WebsiteUtility.Instance.DocumentManagement.Delete(token, new int[0], files, intoRecycleBin, false, false, "");
        }
        #endregion

        #region 文件版本增删改查
        /// <summary>
        /// 获取文件的所有版本信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="fileId">文件Id</param>
        /// <returns>返回Info实体集合信息，List[EDocFileVerInfo]</returns>
        [HttpPost]
        public List<EDocFileVerInfo> GetFileVerListByFileId(string token, int fileId)
        {
            IEDoc2File iDoc = null;
            List<IEDoc2FileVer> iFileVers = null;
            List<EDocFileVerInfo> lstInfo = new List<EDocFileVerInfo>();
            //执行服务
            int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out iDoc);
            // Versions are read by the FileId of the resolved file, so an id the service rejects
            // yields an empty list.
            if (resultCode == 0 && iDoc != null)
            {
                WebsiteUtility.Instance.EDoc2FileManagement.GetAllFileVersion(iDoc.FileId, out iFileVers);
                foreach (var item in iFileVers)
                {
                    EDocFileVerInfo info = this.Convert(item);
                    lstInfo.Add(info);
                }
            }
            // Sorted by version id, highest first.
            return lstInfo.OrderByDescending(s => s.FileCurVerId).ToList();

        }

        #endregion
        #region 私有方法
        /// <summary>
        /// Appends converted files to list when one is given, otherwise to a new list; a null or
        /// empty sList leaves the list unchanged.
        /// </summary>
        private List<EDocFileInfo> Convert(List<EDocFileInfo> list, List<IEDoc2File> sList)
        {
            List<EDocFileInfo> fileInfos = list ?? new List<EDocFileInfo>();
            EDocFileInfo info = null;
            if (sList != null && sList.Count > 0)
            {
                // info is shared by the Where and Select lambdas. LINQ streams each item through
                // Where and then Select before taking the next item, so Select returns the
                // conversion just made. Buffering the Where results first would make every entry
                // the last conversion.
                fileInfos.AddRange(sList.Where(sItem => (info = Convert(sItem)) != null).Select(sItem => info));
            }
            return fileInfos;
        }
        /// <summary>
        /// 文件版本数据转换操作
        /// </summary>
        /// <param name="iFileVer">文件版本接口类</param>
        /// <returns>返回转换后的EDocFileVerInfo实体信息类</returns>
        public EDocFileVerInfo Convert(IEDoc2FileVer iFileVer)
        {
            // Public, unlike the file overload; maps one version record field by field and formats
            // its size with DisposeFileSize.
            EDocFileVerInfo info_Ver = new EDocFileVerInfo();
            info_Ver.FileExtName = iFileVer.File_VerExtName;
            info_Ver.FileId = iFileVer.File_Id;
            info_Ver.FileName = iFileVer.File_VerName;
            info_Ver.FileCurCode = iFileVer.File_VerCode;
            info_Ver.FileCurRemark = iFileVer.File_Remark;
            info_Ver.FileCurrentOperatorId = iFileVer.File_CreateOperator;
            // Times use the 24-hour yyyy-MM-dd HH:mm:ss layout, the same as the file overload.
            info_Ver.FileCreateTime = iFileVer.File_CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            info_Ver.FileCreateType = iFileVer.File_CreateType;
            info_Ver.FileCurVerId = iFileVer.File_VerId;
            // Major and sub version numbers are joined with a dot, e.g. 2 and 1 give "2.1".
            info_Ver.FileCurVerNumStr = iFileVer.File_VerNum.ToString() + '.' + iFileVer.File_SubVerNum.ToString();
            info_Ver.FileCurSize = iFileVer.File_Size;

            info_Ver.ShowFileSize = this.DisposeFileSize(iFileVer.File_Size);//处理文件大小

            return info_Ver;
        }

        /// <summary>
        /// 文件数据转换操作
        /// </summary>
        /// <param name="sfile">文件接口类</param>
        /// <returns>返回转换后的EDocFileInfo实体信息类</returns>
        private EDocFileInfo Convert(IEDoc2File sfile)
        {
            EDocFileInfo info = new EDocFileInfo();
            info.FileExtName = sfile.FileExtName;
            info.FileId = sfile.FileId;
            info.FileLastCode = sfile.FileLastCode;
            info.FileLastRemark = sfile.FileLastRemark;
            info.FileLastSize = sfile.FileLastSize;
            info.FileLastVerExtName = sfile.FileLastVerExtName;
            info.FileLastVerId = sfile.FileLastVerId;
            info.FileLastVerName = sfile.FileLastVerName;
            info.FileLastVerNumStr = sfile.FileLastVerNumStr;
            info.FileModifyOperator = sfile.FileModifyOperator;
            info.FileModifyOperatorName = sfile.FileModifyOperatorName;
            info.FileModifyTime = sfile.FileModifyTime.ToString("yyyy-MM-dd HH:mm:ss");
            info.FileName = sfile.FileName;
            info.FileState = sfile.FileState;
            info.FileTotalSize = sfile.FileTotalSize;
            info.FileType = sfile.FileType;
            info.ParentFolderId = sfile.ParentFolderId;
            info.FileCurCode = sfile.FileCurCode;
            info.FileCurRemark = sfile.FileCurRemark;
            info.SecurityLevelId = sfile.SecurityLevelId;
            info.FileCurrentOperatorId = sfile.FileCurrentOperatorId;
            info.FileCurrentOperatorName = sfile.FileCurrentOperatorName;
            info.FileCreateTime = sfile.FileCreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            info.FileCreateOperator = sfile.FileCreateOperator;
            info.FileCreateOperatorName = sfile.FileCreateOperatorName;
            info.FileCreateType = sfile.FileCreateType;
            info.FileArchiveOperator = sfile.FileArchiveOperator;
            info.FileArchiveTime = sfile.FileArchiveTime.ToString("yyyy-MM-dd HH:mm:ss");
            string namePath;
            // Each converted file costs one more service call, which resolves FilePath into a
            // readable name path.
            WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(sfile.FilePath, out namePath);
            info.FileNamePath = namePath;
            // When FileCurVerId is 0, the current id, version text and size fall back to the
            // latest version: current 0 and latest 17 give 17.
            info.FileCurVerId = sfile.FileCurVerId == 0 ? sfile.FileLastVerId : sfile.FileCurVerId;
            info.FileCurVerNumStr = sfile.FileCurVerId == 0 ? sfile.FileLastVerNumStr : sfile.FileCurVerNumStr;
            info.FileCurSize = sfile.FileCurVerId == 0 ? sfile.FileLastSize : sfile.FileCurSize;

            // Both public paged actions later replace this value with the size of the latest
            // version.
            info.ShowFileSize = this.DisposeFileSize(sfile.FileCurSize);//处理文件大小
            return info;
        }

        /// <summary>
        /// 获取分页的文件信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="folderId">文件夹ID</param>
        /// <param name="pageSize">每页数据数</param>
        /// <param name="pageNum">代表第几页</param>
        /// <param name="sortOrder">排序属性</param>
        /// <param name="sortDesc">排序方向 1 从大到小，0 从小到大</param>
        /// <param name="onlyShowFileType">只显示的文件类型</param>
        /// <returns></returns>
        private Dto.Org.PageResult<List<EDocFileInfo>> GetChildFileListPageByFolderId(string token, int folderId, int pageSize, int pageNum, string sortOrder, bool sortDesc, string onlyShowFileType)
        {
            // When the service fails, this object is returned with its default values and Info is
            // never assigned.
            Dto.Org.PageResult<List<EDocFileInfo>> resultData = new Dto.Org.PageResult<List<EDocFileInfo>>();
            //执行服务
            int totalRecord = 0;
            List<IEDoc2File> iFiles = null;
            // The current user is cast to OrgBasicInfo to supply its IdentityId, and a different
            // user type throws InvalidCastException.
            var resultCode = WebsiteUtility.Instance.DocumentManagement.GetChildFileList(token, ((Dto.Org.OrgBasicInfo)WebsiteUtility.CurrentUser).IdentityId, folderId,
                                                             onlyShowFileType, pageNum, pageSize, sortOrder, sortDesc, ref totalRecord, ref iFiles);
            if (resultCode == 0)
            {
                resultData.PageSize = pageSize;
                // PageCount stores the requested page number, not a number of pages.
                resultData.PageCount = pageNum;
                resultData.Total = totalRecord;
                resultData.Info = Convert(null, iFiles);
            }
            return resultData;
        }

        /// <summary>
        ///  获取分页的模糊查询文件信息
        /// </summary>
        /// <param name="token">应场景的OC_USER_TOKEN安全令牌</param>
        /// <param name="folderId">文件夹Id</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="recursive">是否递归</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="pageNum">代表第几页</param>
        /// <param name="onlyShowFileType">只显示的文件类型</param>
        /// <param name="noneShowFileType">不显示的文件类型</param>
        /// <returns></returns>
        private Dto.Org.PageResult<List<EDocFileInfo>> GetChildFileListPageByFolderIdAndFileName(string token, int folderId, string fileName, bool recursive, int pageSize, int pageNum, string onlyShowFileType, string noneShowFileType)
        {
            Dto.Org.PageResult<List<EDocFileInfo>> resultData = new Dto.Org.PageResult<List<EDocFileInfo>>();
            int totalRecord = 0;
            //执行服务
            List<IEDoc2File> iFiles = null;
            // The include filter goes to the service, while the exclusion filter is applied
            // locally below.
            int resultCode = WebsiteUtility.Instance.DocumentManagement.ExistsFileForLike(token, folderId, fileName, recursive, onlyShowFileType, true, pageSize, pageNum, ref totalRecord, ref iFiles, true, onlyShowFileType);
            if (resultCode == 0)
            {
                resultData.PageSize = pageSize;
                resultData.PageCount = pageNum;
                resultData.Total = totalRecord;
                resultData.Info = Convert(null, iFiles);
                // Here exclusion runs even when an include filter is set, unlike the folder
                // listing action. It trims the page after paging and leaves Total unchanged.
                if (!string.IsNullOrEmpty(noneShowFileType))
                {
                    string[] noneShowFileTypes = noneShowFileType.Split(',');
                    resultData.Info = resultData.Info.Where(fileInfo => !noneShowFileTypes.Contains(fileInfo.FileExtName)).ToList();
                }
            }
            return resultData;

        }
        #endregion
    }
}
