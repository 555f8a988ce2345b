namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// Base of the website's controllers.
    /// </summary>
    public class BaseController : Microsoft.AspNetCore.Mvc.Controller
    {
    }
}
