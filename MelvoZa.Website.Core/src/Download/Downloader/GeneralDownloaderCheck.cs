/*
 * Sets the inherited Token to the website's current user token whenever InitToken runs, and always
 * returns zero.
 */
using MelvoZa.Api;
using MelvoZa.Document;
using MelvoZa.Downloader.Model;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;


namespace MelvoZa.Website.Download.Downloader
{
    public class GeneralDownloaderCheck : DownloaderCheckBase
    {

        internal override int InitToken()
        {
            // The token is read at call time rather than at construction, so it follows whichever
            // user is current then.
            Token = WebsiteUtility.CurrentUserToken;
            return 0;
        }
    }
}
