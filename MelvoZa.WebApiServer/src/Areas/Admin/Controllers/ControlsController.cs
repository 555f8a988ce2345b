/*
 * Renders admin partial views, with Index choosing one by the v query value.
 */
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class ControlsController : Controller
    {
        public ActionResult Index()
        {
            string view = Request.Query["v"];
            // Any slash, backslash, dot or tilde gives 404, so v can only be a plain view name.
            if (view != null && view.IndexOfAny(new[] { '/', '\\', '.', '~' }) >= 0)
            {
                return NotFound();
            }
            return PartialView(view);
        }

        public ActionResult MemberSelectPane()
        {
            return PartialView();
        }
    }
}
