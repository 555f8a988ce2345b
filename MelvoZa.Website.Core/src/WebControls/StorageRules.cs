/*
 * Handles client requests that manage storage rules. Each public method reads its inputs from the
 * posted form, builds or looks up an EDoc2StorageRule through
 * WebsiteUtility.Instance.FDFSManagement, and writes its outcome into the passed dictionary under
 * the key "result". Create, update and delete pass the current user token and reduce the returned
 * state to 0 or 1. The lookup methods return model objects or lists as they come. GetAllRules
 * lists the members of StorageRuleType so a client can offer them as choices, and EnumberEntity
 * carries one such member's name and numeric value.
 */
using System;
using MelvoZa.Document;
using MelvoZa.FDFS;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using MelvoZa;
using Newtonsoft.Json;
using MelvoZa.AppService;
using MelvoZa.Region;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Each handler puts its reply in the passed dictionary instead of returning it. Form keys
    /// differ in case between methods: UpdateStorageRule reads StorageRuleId, while delete and
    /// lookup read storageRuleId, so clients must post exactly the key each method reads.
    /// </summary>
    public class StorageRules : RichClientControl
    {
        #region 创建存储规则
        /// <summary>
        /// 创建存储规则
        /// </summary>
        /// <param name="result"></param>
        public void CreateStorageRule(Dictionary<string, object> result)
        {
            int id;
            var tempModel = new EDoc2StorageRule();
            // RuleId and RuleSort are converted straight from form text, so a non-numeric value
            // makes Convert.ToInt32 throw before any service call is made.
            tempModel.RuleId = Convert.ToInt32(Context.Request.Form["RuleId"]);
            tempModel.RuleSort = Convert.ToInt32(Context.Request.Form["RuleSort"]);
            var tempStorageRuleType = Convert.ToInt32(Context.Request.Form["StorageRuleType"]);
            // Maps the posted code onto StorageRuleType: 0 to Scope, 1 to File, 2 to Folder, 3 to
            // Weight. Any other code matches no case and leaves StorageRuleType at whatever the
            // new model holds by default.
            switch (tempStorageRuleType)
            {
                case 0:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.Scope;
                    break;
                case 1:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.File;
                    break;
                case 2:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.Folder;
                    break;
                case 3:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.Weight;
                    break;
            }

            var tempState = WebsiteUtility.Instance.FDFSManagement.CreateStorageRule(WebsiteUtility.CurrentUserToken, tempModel, out id);
            // The service state is collapsed to a flag: a state of 0 becomes result 0, and every
            // other state value becomes result 1.
            if (tempState == 0)
            {
                result["result"] = 0; //失败
                return;
            }
            result["result"] = 1; //成功
        }
        #endregion

        #region 更新存储规则
        /// <summary>
        /// 更新存储规则
        /// </summary>
        /// <param name="result"></param>
        public void UpdateStorageRule(Dictionary<string, object> result)
        {
            var tempModel = new EDoc2StorageRule();
            // Carries the StorageRuleId from the form, which CreateStorageRule does not set.
            tempModel.StorageRuleId = Convert.ToInt32(Context.Request.Form["StorageRuleId"]);
            tempModel.RuleId = Convert.ToInt32(Context.Request.Form["RuleId"]);
            tempModel.RuleSort = Convert.ToInt32(Context.Request.Form["RuleSort"]);
            var tempStorageRuleType = Convert.ToInt32(Context.Request.Form["StorageRuleType"]);
            // Same 0 to 3 mapping as in CreateStorageRule; keep both switches in step if
            // StorageRuleType gains members.
            switch (tempStorageRuleType)
            {
                case 0:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.Scope;
                    break;
                case 1:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.File;
                    break;
                case 2:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.Folder;
                    break;
                case 3:
                    tempModel.StorageRuleType = MelvoZa.FDFS.StorageRuleType.Weight;
                    break;
            }

            int tempState = WebsiteUtility.Instance.FDFSManagement.UpdateStorageRule(WebsiteUtility.CurrentUserToken, tempModel);
            if (tempState == 0)
            {
                result["result"] = 0; //失败
                return;
            }
            result["result"] = 1; //成功
        }
        #endregion

        #region 删除存储规则
        /// <summary>
        /// 删除存储规则
        /// </summary>
        /// <param name="result"></param>
        public void DeleteStorageRule(Dictionary<string, object> result)
        {
            // Reads the lower-case key storageRuleId, unlike the StorageRuleId field posted to
            // UpdateStorageRule.
            int id = Convert.ToInt32(Context.Request.Form["storageRuleId"]);
            int tempState = WebsiteUtility.Instance.FDFSManagement.DeleteStorageRule(WebsiteUtility.CurrentUserToken, id);
            if (tempState == 0)
            {
                result["result"] = 0; //失败
                return;
            }
            result["result"] = 1; //成功
        }
        #endregion

        #region 查看单个存储规则信息
        /// <summary>
        /// 查看单个存储规则信息
        /// </summary>
        /// <param name="result"></param>
        public void GetStorageRuleById(Dictionary<string, object> result)
        {
            // Starts as null and is filled through the ref argument; no user token is passed for
            // this lookup.
            MelvoZa.FDFS.EDoc2StorageRule tempModel = null;
            int id = Convert.ToInt32(Context.Request.Form["storageRuleId"]);
            WebsiteUtility.Instance.FDFSManagement.GetStorageRuleById(id, ref tempModel);
            // The model is returned as is, so the client gets null in result whenever the service
            // leaves tempModel unset.
            result["result"] = tempModel;
        }
        #endregion

        #region 根据存储规则类型获取存储规则列表
        /// <summary>
        /// 根据存储规则类型获取存储规则列表
        /// </summary>
        /// <param name="result"></param>
        public void GetStorageRuleByStorageRuleType(Dictionary<string, object> result)
        {
            IList<MelvoZa.FDFS.EDoc2StorageRule> list = null;
            var tempStorageRuleType = Convert.ToInt32(Context.Request.Form["storageRuleType"]);
            // Only codes 0 to 3 are looked up; any other code leaves list null.
            switch (tempStorageRuleType)
            {
                case 0:
                    WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(MelvoZa.FDFS.StorageRuleType.Scope, out list);
                    break;
                case 1:
                    WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(MelvoZa.FDFS.StorageRuleType.File, out list);
                    break;
                case 2:
                    WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(MelvoZa.FDFS.StorageRuleType.Folder, out list);
                    break;
                case 3:
                    WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(MelvoZa.FDFS.StorageRuleType.Weight, out list);
                    break;
            }
            // A found list, even an empty one, becomes the result. A null list is reported as the
            // integer 1, so the client has to tell a list apart from a number.
            if (list != null)
            {
                result["result"] = list;
                return;
            }
            result["result"] = 1;
        }
        #endregion

        #region
        /// <summary>
        /// 获取规则类型列表
        /// </summary>
        public void GetAllRules(Dictionary<string, object> result)
        {
            List<EnumberEntity> list = new List<EnumberEntity>();
            // Enum.GetValues yields every StorageRuleType member, boxed and sorted by value.
            foreach (var item in Enum.GetValues(typeof(MelvoZa.FDFS.StorageRuleType)))
            {
                var modelEnum = new EnumberEntity ();
                var type = item.GetType();
                var descriptionAttributes = type.GetField(item.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true);
                if (descriptionAttributes != null && descriptionAttributes.Length > 0)
                {
                    var name = descriptionAttributes[0];
                }
                // Each entity pairs the member's numeric value with its identifier text from
                // ToString; for example, the Scope member gets the name "Scope".
                modelEnum.StorageRuleType = Convert.ToInt32(item);
                modelEnum.StorageRuleName = item.ToString();
                list.Add(modelEnum);
            }
            result["result"] = list;
        }
        #endregion

    }

    /// <summary>
    /// Plain carrier for one StorageRuleType member as GetAllRules sends it to the client.
    /// StorageRuleName holds the member's identifier and StorageRuleType its integer value.
    /// </summary>
    public class EnumberEntity
    {
        public string StorageRuleName { get; set; }
        public int StorageRuleType { get; set; }
    }
}
