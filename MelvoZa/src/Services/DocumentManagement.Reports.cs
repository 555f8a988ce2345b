using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The file reports.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// One page of the files (uploaded, not deleted) that the search condition (the XML of a search: its
        /// SearchString and SearchSort) selects, largest first unless the sort ends with "asc". The search string
        /// holds "+Field:(value)" clauses, or " and Field>=value" clauses for a database search: a file name matches
        /// a part of it; a size (FileVerSize, filesize) lies in a range "[a TO b]" whose empty bound is open.
        /// </summary>
        public int GetAllRptFileSizeSort(string token, int pageNum, int pageSize, string searchXml, ref int totalCount, ref List<IEDoc2File> files)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            XElement condition = XDocument.Parse(searchXml).Root.Element("SearchCondition");
            string search = (string)condition.Element("SearchString") ?? string.Empty;
            string sort = (string)condition.Element("SearchSort") ?? string.Empty;
            IEnumerable<DmsFileDataEntity> selected = _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading);
            foreach (Match clause in Regex.Matches(search, @"[+]?(\w+):\((.*?)\)(?=\s*[+]?\w+:\(|\s*$)"))
            {
                selected = selected.Where(FileFilter(clause.Groups[1].Value, "=", clause.Groups[2].Value.Trim()));
            }
            foreach (Match clause in Regex.Matches(search, @"\band\s+(\w+)\s*(>=|<=|=)\s*(\S+)", RegexOptions.IgnoreCase))
            {
                selected = selected.Where(FileFilter(clause.Groups[1].Value, clause.Groups[2].Value, clause.Groups[3].Value));
            }
            List<DmsFileDataEntity> ordered = sort.TrimEnd().EndsWith(" asc", StringComparison.OrdinalIgnoreCase)
                ? selected.OrderBy(f => f.FileCurSize).ToList()
                : selected.OrderByDescending(f => f.FileCurSize).ToList();
            totalCount = ordered.Count;
            files = ordered.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(ToFile).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One page of the update counts of the files whose ids filesStr lists (comma-separated) and whose name has
        /// searchString in it: their versions made from start to end, each after the first being an update, and
        /// their sizes; sorted by the count's property that sortField names (by file id when it names none).
        /// </summary>
        public int GetAllRptFileOperationCount(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string searchString, int folderId, DateTime start, DateTime end, string filesStr, ref int totalCount, ref List<IEDoc2FileOptCount> counts)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<int> fileIds = (filesStr ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            var files = _instance.DataProviderManager.DmsFileDataProvider.Query(f => fileIds.Contains(f.FileId)).Where(f => string.IsNullOrEmpty(searchString) || f.FileName.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0);
            var versions = _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => fileIds.Contains(v.FileId) && v.FileVerState == (int)EDoc2FileStatus.Normal && v.FileVerCreateTime >= start && v.FileVerCreateTime <= end).ToLookup(v => v.FileId);
            List<IEDoc2FileOptCount> all = files.Select(f => new IEDoc2FileOptCount
            {
                FileId = f.FileId,
                FileName = f.FileName,
                VerCount = versions[f.FileId].Count(),
                UpdateCount = Math.Max(versions[f.FileId].Count() - 1, 0),
                CurSize = f.FileCurSize,
                TotalSize = versions[f.FileId].Sum(v => v.FileVerSize)
            }).ToList();
            var property = typeof(IEDoc2FileOptCount).GetProperty(sortField ?? string.Empty, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)
                ?? typeof(IEDoc2FileOptCount).GetProperty(nameof(IEDoc2FileOptCount.FileId));
            all = (sortDesc ? all.OrderByDescending(c => property.GetValue(c)) : all.OrderBy(c => property.GetValue(c))).ToList();
            totalCount = all.Count;
            counts = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// At most maxCount files (uploaded, not deleted) of the folder, and with recursive also of the folders below
        /// it, sorted by the property of the file that sortField names (by file id when empty).
        /// </summary>
        public int GetChildFileList(string token, int folderId, int maxCount, string sortField, bool sortDesc, bool recursive, out List<IEDoc2File> childFileList)
        {
            childFileList = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<IEDoc2File> files = FilesBelow(folderId).Where(f => recursive || f.ParentFolderId == folderId).Select(ToFile).ToList();
            var property = typeof(IEDoc2File).GetProperty(string.IsNullOrEmpty(sortField) ? nameof(IEDoc2File.FileId) : sortField);
            childFileList = (sortDesc ? files.OrderByDescending(f => property.GetValue(f)) : files.OrderBy(f => property.GetValue(f))).Take(maxCount).ToList();
            return result;
        }

        /// <summary>
        /// One page of the files (not deleted) that someone holds in an audit, the longest held first.
        /// </summary>
        public int GetAllAuditFile(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files)
        {
            totalCount = 0;
            files = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<DmsFileDataEntity> audited = _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileCurrentOperatorId != 0).OrderBy(f => f.FileModifyTime).ToList();
            totalCount = audited.Count;
            files = audited.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(ToFile).ToList();
            return result;
        }

        /// <summary>
        /// Gives the file to the operator who holds it in its audit; operator 0 (and no name) takes it out of the audit
        /// and ends its check-out.
        /// </summary>
        public int UpdateWfFileInfo(string token, int fileId, int currentOperatorId, string currentOperatorName)
        {
            int result = CheckToken(token);
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (result != (int)EDocErrorCode.Success || file == null)
            {
                return result != (int)EDocErrorCode.Success ? result : EDoc2WebCode.DS_FileNotFound;
            }
            file.FileCurrentOperatorId = currentOperatorId;
            file.FileCurrentOperatorName = currentOperatorName;
            if (currentOperatorId == 0 && file.FileState == (int)EDoc2FileStatus.CheckedOut)
            {
                file.FileState = (int)EDoc2FileStatus.Normal;
            }
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            return result;
        }

        /// <summary>
        /// One page of the file extensions in the folder (and in the folders below it when asked), the most files
        /// first, with how many files of each and their size.
        /// </summary>
        public int GetFileTypeStatistics(string token, bool isContainChildFolder, int folderId, int pageNum, int pageSize, out int totalCount, out List<IFileTypeStatisticsEntity> statistics)
        {
            totalCount = 0;
            statistics = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<IFileTypeStatisticsEntity> all = FilesBelow(folderId).Where(f => isContainChildFolder || f.ParentFolderId == folderId)
                .GroupBy(f => (f.FileExtName ?? string.Empty).ToLowerInvariant())
                .Select(g => new IFileTypeStatisticsEntity { FileExtName = g.Key, FileCount = g.Count(), FileSize = g.Sum(f => f.FileCurSize) })
                .OrderByDescending(t => t.FileCount).ThenBy(t => t.FileExtName).ToList();
            totalCount = all.Count;
            statistics = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            return result;
        }

        /// <summary>
        /// How many files of the folder and the folders below it were made by the time.
        /// </summary>
        public int GetFilesCountByTime(int folderId, DateTime time)
        {
            return FilesBelow(folderId).Count(f => f.FileCreateTime <= time);
        }

        /// <summary>
        /// How many files of the folder and the folders below it were made from start to end.
        /// </summary>
        public int GetFilesNewCount(int folderId, DateTime start, DateTime end)
        {
            return FilesBelow(folderId).Count(f => f.FileCreateTime >= start && f.FileCreateTime <= end);
        }

        /// <summary>
        /// The files of the folder and the folders below it made from start to end, oldest first.
        /// </summary>
        public int GetFilesNewList(int folderId, DateTime start, DateTime end, out List<IEDoc2File> files)
        {
            files = FilesBelow(folderId).Where(f => f.FileCreateTime >= start && f.FileCreateTime <= end).OrderBy(f => f.FileCreateTime).Select(ToFile).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 1) of the files of the folder and the folders below it made from start to end whose name
        /// contains fileName (all when empty), oldest first; count is how many there are.
        /// </summary>
        public int GetFilesNewList(int folderId, DateTime start, DateTime end, int pageNum, int pageSize, string fileName, ref int count, ref List<IEDoc2File> files)
        {
            return PageOfFiles(FilesBelow(folderId).Where(f => f.FileCreateTime >= start && f.FileCreateTime <= end), pageNum, pageSize, fileName, ref count, ref files);
        }

        /// <summary>
        /// A page (from 1) of the files of the folder and the folders below it made by the time whose name contains
        /// fileName (all when empty), oldest first; count is how many there are.
        /// </summary>
        public int GetFilesListByTime(int folderId, DateTime time, int pageNum, int pageSize, string fileName, ref int count, ref List<IEDoc2File> files)
        {
            return PageOfFiles(FilesBelow(folderId).Where(f => f.FileCreateTime <= time), pageNum, pageSize, fileName, ref count, ref files);
        }

        /// <summary>
        /// How many files the folder and the folders below it hold.
        /// </summary>
        public int GetFileCount(int folderId)
        {
            return FilesBelow(folderId).Count;
        }

        /// <summary>
        /// For each period (a date in the MySQL DATE_FORMAT format, such as "%Y-%m-%d") from start's to end's in which
        /// files were made under the folder path (such as "1\"), the size of the files made there by its end.
        /// </summary>
        public int GetSpaceUsedList(string folderPath, string format, DateTime start, DateTime end, out List<IEDoc2SpaceUsedEntity> list)
        {
            string netFormat = format.Replace("%Y", "yyyy").Replace("%m", "MM").Replace("%d", "dd").Replace("%H", "HH");
            string first = start.ToString(netFormat), last = end.ToString(netFormat);
            var files = _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading).Where(f => (f.FilePath + "\\").StartsWith(folderPath))
                .Select(f => new { Date = f.FileCreateTime.ToString(netFormat), Size = f.FileCurSize }).ToList();
            list = files.Select(f => f.Date).Where(d => string.CompareOrdinal(d, first) >= 0 && string.CompareOrdinal(d, last) <= 0).Distinct().OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new IEDoc2SpaceUsedEntity { FileDate = d, TotalSize = files.Where(f => string.CompareOrdinal(f.Date, d) <= 0).Sum(f => f.Size) }).ToList();
            return (int)EDocErrorCode.Success;
        }

        private int PageOfFiles(IEnumerable<DmsFileDataEntity> selected, int pageNum, int pageSize, string fileName, ref int count, ref List<IEDoc2File> files)
        {
            List<DmsFileDataEntity> all = selected.Where(f => string.IsNullOrEmpty(fileName) || f.FileName.IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(f => f.FileCreateTime).ToList();
            count = all.Count;
            files = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(ToFile).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The size of the files of the folder and the folders below it made by the time.
        /// </summary>
        public int GetFileTotalSizeByTime(int folderId, DateTime time)
        {
            return (int)FilesBelow(folderId).Where(f => f.FileCreateTime <= time).Sum(f => f.FileCurSize);
        }

        /// <summary>
        /// The size of the files of the folder and the folders below it made from start to end.
        /// </summary>
        public int GetFileTotalSizeNew(int folderId, DateTime start, DateTime end)
        {
            return (int)FilesBelow(folderId).Where(f => f.FileCreateTime >= start && f.FileCreateTime <= end).Sum(f => f.FileCurSize);
        }

        /// <summary>
        /// The files (uploaded, not deleted) of the folder and the folders below it; none when there is no such folder.
        /// </summary>
        private List<DmsFileDataEntity> FilesBelow(int folderId)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return new List<DmsFileDataEntity>();
            }
            string path = folder.FolderPath, below = folder.FolderPath + "\\";
            return _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading).Where(f => f.FilePath == path || f.FilePath.StartsWith(below)).ToList();
        }

        private static Func<DmsFileDataEntity, bool> FileFilter(string field, string comparison, string value)
        {
            if (field.Equals("FileName", StringComparison.OrdinalIgnoreCase))
            {
                return f => f.FileName.IndexOf(value.Trim('"'), StringComparison.OrdinalIgnoreCase) >= 0;
            }
            if (!field.Equals("FileVerSize", StringComparison.OrdinalIgnoreCase) && !field.Equals("filesize", StringComparison.OrdinalIgnoreCase))
            {
                return f => true;
            }
            Match range = Regex.Match(value, @"^\[\s*(\S*)\s+TO\s+(\S*)\s*\]$");
            long low = long.MinValue, high = long.MaxValue;
            if (range.Success)
            {
                long.TryParse(range.Groups[1].Value, out low);
                if (!long.TryParse(range.Groups[2].Value, out high))
                {
                    high = long.MaxValue;
                }
            }
            else if (comparison == ">=" || comparison == "=")
            {
                low = long.Parse(value);
            }
            if (!range.Success && (comparison == "<=" || comparison == "="))
            {
                high = long.Parse(value);
            }
            return f => f.FileCurSize >= low && f.FileCurSize <= high;
        }
    }
}
