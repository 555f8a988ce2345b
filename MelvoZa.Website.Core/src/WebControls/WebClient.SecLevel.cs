using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 密级
    /// </summary>
    public partial class WebClient
    {
        /// <summary>
        /// 根据ID获取安全级别 (a branch region asks the main region for it, RegionApi.GetSecLevel)
        /// </summary>
        /// <param name="result"></param>
        protected void GetSecLevelById(Dictionary<string, object> result)
        {
            int secLevelId = Convert.ToInt32((string)Context.Request.Form["securityLevelId"]);
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetSecLevelById(this.GetTokenByCondition(), secLevelId, out SecLevel secLevel);
            result["secLevel"] = secLevel;
            result["result"] = nResult;
        }
    }
}
