using System;
using System.Collections.Generic;
using System.IO;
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
        /// The converters of file ConverterConfig.json beside the program.
        /// </summary>
        public ConverterConfigurations GetConfigurations()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "ConverterConfig.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<ConverterConfigurations>(File.ReadAllText(path)) : new ConverterConfigurations();
        }

        public ConverterConfigurations Configurations()
        {
            return GetConfigurations();
        }

        /// <summary>
        /// The conversion of the version (of the file's current one when no version is named) for the platform's device.
        /// </summary>
        public IEDoc2FileConversion GetFileConversion(int fileId, int fileVerId, int browserPlatform)
        {
            if (fileVerId == 0 && _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file) == (int)EDocErrorCode.Success && file != null)
            {
                GetCurPreviewFileVer(null, file, out IEDoc2FileVer fileVer);
                fileVerId = fileVer == null ? 0 : fileVer.File_VerId;
            }
            int device = DeviceOf(browserPlatform);
            return GetAllPlatformFileConversions(fileId, fileVerId).FirstOrDefault(c => device == 0 || (c.SystemType & device) == device);
        }

        public List<IEDoc2FileConversion> GetAllPlatformFileConversions(int fileId, int fileVerId)
        {
            return _instance.DataProviderManager.FileConversionDataProvider.Query(c => c.FileVerId == fileVerId)
                .OrderBy(c => c.Id)
                .Select(c => JsonConvert.DeserializeObject<IEDoc2FileConversion>(JsonConvert.SerializeObject(c)))
                .ToList();
        }

        /// <summary>
        /// The state of the version's conversion for the platform (NotConvert when it has none).
        /// </summary>
        public int GetConvertStatus(int fileVerId, int browserPlatform, out int convertStatus)
        {
            IEDoc2FileConversion conversion = GetFileConversion(0, fileVerId, browserPlatform);
            convertStatus = conversion == null ? (int)OdcState.NotConvert : conversion.ConversionState;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Queues or stores the version's conversion by its converter: the record of that converter takes the new
        /// values and the devices of SystemType besides its own.
        /// </summary>
        public int UpdateFileConversion(EDoc2FileConversionInfo conversionInfo, bool isPreview)
        {
            var provider = _instance.DataProviderManager.FileConversionDataProvider;
            DmsFileConversionDataEntity entity = provider.SelectFirstOrDefault(c => c.FileVerId == conversionInfo.FileVerId && c.ConversionType == conversionInfo.ConversionType);
            int systemType = conversionInfo.SystemType | (entity == null ? 0 : entity.SystemType);
            int id = entity == null ? 0 : entity.Id;
            entity = JsonConvert.DeserializeObject<DmsFileConversionDataEntity>(JsonConvert.SerializeObject(conversionInfo));
            entity.Id = id;
            entity.SystemType = systemType;
            entity.ConversionTime = DateTime.Now;
            if (entity.RegionId == 0)
            {
                GetFileRegionIdByFileVerId(entity.FileVerId, out int regionId);
                entity.RegionId = regionId;
            }
            if (id == 0)
            {
                provider.Insert(entity);
            }
            else
            {
                provider.Update(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        public int UpdateFileConversionState(int fileVerId, int conversionState, int browserPlatform)
        {
            int device = DeviceOf(browserPlatform);
            var provider = _instance.DataProviderManager.FileConversionDataProvider;
            foreach (DmsFileConversionDataEntity entity in provider.Query(c => c.FileVerId == fileVerId).Where(c => device == 0 || (c.SystemType & device) == device))
            {
                entity.ConversionState = conversionState;
                provider.Update(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Moves the version's waiting conversion to the head of the queue.
        /// </summary>
        public int JumpFileConversion(int fileVerId, int browserPlatform)
        {
            var provider = _instance.DataProviderManager.FileConversionDataProvider;
            int priority = provider.Select().Select(c => c.Priority).DefaultIfEmpty(0).Max() + 1;
            int device = DeviceOf(browserPlatform);
            foreach (DmsFileConversionDataEntity entity in provider.Query(c => c.FileVerId == fileVerId && c.ConversionState < (int)PreviewConversionStates.FileConverting).Where(c => device == 0 || (c.SystemType & device) == device))
            {
                entity.Priority = priority;
                provider.Update(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The file and version a preview shows, the converters enabled for its extension on the platform (licensed
        /// ones only), all converters, and the version's conversion.
        /// </summary>
        public int FillEDoc2ConverterList(PreviewParamInfo paramInfo, ref IEDoc2File file, ref IEDoc2FileVer fileVer, ref List<ConverterItem> converterList,
            ref List<ConverterItem> allConverterList, ref IEDoc2FileVer atFileVer, ref IEDoc2FileConversion conversion, ref bool previewByFileId, ref bool isViewDraft)
        {
            var documents = _instance.DocumentManagement;
            previewByFileId = paramInfo.FileVerId == 0;
            if (!previewByFileId)
            {
                documents.GetFileVerById(paramInfo.FileVerId, out fileVer);
            }
            int fileId = fileVer != null ? fileVer.File_Id : paramInfo.FileId;
            if (documents.GetFileById(fileId, out file) != (int)EDocErrorCode.Success || file == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            if (fileVer == null)
            {
                GetCurPreviewFileVer(paramInfo.Token, file, out fileVer);
            }
            if (fileVer == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            if (paramInfo.AtFileVerId > 0)
            {
                documents.GetFileVerById(paramInfo.AtFileVerId, out atFileVer);
            }
            string extName = fileVer.File_VerExtName;
            var license = _instance.SystemManagement.GetLicenseInfo();
            allConverterList = GetConfigurations().ConverterItems;
            converterList = allConverterList.Where(c => (string.IsNullOrEmpty(c.RequiredLicMdlName) || (license != null && license.IsModuleEnable(c.RequiredLicMdlName)))
                && ("," + c.SupportExts + ",").IndexOf("," + extName + ",", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            conversion = GetFileConversion(file.FileId, fileVer.File_VerId, paramInfo.BrowserPlatform);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether the conversion strategy lets the file be converted: always without a strategy, else when a rule
        /// of the strategy names its extension ("FileExtName", comma separated).
        /// </summary>
        public bool ConversionStrategyConfigExistRule(string fileExtName, long fileSize, string filePath, bool isThumbnail)
        {
            var strategy = ConversionStrategyConfig();
            if (strategy == null || strategy.StrategyRuleList == null || strategy.StrategyRuleList.Count == 0)
            {
                return true;
            }
            return strategy.StrategyRuleList.Any(rule => rule.TryGetValue("FileExtName", out object extNames)
                && ("," + extNames + ",").IndexOf("," + fileExtName + ",", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The images beside the file in its folder that the user may preview (the file and up to leftSize before it,
        /// or up to rightSize after it when isRightScroll), by id: their ids, versions, names, thumbnail and image addresses.
        /// </summary>
        public int GetPreviewAndThumbailData(string token, string previewToken, int fileId, int fileVerId, int requiredPerm, int leftSize, int rightSize,
            bool isPublish, string publishCode, int shareCode, int sharePerm, int browserPlatform, out List<int> imageIdList, out List<int> imageFileVerIdList,
            out List<string> imageNames, out List<string> thumbnailData, out List<string> previewData, bool isRightScroll = false)
        {
            imageIdList = new List<int>();
            imageFileVerIdList = new List<int>();
            imageNames = new List<string>();
            thumbnailData = new List<string>();
            previewData = new List<string>();
            if (_instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file) != (int)EDocErrorCode.Success || file == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            GetConfigItem("ImageConverter", out ConverterItem images);
            string imageExts = "," + (images == null ? string.Empty : images.SupportExts) + ",";
            var siblings = _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == file.ParentFolderId && !f.IsDeleted)
                .Where(f => (isRightScroll ? f.FileId > fileId : f.FileId <= fileId) && imageExts.IndexOf("," + f.FileExtName + ",", StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(f => _instance.EDoc2FileManagement.CalculatePermission(token, f.FileId, out int permission) == (int)EDocErrorCode.Success && (permission & requiredPerm) == requiredPerm)
                .OrderBy(f => f.FileId).ToList();
            siblings = isRightScroll ? siblings.Take(rightSize).ToList() : siblings.Skip(Math.Max(0, siblings.Count - leftSize - 1)).ToList();
            foreach (var image in siblings)
            {
                int verId = image.FileId == fileId && fileVerId > 0 ? fileVerId : image.FileCurVerId > 0 ? image.FileCurVerId : image.FileLastVerId;
                imageIdList.Add(image.FileId);
                imageFileVerIdList.Add(verId);
                imageNames.Add(image.FileName);
                thumbnailData.Add("/Thumbnails/default/" + image.FileId + ".jpg");
                previewData.Add("/Preview/GetImageFile?x=" + image.FileId + "," + verId + "," + previewToken + "&browserPlatform=" + browserPlatform);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Queues the version's thumbnail task and its content extraction.
        /// </summary>
        public int AddThumbnailAndExtractInfo(int regionId, int fileId, int fileVerId, string fileExtName, bool isForce)
        {
            ReAddThumbnailTask(regionId, fileId, fileVerId, fileExtName);
            var extracts = _instance.DataProviderManager.DmsContentExtractDataProvider;
            if (isForce || extracts.QueryCount(t => t.FileVerId == fileVerId) == 0)
            {
                extracts.Insert(new DmsContentExtractDataEntity { FileId = fileId, FileVerId = fileVerId, RegionId = regionId, CreateTime = DateTime.Now });
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The client device (ClientDevice) of a browser platform; 0 (any) for an unknown one.
        /// </summary>
        private static int DeviceOf(int browserPlatform)
        {
            switch (browserPlatform)
            {
                case 1: return (int)ClientDevice.PC;
                case 2: return (int)ClientDevice.Phone;
                case 4: return (int)ClientDevice.H5;
                default: return 0;
            }
        }
    }
}
