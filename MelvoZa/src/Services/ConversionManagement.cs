using System;
using MelvoZa.Conversion;
using MelvoZa.Document;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Conversion;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    public partial class ConversionManagement : EDoc2ServiceBase, IConversionManagement, IBaseManagement
    {
        public int GetConfigItem(string token, string type, out ConverterItem item)
        {
            return GetConfigItem(type, out item);
        }

        /// <summary>
        /// The converter of the type (null when none is configured).
        /// </summary>
        public int GetConfigItem(string type, out ConverterItem item)
        {
            item = GetConfigurations().LookupItem(type);
            return item == null ? (int)Common.EDocErrorCode.Unsuccessful : (int)Common.EDocErrorCode.Success;
        }

        public int GetFileRegionIdByFileVerId(int fileVerId, out int regionId)
        {
            _instance.FDFSManagement.GetFileStorageInfo(fileVerId, out IList<FDFS.EDoc2FileStorageInfo> storages);
            regionId = storages.Count > 0 ? storages[0].RegionId : 0;
            return (int)Common.EDocErrorCode.Success;
        }

        public int DeleteFileThumbnailByFileId(int instanceId, int fileId)
        {
            foreach (var task in _instance.DataProviderManager.ThumbnailTaskDataProvider.Query(t => t.FileId == fileId))
            {
                _instance.DataProviderManager.ThumbnailTaskDataProvider.Delete(task);
            }
            return (int)Common.EDocErrorCode.Success;
        }

        public int ReAddThumbnailTask(int regionId, int fileId, int fileVerId, string fileExtName)
        {
            var tasks = _instance.DataProviderManager.ThumbnailTaskDataProvider;
            if (tasks.QueryCount(t => t.FileVerId == fileVerId && t.State == 0) == 0)
            {
                tasks.Insert(new Data.DataEntities.DmsThumbnailTaskDataEntity { FileId = fileId, FileVerId = fileVerId, RegionId = regionId, FileExtName = fileExtName });
            }
            return (int)Common.EDocErrorCode.Success;
        }

        /// <summary>
        /// The version being edited online: the file's last one.
        /// </summary>
        public int GetOnlineEditingFileVer(int operatorId, IEDoc2File file, out IEDoc2FileVer fileVer)
        {
            return _instance.DocumentManagement.GetFileVerById(file.FileLastVerId, out fileVer);
        }

        /// <summary>
        /// The address of the region's editing server of the converter setting (null when the region has none).
        /// </summary>
        public string GetCalcOnlineEditingUrl(int fileId, int configId, int regionId)
        {
            return _instance.DataProviderManager.ConverterRegionPreviewUrlDataProvider
                .SelectFirstOrDefault(u => u.RegionId == regionId && u.ConfigId == configId)?.PreviewerUrl;
        }

        /// <summary>
        /// The conversion strategy of setting "ConversionStrategyConfig" (JSON), null when none is stored.
        /// </summary>
        public FileConversionStrategy ConversionStrategyConfig()
        {
            string json = _instance.SystemManagement.GetInstanceCfgValue("ConversionStrategyConfig", string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<FileConversionStrategy>(json);
        }

        /// <summary>
        /// The settings of the preview page.
        /// </summary>
        public List<PreviewSetting> GetPreviewSetting()
        {
            return _instance.DataProviderManager.PreviewSettingDataProvider.Select().Select(s => new PreviewSetting
            {
                SettingId = s.SettingId,
                SettingKey = s.SettingKey,
                SettingValue = s.SettingValue,
                SettingType = s.SettingType,
                IsShow = s.IsShow
            }).ToList();
        }

        /// <summary>
        /// Stores whether the setting of the preview page is shown, and its value (a setting not kept yet is added).
        /// </summary>
        public int EditPreviewSetting(PreviewSetting setting, string token)
        {
            var settings = _instance.DataProviderManager.PreviewSettingDataProvider;
            Data.DataEntities.PreviewSettingDataEntity entity = settings.SelectByPrimaryKeys(setting.SettingId);
            if (entity == null)
            {
                settings.Insert(new Data.DataEntities.PreviewSettingDataEntity
                {
                    SettingId = setting.SettingId, SettingKey = setting.SettingKey, SettingValue = setting.SettingValue, SettingType = setting.SettingType, IsShow = setting.IsShow
                });
                return (int)Common.EDocErrorCode.Success;
            }
            entity.IsShow = setting.IsShow;
            entity.SettingValue = setting.SettingValue;
            settings.Update(entity);
            return (int)Common.EDocErrorCode.Success;
        }
    }
}
