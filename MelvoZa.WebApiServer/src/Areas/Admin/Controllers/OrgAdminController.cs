/*
 * Admin-area controller whose only member overrides Json to wrap the data in a JsonResult without
 * serializer settings.
 */
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// 组织机构管理
    /// </summary>
    [Area("Admin")]
    public class OrgAdminController : Controller
    {
        public override JsonResult Json(object data)
        {
            return new JsonResult(data);
        }
    }
}
