/*
 * Reads, lists and changes the storage synchronisation setting of a folder. The setting is a
 * folder configuration string stored under the type code CFG_TYPE. It is read through
 * GetFolderCfgById, written through SetFolderCfg and removed through DeleteFoderCfgById, all on
 * DocumentManagement with the current user token. Region data comes from RegionManagement. The
 * handlers put the service state in result["result"], and the reading handlers add their payload
 * only when that state is WebsiteState.Successful.
 */
using MelvoZa.AppService;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    public class StorageSyncManager : RichClientControl
    {
        /// <summary>
        /// Configuration type code shared by every folder configuration call in this class, so
        /// reads, writes and deletes all address the same stored entry.
        /// </summary>
        private const int CFG_TYPE = 7;

        /// <summary>
        /// 获取所有节点Server
        /// </summary>
        private List<Dictionary<string, string>> GetAllRegions()
        {
            // Flattens each region into string pairs; RegionType is written as its integer value
            // in text, so a type whose value is 2 becomes "2".
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            List<MelvoZa.Region.IEDoc2Region> tempResult;
            WebsiteUtility.Instance.RegionManagement.GetAllRegions(WebsiteUtility.CurrentUserToken, out tempResult);
            foreach (var item in tempResult)
            {
                var regionList = new Dictionary<string, string>();
                regionList.Add("RegionId", item.RegionId.ToString());
                regionList.Add("RegionName", item.RegionName);
                regionList.Add("RegionPort", item.RegionPort.ToString());
                regionList.Add("RegionServer", item.RegionServer);
                regionList.Add("RegionType", ((int)(item.RegionType)).ToString());
                regionList.Add("TSAP", item.TSAP);
                list.Add(regionList);
            }
            return list;
        }

        /// <summary>
        /// 获取文件夹存储同步配置信息
        /// </summary>
        /// <param name="result"></param>
        private void GetFolderCfg(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            if (folderId == 0)
            {
                result["result"] = CFG_TYPE;
            }

            string storageSyncCfg = string.Empty;
            // storageSyncCfg starts empty and is filled by reference. It is copied into result
            // only on success, so a failed read sends no storageSyncCfg key at all.
            int tempState = WebsiteUtility.Instance.DocumentManagement.GetFolderCfgById(WebsiteUtility.CurrentUserToken, folderId, CFG_TYPE, ref storageSyncCfg);
            if (tempState == (int)WebsiteState.Successful)
            {
                result["storageSyncCfg"] = storageSyncCfg;
            }

            result["result"] = tempState;
        }

        /// <summary>
        /// 获取所有节点Server
        /// </summary>
        /// <param name="result"></param>
        private void GetAllRegion(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            if (folderId == 0)
            {
                result["result"] = CFG_TYPE;
            }

            List<MelvoZa.Region.IEDoc2Region> tempResult = null;
            int tempState = WebsiteUtility.Instance.RegionManagement.GetAllRegions(WebsiteUtility.CurrentUserToken, out tempResult);
            if (tempState == (int)WebsiteState.Successful)
            {
                // The region objects are serialised to a JSON string with Json.NET, so the client
                // receives text it must parse again rather than a nested object.
                result["regionList"] = JsonConvert.SerializeObject(tempResult);
            }

            result["result"] = tempState;
        }

        /// <summary>
        /// 修改文件夹存储同步配置信息
        /// </summary>
        /// <param name="result"></param>
        private void ChangeStorageSyncCfg(Dictionary<string, object> result)
        {
            string storageSyncCfg = (string)Context.Request.Form["storageSyncCfg"];
            int folderId = PageHelper.GetFormValue("folderId", 0);

            // Holds the state from whichever branch runs; that state, not a fixed 0 or 1, is what
            // the client receives.
            var tempState = 0;
            if (string.IsNullOrEmpty(storageSyncCfg))  //如果是空”“，则需要去除该配置
            {
                tempState = WebsiteUtility.Instance.DocumentManagement.DeleteFoderCfgById(WebsiteUtility.CurrentUserToken, folderId, CFG_TYPE);
            }
            else
            {
                tempState = WebsiteUtility.Instance.DocumentManagement.SetFolderCfg(WebsiteUtility.CurrentUserToken, folderId, CFG_TYPE, storageSyncCfg);
            }
            result["result"] = tempState;
        }
    }
}
