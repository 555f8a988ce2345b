/*
 * Turns EDoc2 folder and file objects, and dictionary rows keyed by field names, into the
 * website's output models; it also builds the paging XML for list requests and decodes Base64
 * text. Each list method wraps a single-item converter and appends to the caller's list or to a
 * new one. Converters that take an existing target fill it in place and return it, so any field
 * they skip keeps its old value. Several converters call through WebsiteUtility.Instance for
 * permissions, parent folders or name paths, so converting a list makes service calls for each
 * item. The class has no fields, and only that singleton is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelvoZa.Document;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using FileType = MelvoZa.Website.Core.Model.VDriveModels.Document.FileType;

namespace MelvoZa.Website.Core.Utils.VDriveUtils
{
    /// <summary>
    /// 业务对象生成工具类
    /// </summary>
    public class BuilderInfoUtil
    {
        #region 文档中心

        /// <summary>
        /// 构造XML文本
        /// </summary>
        /// <param name="argsInfo"></param>
        /// <returns></returns>
        public string BuilderDocArgsXml(DocPagerArgsInfo argsInfo)
        {
            // Stays empty when SortBy is null or empty, so the XML then carries only the paging
            // elements.
            var sort = string.Empty;
            if (!string.IsNullOrEmpty(argsInfo.SortBy))
            {
                // A SortBy with a colon after its first character is passed through as written;
                // any other value gets the "basic:" prefix. For example, SortBy "name" with IsDesc
                // true gives <SortInfoName>basic:name</SortInfoName><SortDesc>true</SortDesc>. The
                // value ":name" has its colon at index 0, fails the > 0 test and becomes
                // "basic::name".
                sort = string.Format("<SortInfoName>{0}</SortInfoName><SortDesc>{1}</SortDesc>", argsInfo.SortBy.IndexOf(":", StringComparison.Ordinal) > 0 ? argsInfo.SortBy : string.Format("basic:{0}", argsInfo.SortBy), argsInfo.IsDesc ? "true" : "false");
            }
            // PageIndex and PageSize are written as given, with no range check. For example, 1 and
            // 20 with no sort produce
            // <GetListArgs><PageNum>1</PageNum><PageSize>20</PageSize></GetListArgs>. The sort
            // fragment, if any, follows PageSize inside the root element.
            return string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize>{2}</GetListArgs>", argsInfo.PageIndex, argsInfo.PageSize, sort);
        }

        /// <summary>
        /// EDoc2文件夹转换为输出文件夹模型
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="info"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public FolderInfo EDoc2FolderToInfo(IEDoc2Folder folder, FolderInfo info, string token = "")
        {
            // When the caller passes an existing FolderInfo, it is filled in place and the same
            // instance is returned; only a null argument gets a new one. The folder argument must
            // not be null, since every following line reads from it.
            info = info ?? new FolderInfo();
            info.AreaId = folder.AreaId;
            info.FolderAlertSize = folder.FolderAlertSize;
            info.FolderArchiveOperator = folder.FolderArchiveOperator;
            info.FolderArchiveTime = folder.FolderArchiveTime;
            info.FolderChildFilesCount = folder.FolderChildFilesCount;
            info.FolderChildFoldersCount = folder.FolderChildFoldersCount;
            info.FolderCode = folder.FolderCode;
            info.FolderCreateOperator = folder.FolderCreateOperator;
            info.FolderCreateOperatorName = folder.FolderCreateOperatorName;
            info.FolderCreateTime = folder.FolderCreateTime;
            info.FolderCurVerId = folder.FolderCurVerId;
            // Reading .Value throws when the source holds no value, as an empty nullable does, and
            // the empty catch swallows that. FolderDeleteOperator then keeps its prior value, and
            // because the throw comes first, FolderDeleteOperatorName is skipped as well even if
            // the source has one.
            try
            {
                info.FolderDeleteOperator = folder.FolderDeleteOperator.Value;
                info.FolderDeleteOperatorName = folder.FolderDeleteOperatorName;
            }
            catch { }
            // Same pattern: a delete time with no value leaves FolderDeleteTime at its prior value
            // instead of failing the whole conversion.
            try
            {
                info.FolderDeleteTime = folder.FolderDeleteTime.Value;
            }
            catch { }
            info.FolderForbiddenFileExtensions = folder.FolderForbiddenFileExtensions;
            info.FolderGuid = folder.FolderGuid;
            info.FolderId = folder.FolderId;
            // Any exception raised while reading this flag is ignored, leaving
            // FolderIsCascadeDelete unchanged so the rest of the mapping still runs.
            try
            {
                info.FolderIsCascadeDelete = folder.FolderIsCascadeDelete;
            }
            catch { }
            info.FolderLockCount = folder.FolderLockCount;
            info.FolderMaxFileSize = folder.FolderMaxFileSize;
            info.FolderMaxFolderSize = folder.FolderMaxFolderSize;
            info.FolderModifyOperator = folder.FolderModifyOperator;
            info.FolderModifyOperatorName = folder.FolderModifyOperatorName;
            info.FolderModifyTime = folder.FolderModifyTime;
            info.FolderName = folder.FolderName;
            info.FolderNewestVerId = folder.FolderNewestVerId;
            info.FolderOwnerId = folder.FolderOwnerId;
            info.FolderPath = folder.FolderPath;
            info.FolderSize = folder.FolderSize;
            info.FolderSortOrder = folder.FolderSortOrder;
            info.FolderState = folder.FolderState;
            info.FolderType = folder.FolderType;
            info.IsDeleted = folder.IsDeleted;
            info.ParentFolderId = folder.ParentFolderId;
            info.SecurityLevelId = folder.SecurityLevelId;
            // Permission is computed only when a token is supplied; with the default empty token,
            // FolderPermData is not touched.
            if (!string.IsNullOrEmpty(token))
            {
                int perm;
                // The permission for this folder id under the given token comes back through the
                // out parameter perm and is stored as received.
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out perm);
                info.FolderPermData = perm;
            }
            return info;
        }

        /// <summary>
        /// EDoc2文件夹信息转换为输出模型
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public FolderInfo EDoc2FolderInfoToInfo(EDoc2FolderInfo folder)
        {
            // Builds a fresh FolderInfo from the flatter EDoc2FolderInfo shape and sets only the
            // listed properties, so AreaId, FolderGuid and the operator names are not assigned
            // here. Permission is taken directly from folder.Permission rather than calculated
            // from a token. folder must not be null.
            var info = new FolderInfo
            {
                FolderAlertSize = folder.AlertSize,
                FolderChildFilesCount = folder.ChildFileCount,
                FolderChildFoldersCount = folder.ChildFolderCount,
                FolderCode = folder.Code,
                FolderCreateOperator = folder.CreatorId,
                FolderCreateTime = folder.CreateTime,
                FolderId = folder.Id,
                FolderMaxFileSize = folder.MaxFileSize,
                FolderMaxFolderSize = folder.MaxFolderSize,
                FolderModifyTime = folder.ModifyTime,
                FolderName = folder.Name,
                FolderPath = folder.Path,
                FolderSize = folder.Size,
                FolderState = folder.State,
                FolderType = folder.FolderType,
                ParentFolderId = folder.ParentFolderId,
                FolderPermData = folder.Permission
            };
            return info;
        }

        /// <summary>
        /// EDoc2文件转换为输出文件模型
        /// </summary>
        /// <param name="file"></param>
        /// <param name="info"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public FileDetailInfo EDoc2FileToInfo(IEDoc2File file, FileDetailInfo info, string token = "")
        {
            // As in EDoc2FolderToInfo, a supplied FileDetailInfo is reused and returned, and the
            // file must be non-null. Current and last version fields are copied separately as they
            // are; no choice between them is made here.
            info = info ?? new FileDetailInfo();
            info.FileArchiveOperator = file.FileArchiveOperator;
            info.FileArchiveTime = file.FileArchiveTime;
            info.FileCreateOperator = file.FileCreateOperator;
            info.FileCreateOperatorName = file.FileCreateOperatorName;
            info.FileCreateTime = file.FileCreateTime;
            info.FileCreateType = file.FileCreateType;
            info.FileCurCode = file.FileCurCode;
            info.FileCurRemark = file.FileCurRemark;
            info.FileCurrentOperatorId = file.FileCurrentOperatorId;
            info.FileCurrentOperatorName = file.FileCurrentOperatorName;
            info.FileCurSize = file.FileCurSize;
            info.FileCurVerId = file.FileCurVerId;
            info.FileCurVerNumStr = file.FileCurVerNumStr;
            info.FileId = file.FileId;
            info.FileLastCode = file.FileLastCode;
            info.FileLastRemark = file.FileLastRemark;
            info.FileLastSize = file.FileLastSize;
            info.FileLastVerId = file.FileLastVerId;
            info.FileLastVerNumStr = file.FileLastVerNumStr;
            info.FileModifyOperator = file.FileModifyOperator;
            info.FileModifyOperatorName = file.FileModifyOperatorName;
            info.FileModifyTime = file.FileModifyTime;
            info.FileName = file.FileName;
            info.FileState = file.FileState;
            info.FileTotalSize = file.FileTotalSize;
            info.ParentFolderId = file.ParentFolderId;

            // Only a non-empty token triggers the permission lookup; otherwise FilePermData keeps
            // its existing value.
            if (!string.IsNullOrEmpty(token))
            {
                int perm;
                // The file permission call takes a fourth argument, passed here as an empty
                // string, and returns its result through perm.
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, file.FileId, out perm, "");
                info.FilePermData = perm;
            }
            return info;
        }

        /// <summary>
        /// 目录或文件字典列表转文档列表
        /// </summary>
        /// <param name="docType">文档类型:1文件夹/2文件</param>
        /// <param name="dicts">字典数据</param>
        /// <param name="docList">文档列表</param>
        /// <returns>文档列表</returns>
        public List<DocumentInfo> DictListToDocumentList(int docType, List<Dictionary<string, object>> dicts, List<DocumentInfo> docList)
        {
            // When docList is given, results are appended to it and that same list is returned, so
            // existing entries stay ahead of the new ones.
            var result = docList ?? new List<DocumentInfo>();
            DocumentInfo docInfo = null;

            if (dicts != null && dicts.Count > 0)
            {
                // The where clause assigns docInfo as a side effect and the select returns that
                // variable. This works because AddRange enumerates the query one item at a time,
                // so each select sees the value just assigned. DictToDocumentInfo always returns
                // an object, so the null test drops no row. For docType 2, each row also causes a
                // GetFileById lookup and possibly a GetFolderById lookup.
                result.AddRange(from dict in dicts
                                where (docInfo = DictToDocumentInfo(docType, dict, new DocumentInfo())) != null
                                select docInfo);
            }
            // A null or empty dicts list returns the list unchanged, or a new empty one when
            // docList is null.
            return result;
        }

        /// <summary>
        /// 目录或文件字典列表转文档列表
        /// </summary>
        /// <param name="parentFolder">父目录</param>
        /// <param name="docType">文档类型:1文件夹/2文件</param>
        /// <param name="dicts">字典数据</param>
        /// <param name="docList">文档列表</param>
        /// <returns>文档列表</returns>
        public void DictListToDocumentList(IEDoc2Folder parentFolder, int docType, List<Dictionary<string, object>> dicts, List<DocumentInfo> docList)
        {
            // This overload returns nothing, so callers see the results only through the docList
            // they pass in.
            var result = docList ?? new List<DocumentInfo>();
            // No work is done for a null or empty dicts list, and docList is left as it was.
            if (dicts == null || dicts.Count == 0)
            {
                return;
            }

            // One DocumentInfo is created per row before any parallel work, keyed by the row's id
            // text. Every row must have a non-null "id" entry, and two rows with the same id make
            // ToDictionary throw. For example, ids 5, 7 and 5 fail here before anything is
            // converted.
            var vdDocDic = dicts.Select(x => x["id"].ToString()).ToDictionary(k => k, v => new DocumentInfo());

            // AsParallel并发
            dicts.AsParallel().ForAll(d =>
            {
                // Workers only read vdDocDic, whose keys are fixed by this point, and each writes
                // into its own DocumentInfo, so no two workers update the same object. The shared
                // parentFolder is only read for its FolderName.
                var key = d["id"].ToString();
                // The return value is not needed because the method fills the object passed in.
                // The list appended afterwards is taken from vdDocDic.Values, so its order is the
                // dictionary's enumeration order, not the order in which workers finish.
                DictToDocumentInfo(parentFolder, docType, d, vdDocDic[key]);
            });

            //最后将结果转换成列表并追加进结果列表末尾 
            result.AddRange(vdDocDic.Values.ToList());
        }

        /// <summary>
        /// 内部方法，目录或文件字典转文档
        /// </summary>
        /// <param name="parentFolder">父目录</param>
        /// <param name="docType">文档类型:1文件夹/2文件</param>
        /// <param name="dict">字典（不可为空）</param>
        /// <param name="docInfo">文件夹或文件非为空</param>
        /// <returns>文档实体</returns>
        public DocumentInfo DictToDocumentInfo(IEDoc2Folder parentFolder, int docType, Dictionary<string, object> dict, DocumentInfo docInfo)
        {
            // A new ObjectUtil is made on every call and supplies the read-and-convert helpers
            // used for each key below. For numeric and boolean fields, 0 or false is passed as the
            // second argument.
            var util = new ObjectUtil();
            // The caller's object is filled in place when given, which is what lets the parallel
            // overload collect results through its pre-built dictionary.
            docInfo = docInfo ?? new DocumentInfo();
            // 字典转实体
            docInfo.ChildFileCount = util.ConvertToInt(util.ReadDictValue(dict, "childFileCount"), 0);
            docInfo.ChildFolderCount = util.ConvertToInt(util.ReadDictValue(dict, "childFolderCount"), 0);
            docInfo.Code = util.ConvertToString(util.ReadDictValue(dict, "code"));
            docInfo.CreateTime = util.ConvertToDateTime(util.ReadDictValue(dict, "createTime"));
            docInfo.CreatorId = util.ConvertToInt(util.ReadDictValue(dict, "creatorId"), 0);
            docInfo.CreatorName = util.ConvertToString(util.ReadDictValue(dict, "creatorName"));
            docInfo.CurrentOperator = util.ConvertToString(util.ReadDictValue(dict, "currentOperator"));
            docInfo.CurrentOperatorId = util.ConvertToInt(util.ReadDictValue(dict, "currentOperatorId"), 0);
            docInfo.CurSize = util.ConvertToLong(util.ReadDictValue(dict, "curSize"), 0);
            docInfo.CurVerId = util.ConvertToInt(util.ReadDictValue(dict, "curVerId"), 0);
            docInfo.CurVerNumStr = util.ConvertToString(util.ReadDictValue(dict, "curVerNumStr"));
            // DocType comes from the argument, not from the row, and it decides below whether the
            // file-only size handling runs.
            docInfo.DocType = docType;

            docInfo.EditorId = util.ConvertToInt(util.ReadDictValue(dict, "editorId"), 0);
            docInfo.EditorName = util.ConvertToString(util.ReadDictValue(dict, "editorName"));
            docInfo.ArchiveTime = util.ConvertToDateTime(util.ReadDictValue(dict, "archiveTime"));
            docInfo.FileEffectiveTime = util.ConvertToDateTime(util.ReadDictValue(dict, "effectiveTime"));
            docInfo.FileExpirationTime = util.ConvertToDateTime(util.ReadDictValue(dict, "expirationTime"));
            docInfo.FavoriteId = util.ConvertToInt(util.ReadDictValue(dict, "favoriteId"), 0);
            docInfo.FavoriteType = util.ConvertToInt(util.ReadDictValue(dict, "favoriteType"), 0);
            // This is the only key here written with a leading capital letter; it is passed
            // exactly as written, unlike the camelCase keys around it.
            docInfo.FileCipherText = util.ConvertToBoolean(util.ReadDictValue(dict, "FileCipherText"), false);
            docInfo.FileType = util.ConvertToInt(util.ReadDictValue(dict, "fileType"), 0);
            docInfo.FolderType = util.ConvertToInt(util.ReadDictValue(dict, "folderType"), 0);
            // Id is parsed from the same "id" entry that the parallel overload used as its
            // dictionary key.
            docInfo.Id = util.ConvertToInt(util.ReadDictValue(dict, "id"), 0);
            docInfo.IsDeleted = util.ConvertToBoolean(util.ReadDictValue(dict, "isDeleted"), false);
            docInfo.IsFavorite = util.ConvertToBoolean(util.ReadDictValue(dict, "isFavorite"), false);
            docInfo.IsoState = util.ConvertToInt(util.ReadDictValue(dict, "isoState"), 0);
            docInfo.LastVerId = util.ConvertToInt(util.ReadDictValue(dict, "lastVerId"), 0);
            docInfo.LastVerNumStr = util.ConvertToString(util.ReadDictValue(dict, "lastVerNumStr"));
            docInfo.MaxFolderSize = util.ConvertToLong(util.ReadDictValue(dict, "maxFolderSize"), 0);
            docInfo.ModifyTime = util.ConvertToDateTime(util.ReadDictValue(dict, "modifyTime"));
            docInfo.Name = util.ConvertToString(util.ReadDictValue(dict, "name"));
            docInfo.ParentFolderId = util.ConvertToInt(util.ReadDictValue(dict, "parentFolderId"), 0);
            docInfo.Path = util.ConvertToString(util.ReadDictValue(dict, "path"));
            docInfo.Permission = util.ConvertToInt(util.ReadDictValue(dict, "permission"), 0);
            // The current user's permission is copied from the row's permission value; no
            // token-based calculation happens in this conversion.
            docInfo.CurrentUserPermission = docInfo.Permission;

            docInfo.Remark = util.ConvertToString(util.ReadDictValue(dict, "remark"));
            docInfo.SecurityLevelId = util.ConvertToInt(util.ReadDictValue(dict, "securityLevelId"), 0);
            docInfo.SecurityLevelName = util.ConvertToString(util.ReadDictValue(dict, "securityLevelName"));
            // Folders keep this Size read from the "size" key; for files it is overwritten in the
            // branch below.
            docInfo.Size = util.ConvertToLong(util.ReadDictValue(dict, "size"), 0);
            docInfo.State = util.ConvertToInt(util.ReadDictValue(dict, "state"), 0);
            docInfo.UploadType = util.ConvertToInt(util.ReadDictValue(dict, "uploadType"), 0);

            // 判断是否是文件
            if (docType == 2)
            {
                // 修改原名称搜索时存在的名字不同，大小不一致问题
                // curSize和size不一样，修改引申的名称，文件大小 
                long size = 0;
                // The local names are crossed: curSize receives the "size" entry and size receives
                // the "curSize" entry. Each starts at 0 and stays 0 when its key is absent, and
                // TryParse also leaves 0 when the text is not a valid long.
                long curSize = 0;
                // ContainsKey guards the indexer, but the value under a present key must not be
                // null, because ToString is called on it.
                if (dict.ContainsKey("size"))
                {
                    long.TryParse(dict["size"].ToString(), out curSize);
                }
                if (dict.ContainsKey("curSize"))
                {
                    long.TryParse(dict["curSize"].ToString(), out size);
                }

                // For file rows parentFolder must not be null, because its FolderName is read
                // directly instead of being looked up; folder rows never touch it.
                docInfo.ParentFolderName = parentFolder.FolderName;
                // Either side of this conditional yields the value parsed from the "size" entry.
                // With size 2048 and curSize 1024 the values differ, so the local curSize (2048)
                // is chosen; with both at 500 they match and 500 is kept. A missing or unparsable
                // "size" entry therefore sets Size to 0 for files.
                docInfo.Size = size != curSize ? curSize : size;
                // EncryptFileSize is set to the same figure only for files; folder rows leave it
                // as it was on the target.
                docInfo.EncryptFileSize = docInfo.Size;
            }

            return docInfo;
        }

        /// <summary>
        /// 内部方法，目录或文件字典转文档
        /// </summary>
        /// <param name="docType">文档类型:1文件夹/2文件</param>
        /// <param name="dict">字典（不可为空）</param>
        /// <param name="docInfo">文件夹或文件非为空</param>
        /// <returns>文档实体</returns>
        public DocumentInfo DictToDocumentInfo(int docType, Dictionary<string, object> dict, DocumentInfo docInfo)
        {
            // Same row mapping as the overload above, again with a new ObjectUtil per call. The
            // two differ only in how file rows get their parent folder name and size.
            var util = new ObjectUtil();
            docInfo = docInfo ?? new DocumentInfo();
            // 字典转实体
            docInfo.ChildFileCount = util.ConvertToInt(util.ReadDictValue(dict, "childFileCount"), 0);
            docInfo.ChildFolderCount = util.ConvertToInt(util.ReadDictValue(dict, "childFolderCount"), 0);
            docInfo.Code = util.ConvertToString(util.ReadDictValue(dict, "code"));
            docInfo.CreateTime = util.ConvertToDateTime(util.ReadDictValue(dict, "createTime"));
            docInfo.CreatorId = util.ConvertToInt(util.ReadDictValue(dict, "creatorId"), 0);
            docInfo.CreatorName = util.ConvertToString(util.ReadDictValue(dict, "creatorName"));
            docInfo.CurrentOperator = util.ConvertToString(util.ReadDictValue(dict, "currentOperator"));
            docInfo.CurrentOperatorId = util.ConvertToInt(util.ReadDictValue(dict, "currentOperatorId"), 0);
            docInfo.CurSize = util.ConvertToLong(util.ReadDictValue(dict, "curSize"), 0);
            docInfo.CurVerId = util.ConvertToInt(util.ReadDictValue(dict, "curVerId"), 0);
            docInfo.CurVerNumStr = util.ConvertToString(util.ReadDictValue(dict, "curVerNumStr"));
            docInfo.DocType = docType;

            docInfo.EditorId = util.ConvertToInt(util.ReadDictValue(dict, "editorId"), 0);
            docInfo.EditorName = util.ConvertToString(util.ReadDictValue(dict, "editorName"));
            docInfo.ArchiveTime = util.ConvertToDateTime(util.ReadDictValue(dict, "archiveTime"));
            docInfo.FileEffectiveTime = util.ConvertToDateTime(util.ReadDictValue(dict, "effectiveTime"));
            docInfo.FileExpirationTime = util.ConvertToDateTime(util.ReadDictValue(dict, "expirationTime"));
            docInfo.FavoriteId = util.ConvertToInt(util.ReadDictValue(dict, "favoriteId"), 0);
            docInfo.FavoriteType = util.ConvertToInt(util.ReadDictValue(dict, "favoriteType"), 0);
            docInfo.FileCipherText = util.ConvertToBoolean(util.ReadDictValue(dict, "FileCipherText"), false);
            docInfo.FileType = util.ConvertToInt(util.ReadDictValue(dict, "fileType"), 0);
            docInfo.FolderType = util.ConvertToInt(util.ReadDictValue(dict, "folderType"), 0);
            docInfo.Id = util.ConvertToInt(util.ReadDictValue(dict, "id"), 0);
            docInfo.IsDeleted = util.ConvertToBoolean(util.ReadDictValue(dict, "isDeleted"), false);
            docInfo.IsFavorite = util.ConvertToBoolean(util.ReadDictValue(dict, "isFavorite"), false);
            docInfo.IsoState = util.ConvertToInt(util.ReadDictValue(dict, "isoState"), 0);
            docInfo.LastVerId = util.ConvertToInt(util.ReadDictValue(dict, "lastVerId"), 0);
            docInfo.LastVerNumStr = util.ConvertToString(util.ReadDictValue(dict, "lastVerNumStr"));
            docInfo.MaxFolderSize = util.ConvertToLong(util.ReadDictValue(dict, "maxFolderSize"), 0);
            docInfo.ModifyTime = util.ConvertToDateTime(util.ReadDictValue(dict, "modifyTime"));
            docInfo.Name = util.ConvertToString(util.ReadDictValue(dict, "name"));
            docInfo.ParentFolderId = util.ConvertToInt(util.ReadDictValue(dict, "parentFolderId"), 0);
            docInfo.Path = util.ConvertToString(util.ReadDictValue(dict, "path"));
            docInfo.Permission = util.ConvertToInt(util.ReadDictValue(dict, "permission"), 0);
            docInfo.CurrentUserPermission = docInfo.Permission;
            docInfo.Remark = util.ConvertToString(util.ReadDictValue(dict, "remark"));
            docInfo.SecurityLevelId = util.ConvertToInt(util.ReadDictValue(dict, "securityLevelId"), 0);
            docInfo.SecurityLevelName = util.ConvertToString(util.ReadDictValue(dict, "securityLevelName"));
            // Folders keep this value; files may replace it below, but only when the file lookup
            // succeeds.
            docInfo.Size = util.ConvertToLong(util.ReadDictValue(dict, "size"), 0);
            docInfo.State = util.ConvertToInt(util.ReadDictValue(dict, "state"), 0);
            docInfo.UploadType = util.ConvertToInt(util.ReadDictValue(dict, "uploadType"), 0);

            // 判断是否是文件
            if (docType == 2)
            {
                // Each file row costs a GetFileById call using the Id just parsed from the row.
                IEDoc2File file;
                // The file arrives through the out parameter. When it comes back null, the row
                // keeps the dictionary's size, no ParentFolderName is set and EncryptFileSize is
                // not assigned.
                WebsiteUtility.Instance.DocumentManagement.GetFileById(docInfo.Id, out file);
                if (file != null)
                {
                    // 获取父文件夹名称
                    IEDoc2Folder folder = null;
                    // A second lookup fetches the parent folder by the file's own ParentFolderId,
                    // not by the row's parentFolderId value.
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out folder);
                    if (folder != null)
                    {
                        docInfo.ParentFolderName = folder.FolderName;
                    }
                    // 修改原名称搜索时存在的名字不同，大小不一致问题
                    // curSize和size不一样，修改引申的名称，文件大小 
                    docInfo.Size = file.FileCurSize != file.FileLastSize ? file.FileLastSize : file.FileCurSize;
                    // The Size assigned just above resolves to FileLastSize in both cases: current
                    // 100 and last 120 give 120, and equal values of 80 give 80. EncryptFileSize
                    // mirrors it.
                    docInfo.EncryptFileSize = docInfo.Size;
                }
            }

            return docInfo;
        }

        /// <summary>
        /// 目录或文件信息列表转文档列表
        /// </summary>
        /// <param name="folderList">目录列表</param>
        /// <param name="docList">文档列表</param>
        /// <returns>文档列表</returns>
        public List<DocumentInfo> FolderListToDocumentList(List<IEDoc2Folder> folderList, List<DocumentInfo> docList)
        {
            // Same append pattern as DictListToDocumentList: a given docList is extended and
            // returned, and otherwise a new list is built.
            var result = docList ?? new List<DocumentInfo>();
            DocumentInfo docInfo = null;
            if (folderList != null && folderList.Count > 0)
            {
                // FolderToDocumentInfo always returns an object, so the null filter removes
                // nothing. Each folder triggers a path resolution and a parent folder lookup.
                result.AddRange(from folder in folderList
                                where (docInfo = FolderToDocumentInfo(folder, new DocumentInfo())) != null
                                select docInfo);
            }
            return result;
        }

        /// <summary>
        /// 目录信息转文档
        /// </summary>
        /// <param name="folder">目录信息</param>
        /// <param name="docInfo">文档</param>
        /// <returns>文档实体</returns>
        public DocumentInfo FolderToDocumentInfo(IEDoc2Folder folder, DocumentInfo docInfo)
        {
            // A supplied DocumentInfo is filled in place. ArchiveTime, UploadType and
            // EncryptFileSize are not assigned here, so they keep the target's previous values.
            docInfo = docInfo ?? new DocumentInfo();
            // 目录信息转实体
            docInfo.ChildFileCount = folder.FolderChildFilesCount;
            docInfo.ChildFolderCount = folder.FolderChildFoldersCount;
            docInfo.Code = folder.FolderCode;
            docInfo.CreateTime = folder.FolderCreateTime;
            docInfo.CreatorId = folder.FolderCreateOperator;
            docInfo.CreatorName = folder.FolderCreateOperatorName;
            docInfo.EditorId = folder.FolderModifyOperator;
            docInfo.EditorName = folder.FolderModifyOperatorName;
            // The last modifier's id and name are reused as the current operator for folders.
            docInfo.CurrentOperatorId = docInfo.EditorId;
            docInfo.CurrentOperator = docInfo.EditorName;
            docInfo.CurSize = folder.FolderSize;
            docInfo.CurVerId = folder.FolderCurVerId;
            // The version number strings are left empty, and version ids come from FolderCurVerId
            // for both the current and the last version.
            docInfo.CurVerNumStr = string.Empty;
            docInfo.DocType = 1;//目录
            // DateTime.MinValue.Date is DateTime.MinValue itself, so both dates are set to
            // DateTime.MinValue for every folder.
            docInfo.FileEffectiveTime = DateTime.MinValue.Date;
            docInfo.FileExpirationTime = DateTime.MinValue.Date;
            docInfo.FavoriteId = 0;
            docInfo.FavoriteType = 0;
            docInfo.FileCipherText = false;
            docInfo.FileType = 0;
            docInfo.FolderType = folder.FolderType;
            docInfo.Id = folder.FolderId;
            docInfo.IsDeleted = folder.IsDeleted;
            docInfo.IsFavorite = false;
            docInfo.IsoState = 0;
            docInfo.LastVerId = folder.FolderCurVerId;
            docInfo.LastVerNumStr = string.Empty;
            docInfo.MaxFolderSize = folder.FolderMaxFolderSize;
            docInfo.ModifyTime = folder.FolderModifyTime;
            docInfo.Name = folder.FolderName;
            docInfo.ParentFolderId = folder.ParentFolderId;
            docInfo.Path = folder.FolderPath;
            // NamePath is resolved from the stored FolderPath by the document management service,
            // while Path keeps the raw value.
            docInfo.NamePath = WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(folder.FolderPath);
            // The chained assignment sets Permission to 0 and then copies it into
            // CurrentUserPermission; no permission is computed for folders converted this way.
            docInfo.CurrentUserPermission = docInfo.Permission = 0;
            docInfo.Remark = string.Empty;
            docInfo.SecurityLevelId = 0;
            docInfo.SecurityLevelName = string.Empty;
            docInfo.Size = folder.FolderSize;
            docInfo.State = folder.FolderState;

            IEDoc2Folder parentFolder;
            // One more lookup per folder fetches the parent by ParentFolderId; when none comes
            // back, ParentFolderName is left untouched.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(folder.ParentFolderId, out parentFolder);
            if (parentFolder != null)
            {
                docInfo.ParentFolderName = parentFolder.FolderName;
            }

            return docInfo;
        }

        /// <summary>
        /// 文件信息列表转文档列表
        /// </summary>
        /// <param name="fileList">文件信息列表</param>
        /// <param name="docList">文档列表</param>
        /// <returns>文档列表</returns>
        public List<DocumentInfo> FileListToDocumentList(List<IEDoc2File> fileList, List<DocumentInfo> docList)
        {
            // Same append pattern as the folder list: a given docList is extended and returned,
            // and otherwise a new list is built.
            var result = docList ?? new List<DocumentInfo>();
            DocumentInfo docInfo = null;
            if (fileList != null && fileList.Count > 0)
            {
                // FileToDocuemntInfo always returns an object, so every file becomes one entry in
                // input order, each with its own parent folder lookup.
                result.AddRange(from file in fileList
                                where (docInfo = FileToDocuemntInfo(file, new DocumentInfo())) != null
                                select docInfo);
            }
            return result;
        }

        /// <summary>
        /// 文件信息转文档
        /// </summary>
        /// <param name="file">文件信息</param>
        /// <param name="docInfo">文档</param>
        /// <returns>文档实体</returns>
        public DocumentInfo FileToDocuemntInfo(IEDoc2File file, DocumentInfo docInfo)
        {
            // A supplied DocumentInfo is filled in place. FileExpirationTime and SecurityLevelName
            // are not assigned here, so they keep the target's previous values.
            docInfo = docInfo ?? new DocumentInfo();
            // 文件信息转实体
            docInfo.ChildFileCount = 0;
            docInfo.ChildFolderCount = 0;
            docInfo.Code = file.FileCurCode;
            docInfo.CreateTime = file.FileCreateTime;
            docInfo.CreatorId = file.FileCreateOperator;
            docInfo.CreatorName = file.FileCreateOperatorName;
            docInfo.EditorId = file.FileModifyOperator;
            docInfo.EditorName = file.FileModifyOperatorName;
            docInfo.CurrentOperatorId = file.FileCurrentOperatorId;
            docInfo.CurrentOperator = file.FileCurrentOperatorName;
            // CurSize and CurVerId take the last-version value whenever it differs from the
            // current one, and the current value when they match, so they always equal
            // FileLastSize and FileLastVerId. For example, current version 3 and last version 4
            // give CurVerId 4.
            docInfo.CurSize = file.FileCurSize != file.FileLastSize ? file.FileLastSize : file.FileCurSize;
            docInfo.CurVerId = file.FileCurVerId != file.FileLastVerId ? file.FileLastVerId : file.FileCurVerId;
            docInfo.CurVerNumStr = file.FileCurVerNumStr;
            docInfo.DocType = 2;//文件
            docInfo.FileEffectiveTime = file.FileEffectiveTime;
            docInfo.FavoriteId = 0;
            docInfo.FavoriteType = 0;
            docInfo.FileCipherText = file.FileCipherText;
            docInfo.FileType = file.FileType;
            docInfo.FolderType = 0;
            docInfo.Id = file.FileId;
            docInfo.IsDeleted = file.IsDeleted;
            docInfo.IsFavorite = false;
            docInfo.IsoState = 0;
            docInfo.LastVerId = file.FileLastVerId;
            docInfo.LastVerNumStr = file.FileLastVerNumStr;
            docInfo.MaxFolderSize = 0;
            docInfo.ModifyTime = file.FileModifyTime;
            docInfo.ArchiveTime = file.FileArchiveTime;
            docInfo.Name = file.FileName;
            docInfo.ParentFolderId = file.ParentFolderId;

            // 获取父文件夹名称
            IEDoc2Folder parentFolder;
            // The parent folder is looked up by the file's ParentFolderId for every file; a null
            // result leaves ParentFolderName as it was.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out parentFolder);
            if (parentFolder != null)
            {
                docInfo.ParentFolderName = parentFolder.FolderName;
            }

            docInfo.Path = file.FilePath;
            // NamePath is resolved through GetActualFolderPath from the file's own path, the same
            // call used for folders.
            docInfo.NamePath = WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(file.FilePath);
            // Permissions are set to zero here; token-based permission is only computed by
            // FileToResultInfo and EDoc2FileToInfo.
            docInfo.CurrentUserPermission = docInfo.Permission = 0;
            docInfo.Remark = file.FileRemark;
            docInfo.SecurityLevelId = file.SecurityLevelId;
            // 修改原名称搜索时存在的名字不同，大小不一致问题
            // curSize和size不一样，修改引申的名称，文件大小 
            docInfo.Size = file.FileCurSize != file.FileLastSize ? file.FileLastSize : file.FileCurSize;
            // Size, like CurSize above, equals FileLastSize, and EncryptFileSize copies it.
            docInfo.EncryptFileSize = docInfo.Size;
            docInfo.State = file.FileState;
            // UploadType is set to 0 for every file converted from an EDoc2 object; only the
            // dictionary path reads it from data.
            docInfo.UploadType = 0;
            return docInfo;
        }

        /// <summary>
        /// EDoc2文件夹转换为输出结果模型
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="info"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public FolderResultInfo FolderToResultInfo(IEDoc2Folder folder, FolderResultInfo info, string token = "")
        {
            // Follows EDoc2FolderToInfo field for field, including the swallowed exceptions around
            // delete data and the cascade flag, and then also sets FolderRelativePath.
            info = info ?? new FolderResultInfo();
            info.AreaId = folder.AreaId;
            info.FolderAlertSize = folder.FolderAlertSize;
            info.FolderArchiveOperator = folder.FolderArchiveOperator;
            info.FolderArchiveTime = folder.FolderArchiveTime;
            info.FolderChildFilesCount = folder.FolderChildFilesCount;
            info.FolderChildFoldersCount = folder.FolderChildFoldersCount;
            info.FolderCode = folder.FolderCode;
            info.FolderCreateOperator = folder.FolderCreateOperator;
            info.FolderCreateOperatorName = folder.FolderCreateOperatorName;
            info.FolderCreateTime = folder.FolderCreateTime;
            info.FolderCurVerId = folder.FolderCurVerId;
            // As in EDoc2FolderToInfo, a delete operator with no value also skips the name,
            // because the throw happens before the second assignment.
            try
            {
                info.FolderDeleteOperator = folder.FolderDeleteOperator.Value;
                info.FolderDeleteOperatorName = folder.FolderDeleteOperatorName;
            }
            catch { }
            try
            {
                info.FolderDeleteTime = folder.FolderDeleteTime.Value;
            }
            catch { }
            info.FolderForbiddenFileExtensions = folder.FolderForbiddenFileExtensions;
            info.FolderGuid = folder.FolderGuid;
            info.FolderId = folder.FolderId;
            try
            {
                info.FolderIsCascadeDelete = folder.FolderIsCascadeDelete;
            }
            catch { }
            info.FolderLockCount = folder.FolderLockCount;
            info.FolderMaxFileSize = folder.FolderMaxFileSize;
            info.FolderMaxFolderSize = folder.FolderMaxFolderSize;
            info.FolderModifyOperator = folder.FolderModifyOperator;
            info.FolderModifyOperatorName = folder.FolderModifyOperatorName;
            info.FolderModifyTime = folder.FolderModifyTime;
            info.FolderName = folder.FolderName;
            info.FolderNewestVerId = folder.FolderNewestVerId;
            info.FolderOwnerId = folder.FolderOwnerId;
            info.FolderPath = folder.FolderPath;
            info.FolderSize = folder.FolderSize;
            info.FolderSortOrder = folder.FolderSortOrder;
            info.FolderState = folder.FolderState;
            info.FolderType = folder.FolderType;
            info.IsDeleted = folder.IsDeleted;
            info.ParentFolderId = folder.ParentFolderId;
            info.SecurityLevelId = folder.SecurityLevelId;
            // Without a token, FolderPermData is left unchanged.
            if (!string.IsNullOrEmpty(token))
            {
                int perm;
                // 目录权限在这里计算
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out perm);
                info.FolderPermData = perm;
            }
            // The relative path is resolved whether or not a token is given, through the same
            // GetActualFolderPath call that fills DocumentInfo.NamePath.
            info.FolderRelativePath = WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(folder.FolderPath);
            return info;
        }

        /// <summary>
        /// EDoc2文件转换为输出结果模型
        /// </summary>
        /// <param name="file"></param>
        /// <param name="info"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public FileResultInfo FileToResultInfo(IEDoc2File file, FileResultInfo info, string token = "")
        {
            // Reuses a supplied FileResultInfo. It copies the current and last sizes as they are
            // and applies the last-size rule only to EncryptFileSize.
            info = info ?? new FileResultInfo();
            info.FileArchiveOperator = file.FileArchiveOperator;
            info.FileArchiveTime = file.FileArchiveTime;
            info.FileCreateOperator = file.FileCreateOperator;
            info.FileCreateOperatorName = file.FileCreateOperatorName;
            info.FileCreateTime = file.FileCreateTime;
            info.FileCreateType = file.FileCreateType;
            info.FileCurCode = file.FileCurCode;
            info.FileCurRemark = file.FileCurRemark;
            info.FileRemark = file.FileRemark;
            info.FileCurSize = file.FileCurSize;
            info.FileCurVerNumStr = file.FileCurVerNumStr;
            info.FileCurrentOperatorId = file.FileCurrentOperatorId;
            info.FileCurrentOperatorName = file.FileCurrentOperatorName;
            info.FileExtName = file.FileExtName;
            info.FileId = file.FileId;
            info.FileLastCode = file.FileLastCode;
            info.FileLastRemark = file.FileLastRemark;
            info.FileLastSize = file.FileLastSize;
            info.FileLastVerExtName = file.FileLastVerExtName;
            info.FileLastVerId = file.FileLastVerId;
            info.FileLastVerNumStr = file.FileLastVerNumStr;
            info.FileLastVerName = file.FileLastVerName;
            info.FileModifyOperator = file.FileModifyOperator;
            info.FileModifyOperatorName = file.FileModifyOperatorName;
            info.FileModifyTime = file.FileModifyTime;
            info.FileName = file.FileName;
            info.FileState = file.FileState;
            info.FileTotalSize = file.FileTotalSize;
            info.FileType = file.FileType;
            info.IsDeleted = file.IsDeleted;
            info.ParentFolderId = file.ParentFolderId;
            info.SecurityLevelId = file.SecurityLevelId;
            // Effective and expiration times are copied only when present, so a missing value
            // leaves the target's field as it was instead of failing on .Value.
            if (file.FileEffectiveTime != null)
            {
                info.FileEffectiveTime = file.FileEffectiveTime.Value;
            }
            if (file.FileExpirationTime != null)
            {
                info.FileExpirationTime = file.FileExpirationTime.Value;
            }
            // Resolves to FileLastSize whether or not it differs from FileCurSize: current 100 and
            // last 120 give 120.
            var lastedSize = file.FileCurSize != file.FileLastSize ? file.FileLastSize : file.FileCurSize;
            info.EncryptFileSize = lastedSize;

            // Permission is calculated only for a non-empty token, with the same empty fourth
            // argument as in EDoc2FileToInfo.
            if (!string.IsNullOrEmpty(token))
            {
                int perm;
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, file.FileId, out perm, "");
                info.Permission = perm;
            }
            // EditTime is filled only for FileState 4 or 512; for any other state it keeps its
            // previous value.
            if (file.FileState == 4 || file.FileState == 512)
            {
                //归档之后的时间
                var now = file.FileArchiveTime;
                // Elapsed time runs from FileArchiveTime to DateTime.Now in local time. A future
                // archive time gives a negative span, which falls into the else branch.
                var fileArchiveTime = DateTime.Now - now;
                // Exactly 12 hours is not greater than 12, so it takes the else branch and gives
                // "12.0".
                if (fileArchiveTime.TotalHours > 12)
                {
                    // Longer spans are written as fractional hours through double.ToString, whose
                    // decimal separator follows the current culture. For example, 30 hours 30
                    // minutes gives "30.5" where the separator is a dot.
                    info.EditTime = fileArchiveTime.TotalHours.ToString()??"";
                }
                else
                {
                    // Shorter spans are written as whole hours, a dot, then minutes without zero
                    // padding: 3 hours 5 minutes gives "3.5" and 3 hours 50 minutes gives "3.50".
                    info.EditTime = string.Format("{0}.{1}", fileArchiveTime.Hours, fileArchiveTime.Minutes);
                }
            }
            return info;
        }

        /// <summary>
        /// 加载文件类型列表信息
        /// </summary>
        /// <param name="fileTypes">文件类型集合</param>
        /// <returns>文件类型列表</returns>
        public List<FileType> FileTypesToResultList(List<IFileType> fileTypes)
        {
            // Always returns a new list; a null or empty input yields an empty one.
            var result = new List<FileType>();
            FileType fileType = null;
            if (fileTypes != null && fileTypes.Count > 0)
            {
                // Same assign-in-where pattern as the other list builders. FileTypeToResultInfo
                // never returns null, so every input becomes one entry in input order.
                result.AddRange(from ft in fileTypes
                                where (fileType = FileTypeToResultInfo(ft)) != null
                                select fileType);
            }
            return result;
        }

        /// <summary>
        /// 文件类型EDoc2 for C#转换为输出结果模型
        /// </summary>
        /// <param name="fileType">文件类型</param>
        /// <returns>文件类型模型</returns>
        public FileType FileTypeToResultInfo(IFileType fileType)
        {
            // The State cast keeps the numeric value even when FileTypeState has no member for it,
            // since C# enum casts do not validate. fileType must not be null.
            var fileTypeInfo = new FileType
            {
                CanExtEdit = fileType.CanExtEdit,
                ContentType = fileType.ContentType,
                CustomIcon = fileType.CustomIcon,
                ExtensionName = fileType.ExtensionName,
                IconType = fileType.IconType,
                Remark = fileType.Remark,
                State = (FileTypeState)fileType.State
            };
            return fileTypeInfo;
        }
        #endregion

        #region 提醒消息
        /// <summary>
        /// 传入一个base64编码的字符串，转换为字符串
        /// </summary>
        /// <param name="str">被编码的字符串</param>
        /// <returns></returns>
        public string ConvertBase64ToString(string str)
        {
            // Null and empty input both return an empty string instead of reaching the decoder.
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            else
            {
                // Convert.FromBase64String throws FormatException for text that is not valid
                // Base64, and nothing here catches it, so the exception reaches the caller.
                var tmpByte = Convert.FromBase64String(str);
                // Bytes are decoded with Encoding.Default, so the resulting text depends on what
                // that encoding is for the running runtime and host rather than on a fixed choice
                // such as UTF-8.
                return Encoding.Default.GetString(tmpByte);
            }

        }
        #endregion
    }
}
