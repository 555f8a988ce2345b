/*
 * Serves the Admin area's resource page as a partial view, without a layout.
 */
using Microsoft.AspNetCore.Mvc;
using System;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class ResourceController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
