using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Conversion;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    public partial class ConversionManagement
    {
        /// <summary>
        /// A page (pageIndex from 1) of the conversions in the states of stateList, of extension extName and whose
        /// file name holds name (empty: any), by conversion time (newest first when descending), with their files.
        /// </summary>
        public int GetFileConversionList2(int instanceId, string extName, string name, List<ConversionState> stateList, int pageSize, int pageIndex, bool descending,
            out int recordCount, out List<IEDoc2FileConversion> fileConversions)
        {
            var states = stateList.Select(s => (int)s).ToList();
            var found = _instance.DataProviderManager.FileConversionDataProvider.Query(c => states.Contains(c.ConversionState))
                .Where(c => string.IsNullOrEmpty(extName) || string.Equals(c.FileExtName, extName, StringComparison.OrdinalIgnoreCase))
                .Select(c => DescribeConversion(JsonConvert.DeserializeObject<IEDoc2FileConversion>(JsonConvert.SerializeObject(c))))
                .Where(c => string.IsNullOrEmpty(name) || c.FileName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
            found = descending ? found.OrderByDescending(c => c.ConversionTime) : found.OrderBy(c => c.ConversionTime);
            fileConversions = Page(found.ToList(), pageIndex, pageSize, out recordCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The number of conversions in each state (of extension extName; empty or null: all).
        /// </summary>
        public int GetConversionCountGroupByState(string extName, out Dictionary<ConversionState, int> counts)
        {
            counts = _instance.DataProviderManager.FileConversionDataProvider.Select()
                .Where(c => string.IsNullOrEmpty(extName) || string.Equals(c.FileExtName, extName, StringComparison.OrdinalIgnoreCase))
                .GroupBy(c => (ConversionState)c.ConversionState).ToDictionary(g => g.Key, g => g.Count());
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The number of thumbnail tasks in each state.
        /// </summary>
        public int GetThumbnailConvCountGroupByState(out Dictionary<ConversionState, int> counts)
        {
            counts = _instance.DataProviderManager.ThumbnailTaskDataProvider.Select()
                .GroupBy(t => ThumbnailState(t.State)).ToDictionary(g => g.Key, g => g.Count());
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The state of a thumbnail task (DmsThumbnailTask.State: 0 waiting, 1 done, 2 failed).
        /// </summary>
        internal static ConversionState ThumbnailState(int state)
        {
            return state == 1 ? ConversionState.THUMBNAIL_CONVERTED : state == 2 ? ConversionState.THUMBNAIL_ERROR : ConversionState.THUMBNAIL_WAITING;
        }

        /// <summary>
        /// Fills in the conversion's file name, its folder's name, the path of folder names down to it and the version
        /// (empty when the version or its file is gone).
        /// </summary>
        public IEDoc2FileConversion DescribeConversion(IEDoc2FileConversion conversion)
        {
            conversion.FileName = conversion.FolderName = conversion.FilePath = conversion.FileVer = string.Empty;
            IEDoc2File file = null;
            if (_instance.DocumentManagement.GetFileVerById(conversion.FileVerId, out IEDoc2FileVer fileVer) == (int)EDocErrorCode.Success && fileVer != null)
            {
                conversion.FileVerNum = fileVer.File_VerNum;
                conversion.FileVer = $"{fileVer.File_VerNum}.{fileVer.File_SubVerNum}";
                _instance.DocumentManagement.GetFileById(fileVer.File_Id, out file);
            }
            if (file != null)
            {
                conversion.FileName = file.FileName;
                conversion.FolderName = _instance.EDoc2FileManagement.GetParentFolder(file.ParentFolderId)?.FolderName ?? string.Empty;
                _instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out string filePath);
                conversion.FilePath = filePath;
            }
            return conversion;
        }

        internal static List<T> Page<T>(List<T> items, int pageIndex, int pageSize, out int recordCount)
        {
            recordCount = items.Count;
            return pageSize > 0 ? items.Skip(Math.Max(0, pageIndex - 1) * pageSize).Take(pageSize).ToList() : items;
        }

        /// <summary>
        /// A page (pageNum from 1) of the reports of failed previews, by the time of their last report (newest first
        /// when descending), filtered by what is given: file name and remark (parts), extension, converter, conversion
        /// state and report state (Status).
        /// </summary>
        public int GetFileConversionReportList(string fileName, string fileExtName, string fileConverType, string fileConverState, string fileReportRemark,
            int pageSize, int pageNum, bool descending, string fileReportState, out int totalCount, out List<IEDoc2FileConvertionReport> reports)
        {
            bool byConverState = int.TryParse(fileConverState, out int converState);
            bool byStatus = int.TryParse(fileReportState, out int status);
            var found = _instance.DataProviderManager.FileConvertionReportDataProvider.Select()
                .Where(r => string.IsNullOrEmpty(fileName) || (r.FileName ?? string.Empty).IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(r => string.IsNullOrEmpty(fileReportRemark) || (r.LastReportRemark ?? string.Empty).IndexOf(fileReportRemark, StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(r => string.IsNullOrEmpty(fileExtName) || string.Equals(r.FileExtName, fileExtName, StringComparison.OrdinalIgnoreCase))
                .Where(r => string.IsNullOrEmpty(fileConverType) || string.Equals(r.FileConverType, fileConverType, StringComparison.OrdinalIgnoreCase))
                .Where(r => (!byConverState || r.FileConverState == converState) && (!byStatus || r.Status == status));
            found = descending ? found.OrderByDescending(r => r.LastReportDateTime) : found.OrderBy(r => r.LastReportDateTime);
            reports = Page(found.Cast<IEDoc2FileConvertionReport>().ToList(), pageNum, pageSize, out totalCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The reports of the version, as a JSON list of their values as strings.
        /// </summary>
        public string GetFileConversionReportDetailList(string fileVerId)
        {
            int.TryParse(fileVerId, out int verId);
            var details = _instance.DataProviderManager.FileConvertionReportDataProvider.Query(r => r.FileVerId == verId)
                .Select(r => JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(r)).ToDictionary(p => p.Key, p => Convert.ToString(p.Value)));
            return JsonConvert.SerializeObject(details);
        }

        public int DeleteFileConversionReport(string token, string fileVerId)
        {
            int.TryParse(fileVerId, out int verId);
            var reports = _instance.DataProviderManager.FileConvertionReportDataProvider;
            foreach (DmsFileConvertionReportDataEntity report in reports.Query(r => r.FileVerId == verId))
            {
                reports.Delete(report);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Marks the reports of the versions (a comma list of ids) handled, now.
        /// </summary>
        public int UpdateFileConversionReport(string fileVerIds)
        {
            var reports = _instance.DataProviderManager.FileConvertionReportDataProvider;
            foreach (string id in (fileVerIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int verId = Convert.ToInt32(id);
                foreach (DmsFileConvertionReportDataEntity report in reports.Query(r => r.FileVerId == verId))
                {
                    report.Status = 1;
                    report.LastProcessTime = DateTime.Now;
                    reports.Update(report);
                }
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
