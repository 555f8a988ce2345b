using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Conversion;
using MelvoZa.Document;
using MelvoZa.Message;
using MelvoZa.Website.Core;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The conversion, thumbnail and online-editing lookups a branch site asks the main site for (RegionApi's
    /// "ConversionManager" calls), answered as the main site answers them for itself.
    /// </summary>
    public class ConversionManager : RichClientControl
    {
        protected void GetFileConversion(Dictionary<string, object> result)
        {
            WebsiteUtility.Instance.DocumentManagement.GetFileConversion(PageHelper.GetFormValue("token"), PageHelper.GetFormValue("fileId", 0), PageHelper.GetFormValue("fileVerId", 0),
                PageHelper.GetFormValue("atFileVerId", 0), PageHelper.GetFormValue("requiredPerm", 0), PageHelper.GetFormValue("browserPlatform", 0), out IEDoc2FileConversion conversion);
            result["conversion"] = conversion == null ? null : JsonConvert.SerializeObject(conversion);
        }

        protected void CheckMsgAttachIsCanPreviewAndDownload(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.MessageManagement.CheckMsgAttachIsCanPreviewAndDownload(PageHelper.GetFormValue("token"), PageHelper.GetFormValue("msgId", 0),
                PageHelper.GetFormValue("userId", 0), PageHelper.GetFormValue("attachId", 0), PageHelper.GetFormValue("msgType", 0)).ToString();
        }

        protected void GetConfigItem2(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.ConversionManagement.GetConfigItem(PageHelper.GetFormValue("token"), PageHelper.GetFormValue("type"), out ConverterItem item);
            result["data"] = JsonConvert.SerializeObject(item);
        }

        protected void GetConfigItemNotToken(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.ConversionManagement.GetConfigItem(PageHelper.GetFormValue("type"), out ConverterItem item);
            result["data"] = item == null ? null : JsonConvert.SerializeObject(item);
        }

        protected void GetFileRegionIdByFileVerId(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.ConversionManagement.GetFileRegionIdByFileVerId(PageHelper.GetFormValue("fileVerId", 0), out int regionId);
            result["data"] = regionId;
        }

        protected void GetFileVerGuidByGuidAndFileVerId(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.EDoc2Managers.EDoc2FileVerManager.GetFileVerGuidByGuidAndFileVerId(PageHelper.GetFormValue("fileVerId", 0), PageHelper.GetFormValue("convKey"), out var fileVerGuid);
            result["data"] = JsonConvert.SerializeObject(fileVerGuid);
        }

        protected void DeleteFileThumbnailByFileId(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.ConversionManagement.DeleteFileThumbnailByFileId(PageHelper.GetFormValue("instanceId", 1), PageHelper.GetFormValue("fileId", 0));
        }

        protected void ReAddThumbnailTask(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.Instance.ConversionManagement.ReAddThumbnailTask(PageHelper.GetFormValue("regionId", 0), PageHelper.GetFormValue("fileId", 0),
                PageHelper.GetFormValue("fileVerId", 0), PageHelper.GetFormValue("fileExtName"));
        }

        protected void GetOnlineEditingFileVer_Online(Dictionary<string, object> result)
        {
            int code = WebsiteUtility.Instance.DocumentManagement.GetFileById(PageHelper.GetFormValue("fileId", 0), out IEDoc2File file);
            IEDoc2FileVer fileVer = null;
            if (code == (int)EDocErrorCode.Success && file != null)
            {
                code = WebsiteUtility.Instance.ConversionManagement.GetOnlineEditingFileVer(file.FileModifyOperator, file, out fileVer);
            }
            result["result"] = code;
            result["data"] = fileVer;
        }

        protected void AddOperateLog_Online(Dictionary<string, object> result)
        {
            int operateType = PageHelper.GetFormValue("operateType", 0);
            var messageData = new OnlineEditManagerOperationMessage(PageHelper.GetFormValue("token"), PageHelper.GetFormValue("fileId", 0), operateType, PageHelper.GetFormValue("operatorId", 0));
            EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(new EDoc2InstanceMessageData(WebsiteUtility.Instance, operateType, messageData));
            result["result"] = 0;
        }
    }
}
