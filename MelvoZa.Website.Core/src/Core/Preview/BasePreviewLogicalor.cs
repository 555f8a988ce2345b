/*
 * Provides the shared base for steps in a preview chain: subclasses supply the preview context,
 * the next step and their own PreviewLogical, while Render is shared by all of them. Render
 * gathers the token, host address, publish code and browser platform, then asks the conversion
 * service for the status of the version being previewed. It may return early. Otherwise it raises
 * an instance message to update that version's last operation time and sends a preview notice,
 * choosing the plain or the version-specific notice by whether an older version was requested
 * explicitly.
 */
using MelvoZa.Message;
using MelvoZa.Package.Log;
using System;

namespace MelvoZa.Website.Core.Preview
{

    public abstract class BasePreviewLogicalor : IPreviewLogicalor
    {

        #region Members  

        #region Properties

        public abstract PreviewHandle PreviewContext { get; set; }

        #region IPreviewLogicalor 成员

        public abstract IPreviewLogicalor NextLogicalor { get; set; }

        public abstract PreviewResult PreviewLogical(PreviewResult previewResult);

        public virtual void Render(Conversion.ConverterItem currentConverter, string notConvertExtNames)
        {
            // In share mode the signed-in user's token replaces the context token for the notice
            // sent at the end.
            string currentToken = PreviewContext.IsDocShare ? WebsiteUtility.CurrentUserToken : PreviewContext.Token;
            string hostAddress = WebsiteUtility.UserHostAddress;
            string publishGuid = PreviewContext.Request.Query["code"];
            int browserPlatform;
            // A missing or non-numeric browserPlatform leaves 0, because TryParse sets the out
            // value to zero on failure.
            int.TryParse(PreviewContext.Request.Query["browserPlatform"], out browserPlatform);
            int fileId = PreviewContext.EDoc2File.FileId;
            string fileExtName = PreviewContext.EDoc2File.FileExtName;

            //当发布或分享的文档有版本关联预览的时候，如doc文档为docx版本，因doc文档不支持在线预览，所以需要转化为docx文档预览，
            //所以fileVerId始终为文档指定的版本
            var curVerId = PreviewContext.FileVerId == 0 ? PreviewContext.EDoc2File.FileLastVerId : PreviewContext.FileVerId;
            int convStatus;
            // Statuses 1 and 5200 go straight on to the notices; every other status goes through
            // the extension and converter test below.
            WebsiteUtility.Instance.ConversionManagement.GetConvertStatus(curVerId, browserPlatform, out convStatus);
            switch (convStatus)
            {
                case 1:
                case 5200:
                    {
                        break;
                    }
                default:
                    {
                        // Render returns early only when the extension is not in the comma list
                        // and there is either no converter or one that is neither a plugin nor of
                        // type PdfJsConverter or TextConverter. Commas are wrapped around both
                        // sides so only whole items match: with list "doc,xls" and extension "xl",
                        // ",doc,xls," does not contain ",xl,".
                        if (("," + notConvertExtNames + ",").IndexOf("," + fileExtName + ",", StringComparison.OrdinalIgnoreCase) < 0 && (currentConverter == null || (!currentConverter.IsPlugin && currentConverter.Type != "PdfJsConverter" && currentConverter.Type != "TextConverter")))
                        {
                            return;
                        }
                        break;
                    }
            }
            // FileVerId 0, or the latest version id, counts as the current file; any other id
            // takes the version-specific branch. Both branches log and swallow exceptions, so a
            // failed notice never reaches Render's caller.
            if (PreviewContext.FileVerId == 0 || PreviewContext.FileVerId == PreviewContext.EDoc2File.FileLastVerId)
            {
                try
                {
                    var update = new Message.UpdateFileVerLastOptTimeMessage(PreviewContext.FileVer.File_VerId, PreviewContext.DownloadRuleInfo.RegionId);
                    var data = new EDoc2InstanceMessageData(WebsiteUtility.Instance, 7001, update);
                    EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(data);
                    //发布预览更新文档发布时(不包含转换文件预览)
                    WebsiteUtility.Instance.DocumentManagement.SendPreviewMessage(currentToken, fileId, hostAddress, publishGuid);
                }
                catch (Exception ex)
                {
                    LogManager.Error("", string.Format("api.DocumentManagement.SendPreviewMessage error:{0}", ex));
                }
            }
            else
            {
                try
                {
                    var update = new Message.UpdateFileVerLastOptTimeMessage(PreviewContext.FileVer.File_VerId, PreviewContext.DownloadRuleInfo.RegionId);
                    var data = new EDoc2InstanceMessageData(WebsiteUtility.Instance, 7001, update);
                    EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(data);
                    //发布预览更新文档发布时(不包含转换文件预览)，指定版本预览
                    WebsiteUtility.Instance.DocumentManagement.SendPreviewFileVersionMessage(currentToken, fileId, hostAddress, PreviewContext.FileVerId);
                }
                catch (Exception ex)
                {
                    LogManager.Error("", string.Format("api.DocumentManagement.SendPreviewFileVersionMessage error:{0}", ex));
                }
            }
        }

        #endregion
        #endregion
        #endregion
    }
}
