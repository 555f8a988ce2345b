using Code;
using MelvoZa.Api;
using MelvoZa.Common.DataStructure;
using MelvoZa.Document;
using MelvoZa.Downloader.Model;
using MelvoZa.FileAgent.MuteFile;
using MelvoZa.Org;
using MelvoZa.Organization;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;


namespace MelvoZa.Website.Download.Downloader
{
    public class GeneralDownloaderCheck : DownloaderCheckBase
    {

        internal override int InitToken()
        {
            Token = WebsiteUtility.CurrentUserToken;
            return 0;
        }
    }
}
