using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Conversion;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Message;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    /// <summary>
    /// The preview diagnostics' repairs: the conversions in an error state (ConversionState ERROR_*) and the thumbnail
    /// tasks that failed (THUMBNAIL_ERROR), listed, queued again for the converter or removed.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The DmsThumbnailTask.State of a failed task (THUMBNAIL_ERROR).
        /// </summary>
        private const int ThumbnailFailed = 2;

        /// <summary>
        /// The version's conversion for the platform's device, whatever the user's permission on the file.
        /// </summary>
        public int GetFileConversion(string token, int fileId, int fileVerId, int atFileVerId, int browserPlatform, out IEDoc2FileConversion fileConversion)
        {
            return GetFileConversion(token, fileId, fileVerId, atFileVerId, 0, browserPlatform, out fileConversion);
        }

        /// <summary>
        /// Tells the file's creator that the signed-in user printed the version (a message of operation optType).
        /// </summary>
        public int SendPrintMessage(string token, int fileId, int optType, int fileVerId)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            AddMessageToMessageList(token, file.FileCreateOperator, userId, optType, (int)EDoc2MessageType.Custom, file.FileId, file.FileName, fileVerId, null,
                file.ParentFolderId, GetFolderEntity(file.ParentFolderId)?.FolderName, 0, string.Empty);
            return (int)EDocErrorCode.Success;
        }

        public int ReconvertAllConvError(string token)
        {
            return Reconvert(_instance.DataProviderManager.FileConversionDataProvider.Select().Where(IsConversionError));
        }

        public int ReconvertAllThumError(string token)
        {
            return ReconvertThumbnails(_instance.DataProviderManager.ThumbnailTaskDataProvider.Query(t => t.State == ThumbnailFailed));
        }

        /// <summary>
        /// A page (pageIndex from 1) of the conversions in an error state, of extension extName, whose file name holds
        /// fileName and whose error holds convError (empty: any), with their files; every error state is listed
        /// (sysType and convState, the page's own filter values, choose none of them).
        /// </summary>
        public int GetAllFileConvErrorEntity(string token, string extName, string convError, string fileName, int pageIndex, int pageSize, int sysType, int convState,
            out int recordCount, out List<IEDoc2FileConversion> fileConversions)
        {
            var found = _instance.DataProviderManager.FileConversionDataProvider.Select().Where(IsConversionError)
                .Where(c => string.IsNullOrEmpty(extName) || string.Equals(c.FileExtName, extName, StringComparison.OrdinalIgnoreCase))
                .Where(c => string.IsNullOrEmpty(convError) || (c.ConversionError ?? string.Empty).IndexOf(convError, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(c => _instance.ConversionManagement.DescribeConversion(JsonConvert.DeserializeObject<IEDoc2FileConversion>(JsonConvert.SerializeObject(c))))
                .Where(c => string.IsNullOrEmpty(fileName) || c.FileName.IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(c => c.ConversionTime).ToList();
            fileConversions = ConversionManagement.Page(found, pageIndex, pageSize, out recordCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (pageIndex from 1) of the thumbnail tasks in the states of convStateList, of extension extName and whose
        /// file name holds fileName (empty: any), with their files; a task keeps no error text, so none holds a convError.
        /// </summary>
        public int GetAllFileThumConvErrorEntity(string token, string extName, string convError, string fileName, int pageIndex, int pageSize, List<ConversionState> convStateList,
            out int recordCount, out List<IEDoc2ThumbnailTask> thumbnailTasks)
        {
            var found = _instance.DataProviderManager.ThumbnailTaskDataProvider.Select().Where(t => convStateList.Contains(ConversionManagement.ThumbnailState(t.State)))
                .Where(t => string.IsNullOrEmpty(extName) || string.Equals(t.FileExtName, extName, StringComparison.OrdinalIgnoreCase))
                .Where(t => string.IsNullOrEmpty(convError))
                .Select(DescribeThumbnailTask)
                .Where(t => string.IsNullOrEmpty(fileName) || t.FileName.IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(t => t.TaskId).ToList();
            thumbnailTasks = ConversionManagement.Page(found, pageIndex, pageSize, out recordCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Queues the version's conversions of the devices of sysType (0: all) again for the converter.
        /// </summary>
        public int ReconvertFileVer(string token, int fileVerId, int sysType)
        {
            return Reconvert(_instance.DataProviderManager.FileConversionDataProvider.Query(c => c.FileVerId == fileVerId).Where(c => sysType == 0 || (c.SystemType & sysType) != 0));
        }

        public int ReconvertThumFileVer(string token, int fileVerId)
        {
            return ReconvertThumbnails(_instance.DataProviderManager.ThumbnailTaskDataProvider.Query(t => t.FileVerId == fileVerId));
        }

        /// <summary>
        /// Removes the version's conversions in an error state of the devices of sysType (0: all).
        /// </summary>
        public int DeleteFileConvErrorEntity(string token, int fileVerId, int sysType)
        {
            var conversions = _instance.DataProviderManager.FileConversionDataProvider;
            foreach (DmsFileConversionDataEntity conversion in conversions.Query(c => c.FileVerId == fileVerId).Where(IsConversionError).Where(c => sysType == 0 || (c.SystemType & sysType) != 0))
            {
                conversions.Delete(conversion);
            }
            return (int)EDocErrorCode.Success;
        }

        public int DeleteThumFileConvErrorEntity(List<int> fileVerIds)
        {
            var tasks = _instance.DataProviderManager.ThumbnailTaskDataProvider;
            foreach (DmsThumbnailTaskDataEntity task in tasks.Query(t => fileVerIds.Contains(t.FileVerId) && t.State == ThumbnailFailed))
            {
                tasks.Delete(task);
            }
            return (int)EDocErrorCode.Success;
        }

        private static bool IsConversionError(DmsFileConversionDataEntity conversion)
        {
            return (conversion.ConversionState >= (int)ConversionState.ERROR_USER && conversion.ConversionState <= (int)ConversionState.ERROR_INTERNAL)
                || conversion.ConversionState == (int)ConversionState.ERROR_UNKNOWN;
        }

        /// <summary>
        /// Puts the conversions back in the converter's queue (WAITING, without their error); Unsuccessful when there is none.
        /// </summary>
        private int Reconvert(IEnumerable<DmsFileConversionDataEntity> found)
        {
            int count = 0;
            foreach (DmsFileConversionDataEntity conversion in found.ToList())
            {
                conversion.ConversionState = (int)ConversionState.WAITING;
                conversion.ConversionError = null;
                conversion.ConversionTime = DateTime.Now;
                _instance.DataProviderManager.FileConversionDataProvider.Update(conversion);
                count++;
            }
            return count > 0 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        private int ReconvertThumbnails(IEnumerable<DmsThumbnailTaskDataEntity> found)
        {
            int count = 0;
            foreach (DmsThumbnailTaskDataEntity task in found.ToList())
            {
                task.State = 0; // waiting (THUMBNAIL_WAITING)
                task.ThumbnailPath = null;
                _instance.DataProviderManager.ThumbnailTaskDataProvider.Update(task);
                count++;
            }
            return count > 0 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        private IEDoc2ThumbnailTask DescribeThumbnailTask(DmsThumbnailTaskDataEntity task)
        {
            IEDoc2FileConversion file = _instance.ConversionManagement.DescribeConversion(new IEDoc2FileConversion { FileVerId = task.FileVerId });
            return new IEDoc2ThumbnailTask
            {
                TaskId = task.TaskId, FileId = task.FileId, FileVerId = task.FileVerId, State = task.State,
                FileName = file.FileName, FolderName = file.FolderName, FilePath = file.FilePath, FileVer = file.FileVer
            };
        }
    }
}
