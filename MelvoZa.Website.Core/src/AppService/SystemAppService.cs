using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Common;
using MelvoZa.UI;
using MelvoZa.Website;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The system settings in the form the application services give them.
    /// </summary>
    public class SystemAppService
    {
        /// <summary>
        /// The sub navigation of the mobile app (the app's entries, kind 3) that is shown, with the icons as data URLs.
        /// </summary>
        public Result<List<ISubNavigation>> GetMobileSubNav()
        {
            List<ISubNavigation> navigations = null;
            WebsiteUtility.Instance.SystemManagement.GetAppSubNav(WebsiteUtility.CurrentUserToken, ref navigations);
            foreach (ISubNavigation navigation in navigations.Where(n => n.image != null))
            {
                navigation.baseImage = "data:image/png;base64," + System.Convert.ToBase64String(navigation.image);
            }
            return new Result<List<ISubNavigation>>(((int)ResultCode.Success).ToString()) { Data = navigations };
        }
    }
}
