using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.MetaData;
using MelvoZa.OCR;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    /// <summary>
    /// The OCR types (table DmsOCRType), the folders' OCR strategies (DmsOCRStrategy, one a folder) and the OCR tasks
    /// (DmsOCRTask). The recognition itself is done by an OCR engine outside the program, which the licence's OCR
    /// module enables.
    /// </summary>
    public class OCRManagement : EDoc2ServiceBase, IOCRManagement, IBaseManagement
    {
        private const int Success = (int)EDocErrorCode.Success;
        private const int Unsuccessful = (int)EDocErrorCode.Unsuccessful;

        /// <summary>
        /// Adds the type, not yet configured (state 1), and gives it its id.
        /// </summary>
        public int AddType(EDoc2OCRType type)
        {
            var entity = new DmsOCRTypeDataEntity { TypeName = type.TypeName, MetaTypeId = type.MetaTypeId, TypeState = 1 };
            _instance.DataProviderManager.DmsOCRTypeDataProvider.Insert(entity);
            type.TypeId = entity.TypeId;
            return Success;
        }

        /// <summary>
        /// Renames the type and sets its metadata type; its configuration stays.
        /// </summary>
        public int EditType(string token, EDoc2OCRType type)
        {
            DmsOCRTypeDataEntity entity = _instance.DataProviderManager.DmsOCRTypeDataProvider.SelectByPrimaryKeys(type.TypeId);
            if (entity == null)
            {
                return Unsuccessful;
            }
            entity.TypeName = type.TypeName;
            entity.MetaTypeId = type.MetaTypeId;
            return _instance.DataProviderManager.DmsOCRTypeDataProvider.Update(entity) == 1 ? Success : Unsuccessful;
        }

        /// <summary>
        /// Sets the type's field and image configurations and its state.
        /// </summary>
        public int SaveConfig(EDoc2OCRType type)
        {
            DmsOCRTypeDataEntity entity = _instance.DataProviderManager.DmsOCRTypeDataProvider.SelectByPrimaryKeys(type.TypeId);
            if (entity == null)
            {
                return Unsuccessful;
            }
            entity.TypeConfig = type.TypeConfig;
            entity.ImageConfig = type.ImageConfig;
            entity.TypeState = type.TypeState;
            return _instance.DataProviderManager.DmsOCRTypeDataProvider.Update(entity) == 1 ? Success : Unsuccessful;
        }

        public int RemoveType(string token, int typeId)
        {
            return _instance.DataProviderManager.DmsOCRTypeDataProvider.DeleteByPrimaryKeys(typeId) == 1 ? Success : Unsuccessful;
        }

        public int GetType(int typeId, out EDoc2OCRType type)
        {
            type = _instance.DataProviderManager.DmsOCRTypeDataProvider.SelectByPrimaryKeys(typeId);
            return type == null ? Unsuccessful : Success;
        }

        public int OutTypeContent(int typeId, out EDoc2OCRType type)
        {
            return GetType(typeId, out type);
        }

        /// <summary>
        /// The types in the state (all when it is 0), by id.
        /// </summary>
        public int GetTypeList(int state, out List<EDoc2OCRType> types)
        {
            types = _instance.DataProviderManager.DmsOCRTypeDataProvider.Query(t => state == 0 || t.TypeState == state).OrderBy(t => t.TypeId).ToList<EDoc2OCRType>();
            return Success;
        }

        /// <summary>
        /// The fields and image items of the type's configuration (none when it has none).
        /// </summary>
        public int GetTypeConfig(int typeId, out List<EDoc2OCRTypeConfig> config, out List<Edoc2OCRImageConfigOutModel> imageConfig)
        {
            int result = GetType(typeId, out EDoc2OCRType type);
            config = string.IsNullOrEmpty(type?.TypeConfig) ? new List<EDoc2OCRTypeConfig>() : JsonConvert.DeserializeObject<List<EDoc2OCRTypeConfig>>(type.TypeConfig);
            imageConfig = string.IsNullOrEmpty(type?.ImageConfig) ? new List<Edoc2OCRImageConfigOutModel>() : JsonConvert.DeserializeObject<List<Edoc2OCRImageConfigOutModel>>(type.ImageConfig);
            return result;
        }

        /// <summary>
        /// Sets the folder's strategy (replacing the one it has) and gives it its id.
        /// </summary>
        public int AddStrategy(EDoc2OCRStrategy strategy)
        {
            DmsOCRStrategyDataEntity existing = _instance.DataProviderManager.DmsOCRStrategyDataProvider.SelectFirstOrDefault(s => s.FolderId == strategy.FolderId);
            strategy.StrategyId = existing?.StrategyId ?? 0;
            if (existing != null)
            {
                return EditStrategy(null, strategy);
            }
            var entity = new DmsOCRStrategyDataEntity();
            CopyStrategy(strategy, entity);
            _instance.DataProviderManager.DmsOCRStrategyDataProvider.Insert(entity);
            strategy.StrategyId = entity.StrategyId;
            return Success;
        }

        public int EditStrategy(string token, EDoc2OCRStrategy strategy)
        {
            DmsOCRStrategyDataEntity entity = _instance.DataProviderManager.DmsOCRStrategyDataProvider.SelectByPrimaryKeys(strategy.StrategyId);
            if (entity == null)
            {
                return Unsuccessful;
            }
            CopyStrategy(strategy, entity);
            return _instance.DataProviderManager.DmsOCRStrategyDataProvider.Update(entity) == 1 ? Success : Unsuccessful;
        }

        public int RemoveStrategy(string token, int strategyId)
        {
            return _instance.DataProviderManager.DmsOCRStrategyDataProvider.DeleteByPrimaryKeys(strategyId) == 1 ? Success : Unsuccessful;
        }

        /// <summary>
        /// The folder's strategy (null when it has none).
        /// </summary>
        public int GetStrategy(int folderId, out EDoc2OCRStrategy strategy)
        {
            strategy = _instance.DataProviderManager.DmsOCRStrategyDataProvider.SelectFirstOrDefault(s => s.FolderId == folderId);
            return Success;
        }

        /// <summary>
        /// The strategies in either state (all when both are 0), by id; total is how many.
        /// </summary>
        public int GetStrategyList(int state, int newState, ref int total, out List<EDoc2OCRStrategy> strategies)
        {
            strategies = _instance.DataProviderManager.DmsOCRStrategyDataProvider.Query(s => (state == 0 && newState == 0) || s.State == state || s.State == newState)
                .OrderBy(s => s.StrategyId).ToList<EDoc2OCRStrategy>();
            total = strategies.Count;
            return Success;
        }

        /// <summary>
        /// Adds the task, made now, and gives it its id.
        /// </summary>
        public int AddTask(EDoc2OCRTask task)
        {
            var entity = new DmsOCRTaskDataEntity();
            CopyTask(task, entity);
            entity.CreateTime = DateTime.Now;
            _instance.DataProviderManager.DmsOCRTaskDataProvider.Insert(entity);
            task.TaskId = entity.TaskId;
            return Success;
        }

        public int EditTask(string token, EDoc2OCRTask task)
        {
            DmsOCRTaskDataEntity entity = _instance.DataProviderManager.DmsOCRTaskDataProvider.SelectByPrimaryKeys(task.TaskId);
            if (entity == null)
            {
                return Unsuccessful;
            }
            CopyTask(task, entity);
            return _instance.DataProviderManager.DmsOCRTaskDataProvider.Update(entity) == 1 ? Success : Unsuccessful;
        }

        public int UpdateStatusByIds(string token, EDoc2OCRTaskDiscernModel model)
        {
            return UpdateTasks(model.Ids, t => t.Status = model.Status);
        }

        public int UpdateCheckState(string token, EDoc2OCRTaskVerifiedModel model)
        {
            return UpdateTasks(model.Ids, t => t.CheckState = model.CheckState);
        }

        public int RemoveTask(string token, string ids)
        {
            foreach (int id in TaskIds(ids))
            {
                _instance.DataProviderManager.DmsOCRTaskDataProvider.DeleteByPrimaryKeys(id);
            }
            return Success;
        }

        /// <summary>
        /// A page of the tasks that the search selects, newest first; count is how many it selects.
        /// </summary>
        public int GetTaskList(string token, EDoc2OCRTaskSearchModel search, out List<EDoc2OCRTaskOutModel> tasks, out int count)
        {
            List<DmsOCRTaskDataEntity> all = _instance.DataProviderManager.DmsOCRTaskDataProvider.Query(t => search.Status < 0 || t.Status == search.Status)
                .Where(t => string.IsNullOrEmpty(search.FileName) || (t.FileName ?? string.Empty).IndexOf(search.FileName, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(t => t.CreateTime).ThenByDescending(t => t.TaskId).ToList();
            count = all.Count;
            int pageSize = search.PageSize > 0 ? search.PageSize : count;
            tasks = all.Skip((Math.Max(search.PageNum, 1) - 1) * pageSize).Take(pageSize).ToList<EDoc2OCRTaskOutModel>();
            return Success;
        }

        public int GetTaskTotalCount(string token, int type, out EDoc2OCRTaskCountOutModel counts)
        {
            var all = _instance.DataProviderManager.DmsOCRTaskDataProvider.Select();
            counts = new EDoc2OCRTaskCountOutModel
            {
                Total = all.Count,
                Counts = all.GroupBy(t => type == 1 ? t.Status : t.CheckState).ToDictionary(g => g.Key, g => g.Count())
            };
            return Success;
        }

        /// <summary>
        /// The latest task of the file version (of the file's any version when FileVerId is 0), or null.
        /// </summary>
        public EDoc2OCRTask GetTask(EDoc2OCRTaskSearchForContentModel search)
        {
            return _instance.DataProviderManager.DmsOCRTaskDataProvider.Query(t => t.FileId == search.FileId && (search.FileVerId == 0 || t.FileVerId == search.FileVerId))
                .OrderByDescending(t => t.TaskId).FirstOrDefault();
        }

        /// <summary>
        /// The metadata types whose fields OCR may fill: those of files, or all with allRanges.
        /// </summary>
        public List<IEDoc2MetaType> GetMetaList(bool allRanges)
        {
            _instance.MetaDataManagement.GetAllMetaType(null, out List<IEDoc2MetaType> types, allRanges ? (int)MetaRange.All : (int)MetaRange.File);
            return types;
        }

        private int UpdateTasks(string ids, Action<DmsOCRTaskDataEntity> change)
        {
            int result = Success;
            foreach (int id in TaskIds(ids))
            {
                DmsOCRTaskDataEntity entity = _instance.DataProviderManager.DmsOCRTaskDataProvider.SelectByPrimaryKeys(id);
                if (entity == null)
                {
                    result = Unsuccessful;
                    continue;
                }
                change(entity);
                _instance.DataProviderManager.DmsOCRTaskDataProvider.Update(entity);
            }
            return result;
        }

        private static IEnumerable<int> TaskIds(string ids)
        {
            return (ids ?? string.Empty).Split(',').Select(s => int.TryParse(s, out int id) ? id : 0).Where(id => id != 0);
        }

        private static void CopyStrategy(EDoc2OCRStrategy from, EDoc2OCRStrategy to)
        {
            to.FolderId = from.FolderId;
            to.OcrType = from.OcrType;
            to.OcrTypeId = from.OcrTypeId;
            to.ModePdf = from.ModePdf;
            to.ModeImage = from.ModeImage;
            to.State = from.State;
        }

        private static void CopyTask(EDoc2OCRTask from, EDoc2OCRTask to)
        {
            to.FileId = from.FileId;
            to.FileVerId = from.FileVerId;
            to.FileName = from.FileName;
            to.OcrTypeId = from.OcrTypeId;
            to.Status = from.Status;
            to.CheckState = from.CheckState;
            to.Content = from.Content;
            to.CreateOperator = from.CreateOperator;
        }
    }
}
