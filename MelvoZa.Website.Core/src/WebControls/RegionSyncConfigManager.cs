/*
 * Exposes one plan's region-sync settings to the client. Each handler parses planId from the
 * posted form and calls the matching RegionSyncConfigManagement method. It writes a status under
 * "result" and, for the three readers, the value under "data". Any non-zero status from the
 * management layer counts as failure: readers report it as -1 and omit "data", while Save and
 * Delete report it as 1.
 */
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    /// <summary>跨区域同步配置</summary>
    public class RegionSyncConfigManager : RichClientControl
    {
        /// <summary>获取线程数量</summary>
        /// <param name="result"></param>
        public void GetThreadCount(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            // planId is taken straight from the posted form with no range check; the management
            // call decides what an unknown plan means.
            int iPlanId = Convert.ToInt32(Context.Request.Form["planId"]);
            int threadCount = 0;
            //获取线程数量
            int iResult = WebsiteUtility.Instance.RegionSyncConfigManagement.GetThreadCount(iPlanId, out threadCount);
            // Any non-zero return collapses to -1, so the client cannot tell one error kind from
            // another.
            if (iResult != 0)
            {
                result.Add("result", -1);
                return;
            }
            result.Add("data", threadCount);
            result.Add("result", 0);
        }

        /// <summary>获取文件大小</summary>
        /// <param name="result"></param>
        public void GetByteSize(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            int iPlanId = Convert.ToInt32(Context.Request.Form["planId"]);
            int threadCount = 0;
            //获取文件大小
            int iResult = WebsiteUtility.Instance.RegionSyncConfigManagement.GetByteSize(iPlanId, out threadCount);
            if (iResult != 0)
            {
                result.Add("result", -1);
                return;
            }
            result.Add("data", threadCount);
            result.Add("result", 0);
        }

        /// <summary>获取文件起始时间</summary>
        /// <param name="result"></param>
        public void GetBeginDate(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            int iPlanId = Convert.ToInt32(Context.Request.Form["planId"]);
            string beginDate = "1949-10-01T00:00";
            //获取文件起始时间
            int iResult = WebsiteUtility.Instance.RegionSyncConfigManagement.GetBeginDate(iPlanId, out beginDate);
            if (iResult != 0)
            {
                result.Add("result", -1);
                return;
            }
            result.Add("data", beginDate);
            result.Add("result", 0);
        }

        /// <summary>保存</summary>
        /// <param name="result"></param>
        public void Save(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            int iPlanId = Convert.ToInt32(Context.Request.Form["planId"]);
            int iByteSize = Convert.ToInt32(Context.Request.Form["byteSize"]);
            int iThreadCount = Convert.ToInt32(Context.Request.Form["threadCount"]);
            // The cast yields null when no beginDate field is posted, and the same default string
            // the reader starts from is used instead, so Save never passes a null date.
            string beginDate = (string)Context.Request.Form["beginDate"] ?? "1949-10-01T00:00";
            // Thread count is passed before byte size here, in a different order from the form
            // reads above.
            int iResult = WebsiteUtility.Instance.RegionSyncConfigManagement.Save(
                iPlanId, iThreadCount, iByteSize, beginDate
                );

            if (iResult != 0)
            {
                result.Add("result", 1);
                return;
            }

            result.Add("result", 0);
        }

        /// <summary>删除</summary>
        /// <param name="result"></param>
        public void Delete(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            int iPlanId = Convert.ToInt32(Context.Request.Form["planId"]);
            // Deletion is keyed only by planId; success is reported as 0 and any failure as 1.
            int iResult = WebsiteUtility.Instance.RegionSyncConfigManagement.Delete(iPlanId);

            if (iResult != 0)
            {
                result.Add("result", 1);
                return;
            }

            result.Add("result", 0);
        }
    }
}
