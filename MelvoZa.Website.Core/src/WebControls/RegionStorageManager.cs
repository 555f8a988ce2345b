/*
 * Handles the volume (region storage) requests of the web layer. Each public handler reads its
 * inputs from the posted form through PageHelper and calls the managers behind
 * WebsiteUtility.Instance. It then writes a numeric code under result["result"], plus any payload
 * keys, into the caller's dictionary. The list handlers merge each storage's fields with its
 * region name, its file count and the sort order of the StorageManagement storage rule whose
 * RuleValue is the storage id. Storages and rules are linked only through that RuleValue text: one
 * handler creates a rule and storage rule on first lookup, another renumbers their sort order. The
 * local-path handler either scans the local root directory or forwards the same request to another
 * region's server.
 */
namespace MelvoZa.Website.WebControls
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.IO;
    using System.Linq;
    using MelvoZa.Api.Region;
    using MelvoZa.Common;
    using MelvoZa.Common.HttpRequest;
    using MelvoZa.Dto;
    using MelvoZa.FDFS;
    using MelvoZa.FDFS.Storage;
    using MelvoZa.Package.Log;
    using MelvoZa.Platform;
    using MelvoZa.Region;
    using MelvoZa.Rule;
    using Newtonsoft.Json;

    /// <summary>
    /// 卷管理类
    /// </summary>
    public class RegionStorageManager : RichClientControl
    {
        /// <summary>
        /// 根据区域Id获取区域卷信息
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void GetRegionStorageByRegionId(Dictionary<string, object> result)
        {
            // A missing or non-numeric regionId falls back to 0. If the region lookup gives null,
            // the handler returns code 3001 with no list.
            var regionId = PageHelper.GetFormValue("regionId", 0);
            IEDoc2Region region;
            WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);
            if (region == null)
            {
                result["result"] = 3001;
                return;
            }

            IList<EDoc2RegionStorage> regionStorages;
            // This code is replaced by the storage-rule lookup below, so result["result"] ends up
            // holding that lookup's code.
            int ret = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageByRegionId(regionId, out regionStorages);
            var list = new List<dynamic>();

            IList<EDoc2StorageRule> storageRuleList;
            // Storage rules are loaded once, before the loop, and each storage is matched against
            // them in memory.
            ret = WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.StorageManagement, out storageRuleList);

            foreach (EDoc2RegionStorage storage in regionStorages)
            {
                long statisticsFileCount;
                // Called once per storage with the storage id as the argument; the count becomes
                // FileTotalCount.
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FileEntityInfoManager.GetFileTotalCountByRegionId(storage.StorageId, out statisticsFileCount);
                // An ExpandoObject keeps the properties exactly as assigned here, so the
                // serialized row has these names.
                dynamic dynamicEntity = new ExpandoObject();
                dynamicEntity.StorageId = storage.StorageId;
                dynamicEntity.RegionId = storage.RegionId;
                dynamicEntity.StoragePath = storage.StoragePath;
                dynamicEntity.StoragePlatform = storage.StoragePlatform;
                dynamicEntity.FileStorageType = storage.FileStorageType;
                dynamicEntity.StorageType = storage.StorageType;
                dynamicEntity.StorageStatus = storage.StorageStatus;
                dynamicEntity.ReservedSpace = storage.ReservedSpace;
                dynamicEntity.ReservedUnit = storage.ReservedUnit;
                dynamicEntity.ReservedUnit = storage.ReservedUnit;
                dynamicEntity.StorageConfigList = storage.StorageConfigList;
                dynamicEntity.TotalSpace = storage.TotalSpace;
                dynamicEntity.UsedSpace = storage.UsedSpace;
                dynamicEntity.AvailableSpace = storage.AvailableSpace;
                dynamicEntity.StorageName = storage.StorageName;
                // Every row carries the name of the single region fetched at the top of the
                // method.
                dynamicEntity.RegionName = region.RegionName;
                dynamicEntity.FileTotalCount = statisticsFileCount;

                // A storage matches a rule whose Rule is non-null, has type Storage and has a
                // RuleValue equal to the storage id in decimal text; storage 12 matches RuleValue
                // "12". If several rules match, the first one in list order wins.
                EDoc2StorageRule storageRule = storageRuleList.FirstOrDefault(s => s.Rule != null && s.Rule.RuleType == EDoc2RuleType.Storage && s.Rule.RuleValue == storage.StorageId.ToString());
                if (storageRule != null)
                {
                    dynamicEntity.Sort = storageRule.RuleSort;
                    dynamicEntity.StorageRuleId = storageRule.StorageRuleId;
                }
                else
                {
                    // Storages without a matching rule report Sort 0 and StorageRuleId 0, so they
                    // sort ahead of any ranked storage, whose sort starts at 1.
                    dynamicEntity.Sort = 0;
                    dynamicEntity.StorageRuleId = 0;
                }
                list.Add(dynamicEntity);
            }

            // The caller reads the rows from RegionStorageList and the code from result.
            result["RegionStorageList"] = list;
            result["result"] = ret;
        }

        /// <summary>
        /// 获取卷列表
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void GetAllStorageInfoForWeb(Dictionary<string, object> result)
        {
            var data = PageHelper.GetFormValue("data");
            var list = new List<dynamic>();

            IList<EDoc2StorageRule> storageRuleList;
            // Here the rule lookup runs first, so its code is replaced by the code from
            // GetAllRegionStorage on the next call.
            int ret = WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.StorageManagement, out storageRuleList);

            IList<EDoc2RegionStorage> regionStorages;
            // Covers the storages of every region, not just one.
            ret = WebsiteUtility.Instance.RegionStorageManagement.GetAllRegionStorage(out regionStorages);
            foreach (EDoc2RegionStorage storage in regionStorages)
            {
                int regionId = storage.RegionId;
                int storageId = storage.StorageId;
                IEDoc2Region region;
                // The region is looked up per storage. A storage whose region is not found still
                // gets a row, with an empty RegionName.
                WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);
                long statisticsFileCount;
                // One file-count query per storage, keyed by the storage id.
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FileEntityInfoManager.GetFileTotalCountByRegionId(storageId, out statisticsFileCount);
                dynamic dynamicEntity = new ExpandoObject();
                dynamicEntity.StorageId = storage.StorageId;
                dynamicEntity.RegionId = storage.RegionId;
                dynamicEntity.StoragePath = storage.StoragePath;
                dynamicEntity.StoragePlatform = storage.StoragePlatform;
                dynamicEntity.FileStorageType = storage.FileStorageType;
                dynamicEntity.StorageType = storage.StorageType;
                dynamicEntity.StorageStatus = storage.StorageStatus;
                dynamicEntity.ReservedSpace = storage.ReservedSpace;
                dynamicEntity.ReservedUnit = storage.ReservedUnit;
                dynamicEntity.ReservedUnit = storage.ReservedUnit;
                dynamicEntity.StorageConfigList = storage.StorageConfigList;
                dynamicEntity.TotalSpace = storage.TotalSpace;
                dynamicEntity.UsedSpace = storage.UsedSpace;
                dynamicEntity.AvailableSpace = storage.AvailableSpace;
                dynamicEntity.StorageName = storage.StorageName;
                // Falls back to an empty string so a missing region does not stop the listing.
                dynamicEntity.RegionName = region != null ? region.RegionName : string.Empty;
                dynamicEntity.FileTotalCount = statisticsFileCount;

                // Uses the same matching rule as the single-region list: rule type Storage and
                // RuleValue equal to the storage id text.
                EDoc2StorageRule storageRule = storageRuleList.FirstOrDefault(s => s.Rule != null && s.Rule.RuleType == EDoc2RuleType.Storage && s.Rule.RuleValue == storage.StorageId.ToString());
                if (storageRule != null)
                {
                    dynamicEntity.Sort = storageRule.RuleSort;
                    dynamicEntity.StorageRuleId = storageRule.StorageRuleId;
                }
                else
                {
                    // An unranked storage gets 0 for both fields.
                    dynamicEntity.Sort = 0;
                    dynamicEntity.StorageRuleId = 0;
                }
                list.Add(dynamicEntity);
            }

            // The shape of the result matches GetRegionStorageByRegionId, so one client renderer
            // can handle either response.
            result["RegionStorageList"] = list;
            result["result"] = ret;
        }

        /// <summary>
        /// 获取卷列表
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void GetAllStorageInfoForFto(Dictionary<string, object> result)
        {
            var data = PageHelper.GetFormValue("data");
            var list = new List<dynamic>();

            IList<EDoc2StorageRule> storageRuleList;
            // Builds exactly the same rows and codes as GetAllStorageInfoForWeb; the two methods
            // differ only in the name the caller uses.
            int ret = WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.StorageManagement, out storageRuleList);

            IList<EDoc2RegionStorage> regionStorages;
            // The final result code comes from this call, not from the rule lookup above.
            ret = WebsiteUtility.Instance.RegionStorageManagement.GetAllRegionStorage(out regionStorages);
            foreach (EDoc2RegionStorage storage in regionStorages)
            {
                int regionId = storage.RegionId;
                int storageId = storage.StorageId;
                IEDoc2Region region;
                WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);
                long statisticsFileCount;
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FileEntityInfoManager.GetFileTotalCountByRegionId(storageId, out statisticsFileCount);
                dynamic dynamicEntity = new ExpandoObject();
                dynamicEntity.StorageId = storage.StorageId;
                dynamicEntity.RegionId = storage.RegionId;
                dynamicEntity.StoragePath = storage.StoragePath;
                dynamicEntity.StoragePlatform = storage.StoragePlatform;
                dynamicEntity.FileStorageType = storage.FileStorageType;
                dynamicEntity.StorageType = storage.StorageType;
                dynamicEntity.StorageStatus = storage.StorageStatus;
                dynamicEntity.ReservedSpace = storage.ReservedSpace;
                dynamicEntity.ReservedUnit = storage.ReservedUnit;
                dynamicEntity.ReservedUnit = storage.ReservedUnit;
                dynamicEntity.StorageConfigList = storage.StorageConfigList;
                dynamicEntity.TotalSpace = storage.TotalSpace;
                dynamicEntity.UsedSpace = storage.UsedSpace;
                dynamicEntity.AvailableSpace = storage.AvailableSpace;
                dynamicEntity.StorageName = storage.StorageName;
                // An empty name stands in for a region that could not be found.
                dynamicEntity.RegionName = region != null ? region.RegionName : string.Empty;
                dynamicEntity.FileTotalCount = statisticsFileCount;

                // Only the first rule whose RuleValue equals the storage id is used.
                EDoc2StorageRule storageRule = storageRuleList.FirstOrDefault(s => s.Rule != null && s.Rule.RuleType == EDoc2RuleType.Storage && s.Rule.RuleValue == storage.StorageId.ToString());
                if (storageRule != null)
                {
                    dynamicEntity.Sort = storageRule.RuleSort;
                    dynamicEntity.StorageRuleId = storageRule.StorageRuleId;
                }
                else
                {
                    dynamicEntity.Sort = 0;
                    dynamicEntity.StorageRuleId = 0;
                }
                list.Add(dynamicEntity);
            }

            result["RegionStorageList"] = list;
            result["result"] = ret;
        }

        /// <summary>
        /// 设置卷排序
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void SetRegionStoragetRuleSort(Dictionary<string, object> result)
        {
            // The token authorises each UpdateStorageRule call in the loop.
            string token = WebsiteUtility.CurrentUserToken;
            string data = PageHelper.GetFormValue("data", "");
            // An empty or missing list changes nothing and still reports success.
            if (string.IsNullOrEmpty(data))
            {
                result["result"] = 0;
                return;
            }
            // The data is a comma-separated list of storage rule ids in the wanted order, and
            // position i becomes RuleSort i+1. For "7,3,9", rule 7 gets 1, rule 3 gets 2 and rule
            // 9 gets 3. An entry that does not parse, or an id that is not found, is skipped but
            // still uses up its position: "7,x,9" gives rule 9 sort 3.
            string[] storageRuleIdArray = data.Split(",");
            for (int i = 0; i < storageRuleIdArray.Length; i++)
            {
                int storageRuleId;
                if (int.TryParse(storageRuleIdArray[i], out storageRuleId))
                {
                    EDoc2StorageRule storageRule = null;
                    // The rule is passed by ref and stays null when the id is unknown.
                    WebsiteUtility.Instance.FDFSManagement.GetStorageRuleById(storageRuleId, ref storageRule);
                    if (storageRule != null)
                    {
                        storageRule.RuleSort = i + 1;
                        // The update's return code is not checked; each rule is saved on its own,
                        // so a failure part-way leaves earlier rules already renumbered.
                        WebsiteUtility.Instance.FDFSManagement.UpdateStorageRule(token, storageRule);
                    }
                }
            }
            // Reports 0 whatever the individual updates returned.
            result["result"] = 0;
        }

        /// <summary>
        /// 根据卷id获取卷信息
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void GetRegionStorageById(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            // A missing storageId becomes 0 and is passed to the lookup as is.
            var storageId = PageHelper.GetFormValue("storageId", 0);
            EDoc2RegionStorage entity;
            int ret = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageById(storageId, out entity);
            // A found entity always reports 0. Otherwise the lookup's own code is passed back and
            // no RegionStorageInfo key is set.
            if (entity != null)
            {
                result["RegionStorageInfo"] = entity;
                result["result"] = 0;
                return;
            }
            result["result"] = ret;
        }

        /// <summary>
        /// 创建卷信息
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void CreateRegionStorage(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            // Missing numeric fields default to 0, except reservedUnit, which defaults to 3.
            var regionId = PageHelper.GetFormValue("regionId", 0);
            var fileStorageType = PageHelper.GetFormValue("fileStorageType", 0);
            var storageStatus = PageHelper.GetFormValue("storageStatus", 0);
            var reservedUnit = PageHelper.GetFormValue("reservedUnit", 3);
            var reservedSpace = PageHelper.GetFormValue("reservedSpace", 0L);
            var storagePath = PageHelper.GetFormValue("storagePath", string.Empty);
            var storagePlatform = PageHelper.GetFormValue("storagePlatform", 0);
            var storageName = PageHelper.GetFormValue("storageName", string.Empty);

            // The integer is cast straight to the enum with no range check, and it decides which
            // config source is used below.
            StoragePlatform fileStoragePlatform = (StoragePlatform)storagePlatform;
            List<EDoc2RegionStorageConfig> storageConfigList = null;
            // A Local platform builds its config from two form fields under the fixed names
            // STG_MountType and STG_MountPath. Every other platform takes a JSON array of config
            // entries from the storageConfig field.
            if (fileStoragePlatform == StoragePlatform.Local)
            {
                string mountType = PageHelper.GetFormValue("mountType", "0");
                string mountPath = PageHelper.GetFormValue("mountPath", string.Empty);
                storageConfigList = new List<EDoc2RegionStorageConfig>
                    {
                        new EDoc2RegionStorageConfig
                        {
                            ConfigName = "STG_MountType",
                            Value = mountType
                        },
                        new EDoc2RegionStorageConfig
                        {
                            ConfigName = "STG_MountPath",
                            Value = mountPath
                        },
                    };
            }
            else
            {
                storageConfigList = JsonConvert.DeserializeObject<List<EDoc2RegionStorageConfig>>(PageHelper.GetFormValue("storageConfig", string.Empty));
            }

            // One timestamp is used for both CreateTime and UpdateTime, so a new record shows them
            // equal.
            var currentTime = System.DateTime.Now;
            var entity = new EDoc2RegionStorage
            {
                RegionId = regionId,
                FileStorageType = (MelvoZa.FDFS.FileStorageType)(ushort)fileStorageType,
                ReservedSpace = reservedSpace,
                ReservedUnit = (StorageReservedUnit)reservedUnit,
                StoragePath = storagePath,
                StorageName = storageName,
                StoragePlatform = fileStoragePlatform,
                StorageStatus = (RegionStorageStatus)storageStatus,
                StorageConfigList = storageConfigList,
                CreateTime = currentTime,
                UpdateTime = currentTime
            };

            int newStorageId;
            // The new id is returned alongside the manager's code, so the client can address the
            // storage it just created.
            int ret = WebsiteUtility.Instance.RegionStorageManagement.CreateRegionStorage(token, entity, true, out newStorageId);
            result["storageId"] = newStorageId;
            result["result"] = ret;
        }

        /// <summary>
        /// 修改卷信息
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void UpdateRegionStorage(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            // Only the status, reserved space and unit, name and config come from the form. The
            // region, path, platform and file storage type are kept from the stored record.
            var storageId = PageHelper.GetFormValue("storageId", 0);
            var storageStatus = PageHelper.GetFormValue("storageStatus", 0);
            var reservedUnit = PageHelper.GetFormValue("reservedUnit", 3);
            var reservedSpace = PageHelper.GetFormValue("reservedSpace", 0L);
            var storageName = PageHelper.GetFormValue("storageName", string.Empty);

            EDoc2RegionStorage entity;
            int ret = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageById(storageId, out entity);
            // A non-zero lookup code is returned as is. A zero code with no entity gives 902.
            if (ret != 0)
            {
                result["result"] = ret;
                return;
            }
            if (entity == null)
            {
                result["result"] = 902;
                return;
            }

            List<EDoc2RegionStorageConfig> storageConfigList = null;
            // The stored platform, not a form value, decides whether config comes from the mount
            // fields or from the storageConfig JSON.
            if (entity.StoragePlatform == StoragePlatform.Local)
            {
                string mountType = PageHelper.GetFormValue("mountType", "0");
                string mountPath = PageHelper.GetFormValue("mountPath", string.Empty);
                storageConfigList = new List<EDoc2RegionStorageConfig>
                    {
                        new EDoc2RegionStorageConfig
                        {
                            ConfigName = "STG_MountType",
                            Value = mountType
                        },
                        new EDoc2RegionStorageConfig
                        {
                            ConfigName = "STG_MountPath",
                            Value = mountPath
                        },
                    };
            }
            else
            {
                storageConfigList = JsonConvert.DeserializeObject<List<EDoc2RegionStorageConfig>>(PageHelper.GetFormValue("storageConfig", string.Empty));
            }

            // The fields below overwrite the stored values. The config list is replaced as a
            // whole, not merged with the existing entries.
            entity.ReservedSpace = reservedSpace;
            entity.ReservedUnit = (StorageReservedUnit)reservedUnit;
            entity.StorageStatus = (RegionStorageStatus)storageStatus;
            entity.UpdateTime = System.DateTime.Now;
            entity.StorageConfigList = storageConfigList;
            entity.StorageName = storageName;

            ret = WebsiteUtility.Instance.RegionStorageManagement.UpdateRegionStorage(token, entity);
            result["result"] = ret;
        }

        /// <summary>
        /// 删除卷
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void DeleteRegionStorageById(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var storageId = PageHelper.GetFormValue("storageId", 0);
            // The deleted id is echoed back together with the manager's code.
            int ret = WebsiteUtility.Instance.RegionStorageManagement.DeleteRegionStorage(token, storageId);

            result["storageId"] = storageId;
            result["result"] = ret;
        }

        /// <summary>
        /// 刷新卷空间
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void RefreshStorageSpace(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var storageId = PageHelper.GetFormValue("storageId", 0);

            EDoc2RegionStorage entity;
            // Space is refreshed only after a successful lookup; a failed lookup returns its code
            // straight away.
            int ret = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageById(storageId, out entity);
            if (ret != 0)
            {
                result["result"] = ret;
                return;
            }
            // The code from the cache update becomes the handler's result.
            ret = WebsiteUtility.Instance.RegionStorageManagement.UpdateStorageSpaceCache(entity);
            result["result"] = ret;
        }


        /// <summary>
        /// 刷新区域卷空间
        /// </summary>
        /// <param name="result">返回结果集</param>
        public void RefreshStorageSpaceByRegion(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var regionId = PageHelper.GetFormValue("regionId", 0);
            // The regionId is passed on without a check, so a missing value reaches the manager as
            // 0.
            var ret = WebsiteUtility.Instance.RegionStorageManagement.UpdateRegionStorageSpaceCache(regionId);
            result["result"] = ret;
        }

        /// <summary>
        /// 获取本地路径
        /// </summary>        
        public void GetRegionLocalStoragePaths(Dictionary<string, object> result)
        {
            // A missing regionId, or one equal to 0, is rejected with 3001.
            int regionId = PageHelper.GetFormValue("regionId", 0);
            if (regionId == 0)
            {
                result["result"] = 3001;//失败
                return;
            }
            List<string> localStoragePaths = null;
            // The current region's paths come straight from the local file system. Any other
            // region is asked over HTTP.
            if (RegionConfig.CurrentRegion.RegionId == regionId)
            {
                localStoragePaths = GetLocalStoragePaths();
            }
            else
            {
                //根据文件regionId,获取文件所在的区域
                IEDoc2Region region = RegionApi.GetRegionById(regionId);
                // An unknown region leaves the paths null, which becomes an empty list below.
                if (region != null)
                {
                    string regionServer = region.RegionServer;
                    IDictionary<string, string> requestData = new Dictionary<string, string>();
                    // The request names this same module and function with the same regionId, so
                    // the remote server is asked to run this handler itself.
                    requestData.Add("module", "RegionStorageManager");
                    requestData.Add("fun", "GetRegionLocalStoragePaths");
                    requestData.Add("regionId", regionId.ToString());

                    try
                    {
                        // The reply is expected to carry a localStoragePaths entry whose text form
                        // is a JSON string array, which is then deserialised.
                        MelvoZa.Common.HttpRequest.ApiResult apiResult = MelvoZa.Common.HttpRequest.ApiRequest.Post(regionServer, "WebCore", requestData, true);
                        if (apiResult.Dict != null)
                        {
                            object localStoragePathsObj = null;
                            if (apiResult.Dict.TryGetValue("localStoragePaths", out localStoragePathsObj))
                            {
                                localStoragePaths = JsonConvert.DeserializeObject<List<string>>(localStoragePathsObj.ToString());
                            }
                        }
                        else
                        {
                            // A reply without a dictionary is only logged with its raw data, and
                            // the paths stay null.
                            LogManager.Info(string.Format("GetLocalStoragePaths, regionId：{0},regionServer:{1} --- {2}",
                               region.RegionId, region.RegionServer, apiResult.RawData));
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any exception from the request or the parsing is logged and swallowed.
                        // The handler still reports 0 with an empty list.
                        LogManager.Error("GetLocalStoragePaths", string.Format("regionId：{0},,regionServer:{1} --- {2}", regionId, region.RegionServer, e.Message), e.ToString());
                    }
                }
            }
            // Once regionId has passed its check, the result is always 0 and localStoragePaths is
            // always a list, never null.
            if (localStoragePaths == null)
            {
                result["localStoragePaths"] = new List<string>();
            }
            else
            {
                result["localStoragePaths"] = localStoragePaths;
            }

            result["result"] = 0;
        }

        /// <summary>
        /// 获取本地路径列表
        /// </summary>
        private List<string> GetLocalStoragePaths()
        {
            // The root comes from region configuration; only its direct subdirectories are
            // examined.
            string localRootPath = RegionConfig.GetLocalRootPath();
            List<string> localPathList = new List<string>();
            if (Directory.Exists(localRootPath))
            {
                DirectoryInfo folder = new DirectoryInfo(localRootPath);
                foreach (DirectoryInfo file in folder.GetDirectories())
                {
                    string fileName = file.Name.Trim();
                    // A subdirectory is kept when its trimmed name starts with Document,
                    // Conversion or DefaultStorage, ignoring case. "documents2" is kept,
                    // "MyDocument" is not.
                    if (fileName.StartsWith("Document", System.StringComparison.OrdinalIgnoreCase)
                        || fileName.StartsWith("Conversion", System.StringComparison.OrdinalIgnoreCase) || fileName.StartsWith("DefaultStorage", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // The untrimmed name is appended with no separator added. "D:\\Data\\"
                        // plus "Document" gives "D:\\Data\\Document", so the result is a child
                        // path only when the root already ends with a separator.
                        localPathList.Add(localRootPath + file.Name);
                    }
                }
                return localPathList;
            }
            // A missing root directory gives null, which the caller turns into an empty list.
            return null;
        }

        /// <summary>
        /// 获取卷规则
        /// </summary>
        /// <param name="result">返回结果集</param> 
        public void GetStorageRuleByStorageId(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var storageId = PageHelper.GetFormValue("storageId", 0);

            EDoc2Rule rule = null;
            IList<EDoc2StorageRule> storageRuleList;
            // The return code is ignored, and the list is used both for matching and for the sort
            // position of a new rule.
            WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.StorageManagement, out storageRuleList);

            // The search stops at the first Storage-type rule whose RuleValue equals the storage
            // id text.
            foreach (EDoc2StorageRule storageRule in storageRuleList)
            {
                if (storageRule.Rule != null && storageRule.Rule.RuleType == EDoc2RuleType.Storage
                    && storageRule.Rule.RuleValue == storageId.ToString())
                {
                    rule = storageRule.Rule;
                    break;
                }
            }

            // When no rule exists yet, a Rule is created with CatalogId 1 and the storage id as
            // its value. A StorageManagement storage rule that links to it is created next. For
            // example, with 4 existing storage rules the new one gets RuleSort 5 and IsApply
            // false.
            if (rule == null)
            {
                int ruleIdNew;
                rule = new EDoc2Rule
                {
                    CatalogId = 1,
                    RuleName = "storage rule",
                    RuleType = EDoc2RuleType.Storage,
                    RuleValue = storageId.ToString()
                };

                // The two create calls run in this order because the storage rule needs the new
                // rule id; their return codes are not checked.
                WebsiteUtility.Instance.RuleManagement.CreateRule(token, rule, out ruleIdNew);
                int storageRuleIdNew;
                WebsiteUtility.Instance.FDFSManagement.CreateStorageRule(token, new EDoc2StorageRule
                {
                    RuleId = ruleIdNew,
                    RuleName = rule.RuleName,
                    RuleSort = storageRuleList.Count + 1,
                    StorageRuleType = StorageRuleType.StorageManagement,
                    IsApply = false
                }, out storageRuleIdNew);
                // The new id is copied onto the local rule so the reply carries it.
                rule.RuleId = ruleIdNew;
                // Both branches return the same four fields, so callers cannot tell a newly
                // created rule from an existing one.
                result["rule"] = new { RuleId = rule.RuleId, RuleType = rule.RuleType, CatalogId = rule.CatalogId, RuleName = rule.RuleName };
            }
            else if (rule != null)
            {
                result["rule"] = new { RuleId = rule.RuleId, RuleType = rule.RuleType, CatalogId = rule.CatalogId, RuleName = rule.RuleName };
            }

            // The result code is 0 on every path.
            result["result"] = 0;
        }
    }
}
