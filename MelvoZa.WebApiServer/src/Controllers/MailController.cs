/*
 * Returns the process-mail templates as a JSON string. On success it holds the result code and,
 * for each template, its category, name and language code with an empty remark. On any other
 * outcome it holds only the code.
 */
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Organization;
using MelvoZa.Package.Log;
using MelvoZa.Website;
using MelvoZa.Website.Core.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;


using System.Linq;
using MelvoZa.Swagger.Extensions;

namespace MelvoZa.WebApiServer.Controllers
{
    public class MailController : BaseController
    {
        /// <summary>
        /// 获取流程邮件模板列表
        /// </summary>
        /// <returns></returns>
        public ContentResult MailTemplateList()
        {
            var resultObj = "";
            try
            {
                int result;
                var templateInfoList = new List<ITemplateInfo>();
                // Templates are fetched with the current user's token under the category
                // "ProcessMail". A return of 0 takes the data branch, and any other value is
                // passed through as the result.
                result = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(WebsiteUtility.CurrentUserToken, "ProcessMail", out templateInfoList);
                if (result == 0)
                {
                    if (templateInfoList != null && templateInfoList.Count > 0)
                    {
                        // A null or empty list still yields result 0, with an empty data array
                        // instead of omitting the field.
                        var data = templateInfoList.Select(a => new { a.Category, a.Name, a.LanguageCode, Remark = "" }).ToList();
                        resultObj = JsonHelper.JsonSerialize(new { result, data });
                    }
                    else
                        resultObj = JsonHelper.JsonSerialize(new { result, data = new object[0] });
                }
                else
                    resultObj = JsonHelper.JsonSerialize(new { result });
            }
            catch
            {
                // Any exception is reported as result 1, with no data field.
                resultObj = JsonHelper.JsonSerialize(new { result = 1 });
            }
            return Content(resultObj);
        }

    }
}
