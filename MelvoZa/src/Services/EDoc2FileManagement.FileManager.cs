using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Document;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the file handlers (FileManager) ask of a file: its state, a version made in an operator's name, and
    /// the content extraction tasks of its versions.
    /// </summary>
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// Puts the file of the version in editing: the token's user checks it out (708 when another user has it).
        /// </summary>
        public int SetFileStateEdit(string token, int fileVerId)
        {
            int result = _instance.DocumentManagement.GetFileByFileVerId(token, fileVerId, out IEDoc2File file);
            return result == EDoc2WebCode.OK ? CheckOutFileVersion(token, file.FileId) : result;
        }

        private int SetFileStateOf(string token, int fileId, int fileState)
        {
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (result == EDoc2WebCode.OK)
            {
                DmsFileDataEntity entity = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
                entity.FileState = fileState;
                _instance.DataProviderManager.DmsFileDataProvider.Update(entity);
            }
            return result;
        }

        /// <summary>
        /// A new version of the file made by the operator, whatever the operator's permission: minor for strategy
        /// "minorUpgrade", else major.
        /// </summary>
        private int CreateFileVersionAs(int regionId, int operatorId, IEDoc2File file, long fileLength, string fileName, string fileExtName, out IEDoc2FileVer fileVer, string strategy)
        {
            fileVer = null;
            DmsFileDataEntity entity = _instance.DataProviderManager.DmsFileDataProvider.SelectFirstOrDefault(f => f.FileId == file.FileId && !f.IsDeleted);
            if (entity == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            int fileVerId = ((DocumentManagement)_instance.DocumentManagement).AddFileVer(regionId, entity, fileName, fileExtName, fileLength, strategy == "minorUpgrade", operatorId);
            return _instance.DocumentManagement.GetFileVerById(fileVerId, out fileVer);
        }

        /// <summary>
        /// Hands out up to limit waiting extraction tasks of the kind in the region, the oldest first: they are
        /// taken, for timeOut seconds.
        /// </summary>
        public int GetFileExtractContents(int regionId, int limit, int extractType, int timeOut, out List<EDoc2ContentExtractInfo> extractInfos)
        {
            var provider = _instance.DataProviderManager.DmsContentExtractDataProvider;
            List<DmsContentExtractDataEntity> tasks = provider.Query(t => t.RegionId == regionId && t.ExtractType == extractType && t.ExtractState == 0)
                .OrderBy(t => t.Id).Take(limit).ToList();
            foreach (DmsContentExtractDataEntity task in tasks)
            {
                task.ExtractState = 1;
                task.StartTime = DateTime.Now;
                task.TimeOut = timeOut;
                provider.Update(task);
            }
            extractInfos = tasks.Select(ToExtractInfo).ToList();
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// The newest extraction task of the version; null when it has none.
        /// </summary>
        public int GetFileExtractContent(int fileVerId, out EDoc2ContentExtractInfo extractInfo)
        {
            extractInfo = ToExtractInfo(_instance.DataProviderManager.DmsContentExtractDataProvider.Query(t => t.FileVerId == fileVerId).OrderByDescending(t => t.Id).FirstOrDefault());
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Sets the state and the extracted text of the tasks, by their ids.
        /// </summary>
        public int UpdateContentExtractTask(List<EDoc2ContentExtractInfo> extractInfos)
        {
            var provider = _instance.DataProviderManager.DmsContentExtractDataProvider;
            foreach (EDoc2ContentExtractInfo info in extractInfos)
            {
                DmsContentExtractDataEntity task = provider.SelectByPrimaryKeys(info.Id);
                if (task == null)
                {
                    return EDoc2WebCode.DS_FileNotFound;
                }
                task.ExtractState = info.ExtractState;
                task.Content = info.Content;
                provider.Update(task);
            }
            return EDoc2WebCode.OK;
        }

        public int DeleteFileExtractContents(List<int> ids)
        {
            foreach (int id in ids)
            {
                _instance.DataProviderManager.DmsContentExtractDataProvider.DeleteByPrimaryKeys(id);
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Makes every task that is not waiting wait again; count says how many.
        /// </summary>
        public int ResetFileExtractContents(out int count)
        {
            return ResetExtractTasks(t => t.ExtractState != 0, out count);
        }

        /// <summary>
        /// Makes the taken tasks whose time is out wait again; count says how many.
        /// </summary>
        public int ResetFileExtractContentsByTimeOut(out int count)
        {
            return ResetExtractTasks(t => t.ExtractState == 1 && t.StartTime.Value.AddSeconds(t.TimeOut) < DateTime.Now, out count);
        }

        private int ResetExtractTasks(Func<DmsContentExtractDataEntity, bool> which, out int count)
        {
            var provider = _instance.DataProviderManager.DmsContentExtractDataProvider;
            List<DmsContentExtractDataEntity> tasks = provider.Query(t => t.ExtractState != 0).Where(which).ToList();
            foreach (DmsContentExtractDataEntity task in tasks)
            {
                task.ExtractState = 0;
                task.StartTime = null;
                provider.Update(task);
            }
            count = tasks.Count;
            return EDoc2WebCode.OK;
        }

        private static EDoc2ContentExtractInfo ToExtractInfo(DmsContentExtractDataEntity task)
        {
            return task == null ? null : new EDoc2ContentExtractInfo
            {
                Id = task.Id,
                FileId = task.FileId,
                FileVerId = task.FileVerId,
                RegionId = task.RegionId,
                ExtractType = task.ExtractType,
                ExtractState = task.ExtractState,
                Content = task.Content,
                CreateTime = task.CreateTime,
                StartTime = task.StartTime,
                TimeOut = task.TimeOut
            };
        }
    }
}
