using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The file lists of the file reports (FileOperationManager): the files of a folder and its subfolders with
    /// their update counts, found by their properties, or listed by their ids; and whether a file of a name is in a folder.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The update counts (as the report of listed files gives them) of the files in the folder and its
        /// subfolders (every file for folder 0), with the name and account of each file's creator.
        /// </summary>
        public int GetAllRptFileOperationCount(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string searchString, int folderId, DateTime start, DateTime end, ref int totalCount, ref List<IEDoc2FileOptCount> counts)
        {
            Dictionary<int, DmsFileDataEntity> files = FilesUnder(folderId).ToDictionary(f => f.FileId);
            int result = GetAllRptFileOperationCount(token, sortField, sortDesc, pageNum, pageSize, searchString, folderId, start, end, string.Join(",", files.Keys), ref totalCount, ref counts);
            foreach (IEDoc2FileOptCount count in counts ?? new List<IEDoc2FileOptCount>())
            {
                Dto.Org.BasicInfo creator = _instance.OrgnizationManagement.GetUserBasicInfo(files[count.FileId].FileCreateOperator);
                count.CreateOperator = creator?.Name ?? string.Empty;
                count.LoginName = creator?.Account ?? string.Empty;
            }
            return result;
        }

        public int GetFileOperationCount(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string searchString, int folderId, DateTime start, DateTime end, out int totalCount, out List<IEDoc2FileOptCount> counts)
        {
            totalCount = 0;
            counts = null;
            return GetAllRptFileOperationCount(token, sortField, sortDesc, pageNum, pageSize, searchString, folderId, start, end, ref totalCount, ref counts);
        }

        /// <summary>
        /// The ids of a page (from 1) of the files in the folder and its subfolders (every file for a folder below
        /// 1) whose properties match the ones given: the name and remark hold the text, the extension, version
        /// number, creator, modifier and security level are the ones given; a code is given to no file. An empty
        /// text, 0 and DateTime.MinValue.Date leave their property out. sortField names the column (file_name ...).
        /// </summary>
        public int GetAllFileList(string token, int pageNum, int pageSize, string sortField, bool sortDesc, int folderId, string fileName, string fileCode, int creator, DateTime createStart, DateTime createEnd,
            int modifier, DateTime modifyStart, DateTime modifyEnd, int securityLevelId, string verNumStr, string extName, string remark, ref List<int> fileIds, ref int totalCount)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DateTime none = DateTime.MinValue.Date;
            IEnumerable<DmsFileDataEntity> files = FilesUnder(folderId).Where(f =>
                (string.IsNullOrEmpty(fileName) || f.FileName.IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0)
                && string.IsNullOrEmpty(fileCode)
                && (creator == 0 || f.FileCreateOperator == creator)
                && (createStart == none || f.FileCreateTime >= createStart) && (createEnd == none || f.FileCreateTime <= createEnd)
                && (modifier == 0 || f.FileModifyOperator == modifier)
                && (modifyStart == none || f.FileModifyTime >= modifyStart) && (modifyEnd == none || f.FileModifyTime <= modifyEnd)
                && (securityLevelId == 0 || f.SecurityLevelId == securityLevelId)
                && (string.IsNullOrEmpty(verNumStr) || ToFile(f).FileCurVerNumStr == verNumStr)
                && (string.IsNullOrEmpty(extName) || string.Equals((f.FileExtName ?? string.Empty).TrimStart('.'), extName.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(remark) || (f.FileRemark ?? string.Empty).IndexOf(remark, StringComparison.OrdinalIgnoreCase) >= 0));
            Func<DmsFileDataEntity, object> key = ListSortKey(sortField);
            List<DmsFileDataEntity> sorted = (sortDesc ? files.OrderByDescending(key) : files.OrderBy(key)).ToList();
            totalCount = sorted.Count;
            fileIds = sorted.Skip((Math.Max(1, pageNum) - 1) * pageSize).Take(pageSize).Select(f => f.FileId).ToList();
            return result;
        }

        /// <summary>
        /// The files of the ids (comma-separated) as the folder lists give them.
        /// </summary>
        public int GetFileByFileIds(string token, string fileIds, int viewId, string argsXml, out IDocListInfo docListInfo)
        {
            return GetMapFiles(token, fileIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(), viewId, argsXml, out docListInfo);
        }

        /// <summary>
        /// The id of the file of the name in the folder (0 when there is none), and whether there is one.
        /// </summary>
        public int ExistsFile(string token, int folderId, string fileName, out bool fileExists)
        {
            ExistsFile(token, folderId, fileName, false, out IEDoc2File file);
            fileExists = file != null;
            return file?.FileId ?? 0;
        }

        private IEnumerable<DmsFileDataEntity> FilesUnder(int folderId)
        {
            string path = folderId > 0 ? GetFolderEntity(folderId)?.FolderPath ?? "-" : null;
            return _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading)
                .Where(f => path == null || f.FilePath == path || f.FilePath.StartsWith(path + PathSeparator));
        }

        private static Func<DmsFileDataEntity, object> ListSortKey(string sortField)
        {
            switch (sortField)
            {
                case "file_name": return f => f.FileName;
                case "file_curSize": return f => f.FileCurSize;
                case "file_lastVerExtName": return f => f.FileExtName;
                case "file_createTime": return f => f.FileCreateTime;
                case "file_createOperator": return f => f.FileCreateOperator;
                case "file_modifyOperator": return f => f.FileModifyOperator;
                case "file_remark": return f => f.FileRemark;
                case "file_modifyTime": return f => f.FileModifyTime;
                default: return f => f.FileId;
            }
        }

        /// <summary>
        /// The file of the name in the folder, in any state but deleted (0 and null when there is none).
        /// </summary>
        public int GetFileByName(string token, int folderId, string fileName, out IEDoc2File file)
        {
            return ExistsFile(token, folderId, fileName, false, out file);
        }
    }
}
