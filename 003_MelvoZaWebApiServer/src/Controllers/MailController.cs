using MelvoZa.Approval;
using MelvoZa.Bpm;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Distribute;
using MelvoZa.Liteflow;
using MelvoZa.Mail;
using MelvoZa.Organization;
using MelvoZa.Package.Log;
using MelvoZa.Schedule;
using MelvoZa.Sms;
using MelvoZa.System;
using MelvoZa.Website;
using MelvoZa.Website.app.controllers;
using MelvoZa.Website.Core.TreeViews;
using MelvoZa.Website.Core.Utils;
using MelvoZa.Website.Core.IinkEditing;
using MelvoZa.Website.Core.OnlineEditing;
using MelvoZa.Website.Core.OnlineEditing.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

using MelvoZa.Website.Core.Controller;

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
                result = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(WebsiteUtility.CurrentUserToken, "ProcessMail", out templateInfoList);
                if (result == 0)
                {
                    if (templateInfoList != null && templateInfoList.Count > 0)
                    {
                        var data = templateInfoList.Select(a => new { a.Category, a.Name, a.LanguageCode, Remark = "" }).ToList();
                        resultObj = JsonHelper.JsonSerialize(new { result, data });
                    }
                }
                else
                    resultObj = JsonHelper.JsonSerialize(new { result });
            }
            catch
            {
                resultObj = JsonHelper.JsonSerialize(new { result = 1 });
            }
            return Content(resultObj);
        }

    }
}
