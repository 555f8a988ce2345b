using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class ControlsController : Controller
    {
        public ActionResult Index()
        {
            return PartialView((string)Request.Query["v"]);
        }

        public ActionResult MemberSelectPane()
        {
            return PartialView();
        }
    }
}
