/*
 * Serves watermark requests from the rich-client page. Each protected handler reads form values
 * through PageHelper, calls the watermark, document or metadata services under a user token, and
 * writes a numeric "result" plus any data into the shared result dictionary. Folder watermarks can
 * be listed, read, created, changed and deleted, and a file version can be flagged as failed in
 * the local watermark cache. GetWatermarkToJson and GetWatermarkHtmlData both resolve the file and
 * its version, then let WatermarkCore pick the folder watermarks that match the file's extension,
 * and stop early when it reports none. The JSON path turns each chosen watermark's XML config into
 * a dictionary with a base64 PNG, while the HTML path runs an empty gb2312 page through the
 * watermark pipeline, caches it under an MD5 key and returns the cleaned body; a share or publish
 * code switches to an impersonated token that is undone afterwards.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DrawingCore;
using System.DrawingCore.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using System.Web;
using CsQuery;
using ICSharpCode.SharpZipLib.Encryption;
using MelvoZa.Api.Region;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Form.Core;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.Form.Core.Helper;
using MelvoZa.Form.Core.Service;
using MelvoZa.Form.Data;
using MelvoZa.Log;
using MelvoZa.MetaData;
using MelvoZa.Package.Log;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.Preview;
using MelvoZa.Website.Download;
using MelvoZa.Website.Utils;
using System.Linq;
using System.IO.Pipes;
using MelvoZa.FileAgent;
using MelvoZa.FDFS;
using MelvoZa.Form.Core.Utility;
using MelvoZa.Watermark;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.GZip;
using MelvoZa.Api;
using MelvoZa.Website.Core.OnlineEditing;
using MelvoZa.Website.Core.OnlineEditing.Models;
using MelvoZa.Watermark.WaterLocalCache;
using System.Net;
using MelvoZa.ICore;
using MelvoZa.RuleStorageService;
using MelvoZa.Region;
using MelvoZa.Website.Core.Preview.WaterMarker;
using WaterMarker = MelvoZa.Website.Core.Preview.WaterMarker;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Every handler fills the dictionary it is given instead of returning a value; "result" holds
    /// the service status code, which GetWatermarkByIdV5 treats as success when it is 0, and the
    /// other keys depend on the handler.
    /// </summary>
    public class WatermarkManager:
        RichClientControl
    {        
        /// <summary>
        /// A missing folderId is read as 0 and still passed to the service; the service's status
        /// code and list go back unchanged.
        /// </summary>
        protected void GetWatermarkByFolderId(Dictionary<string, object> result)
        {            
            int folderId = PageHelper.GetFormValue("folderId", 0);
            List<EDoc2FolderWatermark> list;
            int nResult = WebsiteUtility.Instance.WatermarkManagement.GetWatermarkByFolderId(WebsiteUtility.CurrentUserToken, folderId, out list);
            result["result"] = nResult;
            result["watermarklist"] = list;
        }

        /// <summary>
        /// Returns the watermark as stored, with WatermarkCfg left in the form the service gives
        /// it; GetWatermarkByIdV5 is the variant that converts the config.
        /// </summary>
        protected void GetWatermarkById(Dictionary<string, object> result)
        {
            int watermarkId = PageHelper.GetFormValue("watermarkId", 0);
            EDoc2FolderWatermark watermark;
            int nResult = WebsiteUtility.Instance.WatermarkManagement.GetWatermarkById(WebsiteUtility.CurrentUserToken, watermarkId, out watermark);
            result["result"] = nResult;
            result["watermark"] = watermark;
        }

        /// <summary>
        /// Records a file version as failed in WaterMarkLocalCache under the caller's cookie token.
        /// A fileverid takes priority; otherwise fileid is resolved to the file's latest version
        /// id. When neither resolves, nothing is recorded, yet "result" is still "ok".
        /// </summary>
        protected void AddErrorWatermarkByFileVerId(Dictionary<string, object> result)
        {
            // 获取一个用户凭证
            string cookieToken = WebsiteUtility.CurrentUserCookieToken;
            
            // 先判断是不是传递文件版本Id 过来
            string _fileVerId = PageHelper.GetFormValue("fileverid");
            string _fileId = PageHelper.GetFormValue("fileid");
            //需要特殊处理一下 将文件Id 转换为 文件版本Id
            if (!string.IsNullOrWhiteSpace(_fileVerId))
            {
                WaterMarkLocalCache.AddErrorFileVerId(cookieToken, _fileVerId);
            }
            else if (!string.IsNullOrWhiteSpace(_fileId))
            {
                int nFileId = 0;
                // A non-numeric fileid leaves nFileId at 0, which is still passed to the lookup; a
                // null file then skips the recording.
                int.TryParse(_fileId, out nFileId);
                IEDoc2File file = RegionApi.GetFileById(nFileId);
                if(file != null)
                {
                    WaterMarkLocalCache.AddErrorFileVerId(cookieToken, file.FileLastVerId.ToString());
                }
            }
            result["result"] = "ok";
        }

        /// <summary>
        /// Same lookup as GetWatermarkById, but on a 0 status with a non-empty config the XML
        /// config is replaced by its JSON form.
        /// </summary>
        protected void GetWatermarkByIdV5(Dictionary<string, object> result)
        {
            int watermarkId = PageHelper.GetFormValue("watermarkId", 0);
            EDoc2FolderWatermark watermark;
            int nResult = WebsiteUtility.Instance.WatermarkManagement.GetWatermarkById(WebsiteUtility.CurrentUserToken, watermarkId, out watermark);

            if (nResult == 0 && watermark != null && !string.IsNullOrWhiteSpace(watermark.WatermarkCfg))
            {
                // Every occurrence of "content" is renamed to "WatermarkCfg" so the XML can be
                // read by FromXml<WatermarkCfg>.
                watermark.WatermarkCfg = watermark.WatermarkCfg.Replace("content", "WatermarkCfg");
                var cfg = SerializeHelper.FromXml<WatermarkCfg>(watermark.WatermarkCfg);
                // From here WatermarkCfg holds JSON text, so this handler returns a different
                // format in that field than GetWatermarkById does.
                watermark.WatermarkCfg = SerializeHelper.JSONSerialize<WatermarkCfg>(cfg);
            }
            result["watermark"] = watermark;            
            result["result"] = nResult;
        }

        /// <summary>
        /// Creates a folder watermark from form values. Any exception, including one from the
        /// service call, is reported as result -1 and not rethrown.
        /// </summary>
        protected void SetWatermark(Dictionary<string, object> result)
        {
            try
            {
                int folderId = PageHelper.GetFormValue("folderId", 0);
                int watermarkAction = PageHelper.GetFormValue("watermarkAction", 0);

                string watermarkCfg = PageHelper.GetFormValue("watermarkCfg", "");

                string watermarkFiletype = PageHelper.GetFormValue("watermarkFiletype", "");

                // Defaults differ from ChangeWatermark: inherit is true when absent here but false
                // there, and the file type defaults to empty here rather than ".pdf".
                bool inherit = PageHelper.GetFormValue("inherit", true);
                int inheritWatermarkId = PageHelper.GetFormValue("inheritWatermarkId", 0);
                string watermarkName = PageHelper.GetFormValue("watermarkName", "");
                int watermarkType = PageHelper.GetFormValue("watermarkType", 0);
                EDoc2FolderWatermark watermark = new EDoc2FolderWatermark();
                watermark.FolderId = folderId;
                watermark.Inherit = inherit;
                watermark.InheritWatermarkId = inheritWatermarkId;
                watermark.WatermarkAction = watermarkAction;
                watermark.WatermarkCfg = watermarkCfg;
                watermark.WatermarkFiletype = watermarkFiletype;
                watermark.WatermarkName = watermarkName;
                watermark.WatermarkType = watermarkType;


                int nResult = WebsiteUtility.Instance.WatermarkManagement.SetWatermark(WebsiteUtility.CurrentUserToken, watermark);
                result["result"] = nResult;
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// Updates the watermark named by watermarkId. folderId defaults to -1 so that a request
        /// without it fails the check below with result -1 before any object is built.
        /// </summary>
        protected void ChangeWatermark(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", -1);

            bool inherit = PageHelper.GetFormValue("inherit", false);
            int inheritWatermarkId = PageHelper.GetFormValue("inheritWatermarkId", 0);
            int watermarkAction = PageHelper.GetFormValue("watermarkAction", 0);
            string watermarkCfg = PageHelper.GetFormValue("watermarkCfg", "");
            int watermarkId = PageHelper.GetFormValue("watermarkId", 0);
            string watermarkName = PageHelper.GetFormValue("watermarkName", "");
            int watermarkType = PageHelper.GetFormValue("watermarkType", 0);
            // When watermarkFiletype is absent, ".pdf" is stored as the file type.
            string fileType = PageHelper.GetFormValue("watermarkFiletype", ".pdf");
            if (folderId <= 0)
            {
                result["result"] = -1;
                return;
            }
            try
            {
                EDoc2FolderWatermark watermark = new EDoc2FolderWatermark();
                watermark.FolderId = folderId;
                watermark.Inherit = inherit;
                watermark.InheritWatermarkId = inheritWatermarkId;
                watermark.WatermarkAction = watermarkAction;
                watermark.WatermarkCfg = watermarkCfg;
                watermark.WatermarkFiletype = fileType;
                watermark.WatermarkName = watermarkName;
                watermark.WatermarkType = watermarkType;
                watermark.WatermarkId = watermarkId;

                int nResult = WebsiteUtility.Instance.WatermarkManagement.ChangeWatermark(WebsiteUtility.CurrentUserToken, watermark);
                result["result"] = nResult;
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// Gathers the data a client needs to apply watermarks itself: the file, the watermark list
        /// of its parent folder and the user info behind the form token, packed into one
        /// RegionWatermarkJson under "data".
        /// </summary>
        protected void GetWaterConfiguration(Dictionary<string, object> result)
        {
            RegionWatermarkJson re = new RegionWatermarkJson();
            var loadong = PageHelper.GetFormValue("loadong", 1);                        
            string token = PageHelper.GetFormValue("token", "");
            int fileId = PageHelper.GetFormValue("fileid", 0);
            int fileVerId = PageHelper.GetFormValue("fileverid", 0);
            var browserPlatform = PageHelper.GetFormValue("browserPlatform", 0);
            try
            {
                IEDoc2File file = null;
                // fileverid wins over fileid. With neither above 0, file stays null, the
                // ParentFolderId access below throws, and the catch reports result 1.
                if (fileVerId > 0)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(fileVerId, out file);
                }
                else if (fileId > 0)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
                }
                re.GetDoc2File = file;
                List<EDoc2FolderWatermark> watermarklist;
                // The folder lookup and the user lookup use the token sent in the form, not the
                // current user's token.
                WebsiteUtility._instance.WatermarkManagement.GetWatermarkByFolderId(token, file.ParentFolderId, out watermarklist);
                re.Watermarks = watermarklist;
                UserInfo userInfo;
                WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(token, out userInfo, true);
                re.GetEDoc2UserInfoByToken = userInfo;
                result["result"] = 0;
                result["data"] = re;
            }
            catch (Exception ex)
            {
                // On failure the exception object itself is put under "msg".
                result["result"] = 1;
                result["msg"] = ex;
            }
        }

        /// <summary>
        /// 获取文件的元数据类型及属性值
        /// </summary>
        /// <param name="result"></param>       
        protected void GetMetaTypesAndValues(Dictionary<string, object> result)
        {
            // attrids is a ';'-separated list whose items start with a metadata type id before a
            // '-'. For each type the file's entity-meta maps are fetched with the fixed argument
            // "2", each map is loaded as a MetaTypeModel and its attribute ids are rewritten. For
            // example, "12-a;15-b" queries type ids "12" and "15".
            int fileId = PageHelper.GetFormValue("fileid", 0);
            // fileid 0, the default when it is absent, returns result 1 and no data.
            if (fileId == 0)
            {
                result["result"] = 1;
                return;
            }

            string attrs = PageHelper.GetFormValue("attrids", "");
            // An empty attrids still yields one empty item, so the loop runs once with type id "".
            string[] attrArray = attrs.Split(';');
            List<MetaTypeModel> list = new List<MetaTypeModel>();
            foreach (var attr in attrArray)
            {
                string typeid = attr.Split('-')[0];
                List<EDoc2Entitymetamap> eDoc2Entitymetamaps;
                MelvoZa.Api.Region.RegionApi.Instance.MetaDataManagement.GetEntityMetaMapByTypeIdAndEntityId(WebsiteUtility.CurrentUserToken, fileId.ToString(), "2", typeid, out eDoc2Entitymetamaps);
                foreach (var map in eDoc2Entitymetamaps)
                {
                    MetaTypeModel model = MelvoZa.Form.Core.Api.FormApi.GetMetaTypeRecordData(map.metaTypeId, map.metaRecordId, "", WebsiteUtility.CurrentUserToken);
                    if (model == null) continue;
                    foreach (var mAttr in model.MetaAttrList)
                    {
                        // Each attribute id becomes "typeId-controlType|attrId": type 7, control
                        // type X and attribute 3 give "7-X|3", so the client can read type and
                        // control from the id alone.
                        mAttr.AttrId = model.TypeId + "-" + mAttr.ControlModel.ControlType + "|" + mAttr.AttrId;
                    }
                    if (model != null)
                    {
                        list.Add(model);
                    }
                }
            }

            result["data"] = list;
            result["result"] = 0;
        }

        protected void DeleteWatermark(Dictionary<string, object> result)
        {
            // Deletes a watermark by id and returns the service code; a missing id is sent as 0.
            int watermarkId = PageHelper.GetFormValue("watermarkId", 0);

            int nResult = WebsiteUtility.Instance.WatermarkManagement.DeleteWatermark(WebsiteUtility.CurrentUserToken, watermarkId);
            result["result"] = nResult;
        }
        protected void GetWatermarkToJson(Dictionary<string, object> result)
        {
            // Returns the watermarks that apply to one file version as client-side JSON under
            // "water". Without a code a token is required (result 1, "token not null"). A numeric
            // code is treated as a share code, any other code as a publish code, and each yields
            // an impersonated msgToken.
            int fileVerId = PageHelper.GetFormValue("fileVerId", 0);
            int fileId = PageHelper.GetFormValue("fileId", 0);
            string token = PageHelper.GetFormValue("token", "");
            string code = PageHelper.GetFormValue("code", "");
            var browserPlatform = PageHelper.GetFormValue("browserPlatform", 0);
            UserInfo _publishUser = null;
            string msgToken = token;
            int n;
            bool isPublish = false;
            if (string.IsNullOrEmpty(code))
            {
                if (string.IsNullOrEmpty(token))
                {
                    result["result"] = 1;
                    result["msg"] = "token not null";                    
                    return;
                }
            }
            else
            {
                if (int.TryParse(code, out n))
                {
                    // For a share code only msgToken changes and the request token stays in use
                    // for the lookups below; for a publish code the impersonated token replaces
                    // it.
                    ImpersonationHelper.ImpersonateShare(code, WebsiteUtility.UserHostAddress, out msgToken);
                }
                else
                {
                    ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out msgToken);
                    token = msgToken;
                }
                // _publishUser is the user behind the code; without a code it is set to the
                // signed-in user further down.
                _publishUser = RegionApi.GetUserInfoByToken(msgToken);
                isPublish = true;
            }
            try
            {
                var water = new List<Dictionary<string, string>>();
                bool flag = false;
                IEDoc2File file = RegionApi.GetDoc2File(token, fileId, fileVerId);
                // fileVerId 0 means the latest version of the file.
                fileVerId = fileVerId == 0 ? file.FileLastVerId : fileVerId;
                IEDoc2FileVer fileVer = RegionApi.GetFileVerById(fileVerId);
                var watermarklist = RegionApi.GetWatermarks(token, file.ParentFolderId);
                string fileSuffix = file.FileExtName;
                // The suffix falls back to the latest version's extension name and is lower-cased
                // before WatermarkCore matches it.
                if (string.IsNullOrEmpty(fileSuffix))
                {
                    fileSuffix = file.FileLastVerExtName;
                }
                fileSuffix = fileSuffix.ToLower();
                bool inherit;
                List<EDoc2FolderWatermark> watermarkList = new List<EDoc2FolderWatermark>();                
                string cachekey = "";
                bool isOffice = false;
                var userInfo = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUser(token);
                if (!isPublish)
                {
                    _publishUser = userInfo;
                }
                WatermarkCore _watermarkCore = new WatermarkCore(token, "", "","", userInfo,
                    _publishUser, file, fileVer, null, null, watermarklist);
                if (watermarklist != null)
                {
                    // Fills watermarkList with the folder watermarks chosen for this suffix; flag
                    // reports whether any apply.
                    flag = _watermarkCore.GetEdoc2FolderWatermarks(watermarklist, fileSuffix,1, out watermarkList, out inherit, out isOffice, out cachekey);
                }

                // No matching watermark is not an error: the result is 0 with an empty water list,
                // and the impersonation is undone before this early return.
                if (!flag)
                {
                    result["result"] = 0;
                    result["water"] = water;
                    if(isPublish)
                        ImpersonationHelper.UndoImpersonate(msgToken);
                    return;
                }
                // The region watermark data supplies the user info that the filter is given.
                RegionWatermarkJson re = RegionApi.GetRegionWatermark(token, (int)WaterMarkType.WatermarkJson, fileId, fileVerId, file.ParentFolderId, browserPlatform);
               
                if (flag)
                {                    
                    // The filter gets the file, both users, both tokens and the request's query
                    // values; GetWaterMarkJson uses it for RepalceText and RequestImg.
                    var filter = new WatermarkFilter();                    
                    var _eDoc2UserInfo = re.GetEDoc2UserInfoByToken;
                    filter._eDoc2File = file;
                    filter._eDoc2UserInfo = _eDoc2UserInfo;
                    filter.RegionWatermark = re;    
                    filter.MsgToken = msgToken;
                    filter.Token = token;
                    filter._publishUser = _publishUser;
                    filter.FilterContext = new DownloadFileHandle(file.FileId, file.FileCurVerId,
                         Code_Expand.HttpContext.Current, "", "", "");
                    // A query key with several values is flattened by StringValues.ToString, which
                    // joins them with commas.
                    filter.Queries = Code_Expand.HttpContext.Current.Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString());
                    // One dictionary per chosen watermark, in the order WatermarkCore returned
                    // them.
                    foreach (EDoc2FolderWatermark item in watermarkList)
                    {
                        water.Add(GetWaterMarkJson(item, token,filter, file, fileVer));
                    }
                    result["result"] = 0;
                    result["water"] = water;
                }
            }
            catch (Exception ex)
            {
                // Errors give result 1 with the exception object as msg; the impersonation is
                // still undone below.
                result["msg"] = ex;
                result["result"] = 1;                
            }
            if(isPublish)
                ImpersonationHelper.UndoImpersonate(msgToken);
        }


   
        /// <summary>
        /// Folder under the application's wwwroot/external/watercache where text watermarks are
        /// rendered to PNG files.
        /// </summary>
        private string SubLocalPath
        {
            get
            {
                return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"wwwroot", "external", "watercache");
            }
        }

        private Dictionary<string, string> GetWaterMarkJson(EDoc2FolderWatermark watermark, string token,
            WatermarkFilter watermarkFilter, IEDoc2File file, IEDoc2FileVer fileVer)
        {           
            // Reads one watermark's XML config, taking the document's first child as root, into
            // the keys the client draws from: position, tiled, translateX, translateY and picture
            // as a PNG data URI. Type 0 renders text to an image here; any other type uses either
            // an attached file id or an image URL.
            string xml = watermark.WatermarkCfg;
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNode root = doc.FirstChild;
            Dictionary<string, string> json = new Dictionary<string, string>();

            // position, rotate, translateX and translateY must be present; a missing one throws a
            // NullReferenceException that reaches the caller's catch.
            json["position"] = root.SelectSingleNode("position").InnerText;
            string rotateStr = root.SelectSingleNode("rotate").InnerText;
            // A missing clarity defaults to "9"; a non-numeric rotate or clarity becomes 0 through
            // TryParse.
            string clarityStr = root.SelectSingleNode("clarity") == null
                ? "9"
                : root.SelectSingleNode("clarity").InnerText;
            int rotate;
            int.TryParse(rotateStr, out rotate);
            int clarity = 0;
            int.TryParse(clarityStr, out clarity);
            // A missing tiled element is reported as "1".
            json["tiled"] = root.SelectSingleNode("tiled") == null ? "1" : root.SelectSingleNode("tiled").InnerText;
            json["translateX"] = root.SelectSingleNode("translateX").InnerText;
            json["translateY"] = root.SelectSingleNode("translateY").InnerText;

            
            

            if (watermark.WatermarkType == 0)
            {
                string wookTxt = root.SelectSingleNode("text").InnerText;
                // The text goes through the filter's RepalceText with this file and version before
                // rendering, so the image shows the resulting text.
                wookTxt = watermarkFilter.RepalceText(wookTxt, file, fileVer);

                string color = root.SelectSingleNode("color").InnerText;
                string strSize = root.SelectSingleNode("size").InnerText;
                int size;
                int.TryParse(strSize, out size);
                string fullpath = System.IO.Path.Combine(SubLocalPath, "images");
                if (!Directory.Exists(fullpath))
                {
                    Directory.CreateDirectory(fullpath);
                }
                var userInfo = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUser(token);
                // The file name starts with an MD5 of text, rotation, clarity, color, size and the
                // user's IdentityId, followed by a new GUID in N format and "_water.png", so each
                // call writes a new file.
                var keymd5 = MelvoZa.Common.Cryptography.MD5Encoding(wookTxt + rotate + clarity + color + strSize + userInfo.IdentityId);
                //生成文件路径
                string pathimg = System.IO.Path.Combine(fullpath, keymd5 + string.Format("{0:N}_water", System.Guid.NewGuid())) + ".png";
                if (!File.Exists(pathimg))
                {
                    // The PNG is written to disk first and then read back as base64 for the data
                    // URI.
                    WatermarkSkia.CreateTextToImage(wookTxt, pathimg, size, color, clarity, rotate, 4, 0, 0);
                    string base64str = WatermarkSkia.GetBase64FromImage(pathimg);
                    json["picture"] = "data:image/png;base64," + base64str;
                }
                else
                {
                    string base64str = WatermarkSkia.GetBase64FromImage(pathimg);
                    json["picture"] = "data:image/png;base64," + base64str;
                }
            }
            else
            {
                // A numeric picture value is read as the id of a stored file; otherwise pictureUrl
                // is fetched. If neither is set, no "picture" key is added.
                string picture = root.SelectSingleNode("picture")?.InnerText;
                string pictureUrl = root.SelectSingleNode("pictureUrl")?.InnerText;
                int fileid;
                if (!string.IsNullOrEmpty(picture) && int.TryParse(picture, out fileid))
                {
                    string base64str = GetWaterImage(fileid, token, clarity, rotate);
                    json["picture"] = "data:image/png;base64," + base64str;
                }
                else if (!string.IsNullOrEmpty(pictureUrl))
                {
                    // The angle is mirrored as 360 - rotate, as in GetWaterImage; a configured 30
                    // is applied as 330.
                    rotate = 360 - rotate;
                    // The URL is decoded, ParamReplacer fills it from the file and version, and
                    // the filter downloads the image.
                    pictureUrl = WebUtility.UrlDecode(pictureUrl);
                    pictureUrl = WaterMarker.ParamReplacer.Replace(file, fileVer, pictureUrl);
                    Stream stream = watermarkFilter.RequestImg(pictureUrl);
                    // Here clarity goes to TransparentImage unchanged, whereas GetWaterImage adds
                    // 1 and skips the step at 10.
                    string base64str = WatermarkComm.GetBase64FromBitmap(
                        WatermarkComm.TransparentImage(WatermarkComm.RotateImg(Image.FromStream(stream), rotate),
                            clarity));
                    json["picture"] = "data:image/png;base64," + base64str;
                    stream.Dispose();
                }
            }
            return json;
        }


        /// <summary>
        /// 获取水印图片
        /// </summary>
        /// <param name="fileid">水印图片所在附件位置</param>
        /// <returns>水印图片base64</returns>
        private string GetWaterImage(int fileid, string token, int clarity, int rotate)
        {
            // Downloads the stored file with the given id through the file agent, then applies
            // transparency and rotation and returns PNG base64. A missing file returns null, and
            // any exception is logged and also returns null, which the caller appends to the
            // data-URI prefix.
            try
            {
                rotate = 360 - rotate;
                var file = RegionApi.GetDoc2File(token, fileid, 0);
                if (file == null)
                {
                    return null;
                }

                // The download rule for the latest version is fetched first and passed, together
                // with the Origin storage type, into FAInput.
                var ruleResult = RegionApi.GetDownloadRuleResult(token, file.FileLastVerId);
                var faInput = new FAInput(file.FileLastVerId, FileStorageType.Origin,
                    ruleResult, "");
                var fileAgent = RegionApi.CreateFileAgent();
                if (fileAgent == null)
                {
                    MelvoZa.Package.Log.LogManager.Error("FA为空", "PrimaryUrl:" + RegionConfig.PrimaryUrl);
                }

                string base64str = "";
                using (Stream stream = new MemoryStream())
                {
                    // .Result blocks until the async download ends; a failed result throws with
                    // its Reason and error code, and the catch below logs it.
                    var result = fileAgent.DownloadFileAsync(token, RegionConfig.CurrentRegion.RegionId, faInput, stream).Result;
                    if (!result.IsSuccess)
                    {
                        throw new Exception(string.Format("Reason={0},nResult={1}", result.Reason, result.EDoc2ErrorCode));
                    }
                    // The MemoryStream is rewound so Image.FromStream reads from the start.
                    stream.Position = 0;
                    var img = Image.FromStream(stream);
                    // A clarity of 10 skips TransparentImage; any other value is passed on as
                    // clarity + 1, so the default 9 becomes 10.
                    if (clarity != 10)
                    {
                        img = WatermarkComm.TransparentImage(img, clarity + 1);
                    }

                    img = WatermarkComm.RotateImg(img, rotate);
                    base64str = WatermarkComm.GetBase64FromBitmap(img);
                }

                return base64str;
            }
            catch (Exception e)
            {
                MelvoZa.Package.Log.LogManager.Error("存储水印图出错", "错误内容:" + e);
                return null;
            }
        }
        /// <summary>
        /// 获得加水印后的Html数据
        /// </summary>
        /// <param name="fileVerId">文件版本Id</param>
        /// <param name="fileId">文件Id</param>
        /// <param name="token">用户登录凭证</param>
        /// <param name="msgToken">消息验证凭证</param>
        private int GetWatermarkHtmlData(int fileVerId, int fileId, string code, int browserPlatform, string token, string msgToken, out string htmlData, out string msg)
        {
            // Return codes: 0 with htmlData on success, 4 when there is neither code nor token, 9
            // when no watermark matches or no HTML was produced, and 1 for any exception, which is
            // logged.
            int result = 0;
            htmlData = "";
            msg = "";
            try
            {
                bool isconvert = false;
                WaterMarkType wmt;                
                if (string.IsNullOrEmpty(code))
                {
                    if (string.IsNullOrEmpty(token))
                    {
                        msg = "token为空不能调用";
                        return 4;
                    }                    
                }
                else
                {
                    // With a code, token is replaced by the impersonated publish token, which the
                    // finally block releases; msgToken stays as passed in.
                    ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out token);
                }                   

                IEDoc2File file = RegionApi.GetDoc2File(token, fileId, fileVerId);

                fileVerId = fileVerId == 0 ? file.FileLastVerId : fileVerId;
                IEDoc2FileVer fileVer = RegionApi.GetFileVerById(fileVerId);

                bool flag = false;
                
                var watermarklist = RegionApi.GetWatermarks(token, file.ParentFolderId);
                string fileSuffix = file.FileExtName;
                if (string.IsNullOrEmpty(fileSuffix))
                {
                    fileSuffix = file.FileLastVerExtName;
                }
                fileSuffix = fileSuffix.ToLower();
                bool inherit;
                List<EDoc2FolderWatermark> watermarkList = new List<EDoc2FolderWatermark>();
                string cachekey = "";
                bool isOffice = false;
                // userInfo comes from token and publishUser from msgToken, so they can be
                // different users.
                var userInfo = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(token);
                var publishUser= OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(msgToken);
                WatermarkCore _watermarkCore = new WatermarkCore(token, "", "", "", userInfo,
                     publishUser, file, fileVer, null, null,watermarklist);
                if (watermarklist != null)
                {
                    flag = _watermarkCore.GetEdoc2FolderWatermarks(watermarklist, fileSuffix,1, out watermarkList, out inherit, out isOffice, out cachekey);
                }

                if (!flag)
                {
                    // Returning 9 here happens before any HTML page is built.
                    return 9;
                }
                string wmData = "";
                // Registering CodePagesEncodingProvider makes gb2312 available on .NET Core; the
                // base page is an empty html/body document in that encoding.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                Encoding pag = Encoding.GetEncoding("gb2312");
                string data = @"<html><body></body></html>";
                //创建html流
                Stream oStream = new MemoryStream(pag.GetBytes(data));
               
                RegionWatermarkJson waterMark = RegionApi.GetRegionWatermark(token,
                    (int)WaterMarkType.WatermarkJson, fileId, fileVerId, file.ParentFolderId, browserPlatform);
                
                if (flag)
                {
                    // Putting the date in the key makes the cached HTML differ from one day to the
                    // next.
                    var timeStr = DateTime.Now.ToString("yyyy-MM-dd");
                    if (isconvert)
                    {
                        timeStr = DateTime.Now.ToString("HH:mm");
                        isconvert = false;
                    }
                    var filter = new WatermarkFilter();                    
                    var _eDoc2UserInfo = waterMark.GetEDoc2UserInfoByToken;
                    var queryJson = SerializeHelper.JSONSerialize(Code_Expand.HttpContext.Current.Request.Query).ToString();
                    // The key joins WatermarkCore's cachekey, the date, version id, modify time,
                    // user id, name and main position, file size and the serialized query, so a
                    // change in any of them gives a new MD5 and a new cache entry.
                    cachekey = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", cachekey, timeStr, fileVer.File_VerId, file.FileModifyTime, _eDoc2UserInfo.IdentityId, _eDoc2UserInfo.Name, _eDoc2UserInfo.MainPositionId, file.FileCurSize, queryJson);
                    // For Office files viewed with a msgToken, the token user's IdentityId is
                    // appended so that different viewers do not share one entry.
                    if (isOffice && !string.IsNullOrEmpty(msgToken) && userInfo != null)
                    {
                        cachekey = string.Format("{0}{1}", cachekey, userInfo.IdentityId);
                    }
                    var codemd5 = WatermarkComm.MD5Encoding(cachekey);                    
                    fileSuffix = ".html";
                    Stream stream;
                    string path = "";
                    // A non-empty cached stream is read as it is; otherwise the page is rebuilt
                    // below.
                    stream = FileLocalCache.PdfLocalCacheInstance.GetStreamLocalCache(file.FileId, fileVer.File_VerId, fileSuffix, codemd5);
                    if (stream == null || stream.Length == 0)
                    {                        
                        // The base page is saved once per file version and size at path, which
                        // AddWatermark and the fallback read.
                        path = FileLocalCache.PdfLocalCacheInstance.LocalCacheFullPath(file.FileId, fileVer.File_VerId,
                            fileSuffix, file.FileCurSize.ToString());
                        if (!File.Exists(path))
                        {
                            WatermarkComm.SaveFile(path, oStream);
                        }

                        filter._eDoc2UserInfo = _eDoc2UserInfo;
                        filter.RegionWatermark = waterMark;
                        filter._codemd5 = codemd5;
                        filter.MsgToken = msgToken;
                        filter.Token = token;
                        filter.FilterContext = new DownloadFileHandle(file.FileId, file.FileCurVerId,
                            Code_Expand.HttpContext.Current, "", "", "");
                        filter.Queries = Code_Expand.HttpContext.Current.Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString());
                        // GetWaterMarkStream reports the watermark kind in wmt. Only the JSON kind
                        // is processed here: text goes through RepalceText, pictures through
                        // ReplaceImage, and AddWatermark writes them into the page at path.
                        stream = _watermarkCore.GetWaterMarkStream(oStream, out wmt, 1);
                        if (wmt == WaterMarkType.WatermarkJson)
                        {
                            List<WaterMarkInfo> watermarkInfos = new List<WaterMarkInfo>();
                            foreach (var info in _watermarkCore.GetWaterMarkInfos())
                            {
                                var watermarkInfo = info;
                                if (info.WatermarkType == WatermarkTypeEnum.Text)
                                {
                                    watermarkInfo.Text = filter.RepalceText(info.Text, file, fileVer);
                                }
                                else
                                {
                                    watermarkInfo.Picture = filter.ReplaceImage(info.Picture, info.PictureUrl, file, fileVer);
                                }

                                watermarkInfos.Add(watermarkInfo);
                            }

                            stream = _watermarkCore.AddWatermark(watermarkInfos, fileSuffix, path);
                        }

                        // Non-empty output is stored in the cache under codemd5 and read back
                        // through WriteMemory; otherwise WriteMemory reads the file at path.
                        if (stream != null && stream.Length > 0)
                        {
                            var gzipPath = FileLocalCache.PdfLocalCacheInstance.SaveLocalFile(file.FileId, fileVer.File_VerId,
                                stream, codemd5, fileSuffix);
                            wmData = new StreamReader(filter.WriteMemory(gzipPath)).ReadToEnd();
                        }
                        else
                        {
                            wmData = new StreamReader(filter.WriteMemory(path)).ReadToEnd();
                        }
                    }
                    else
                    {
                        wmData = new StreamReader(stream).ReadToEnd();
                    }
                }

                // Empty data also returns 9.
                if (string.IsNullOrEmpty(wmData))
                {
                    return 9;
                }

                // CsQuery removes the first div element and the script elements, and only the
                // body's inner HTML is returned.
                var dom = CQ.CreateDocument(wmData);
                dom.Document.GetElementsByTagName("body")[0].Document.GetElementsByTagName("div")[0].Remove();
                var scriptlist = dom.Document.GetElementsByTagName("body")[0].Document.GetElementsByTagName("script");
                for (int i = 0; i < scriptlist.Length; i++)
                {
                    var ele = scriptlist[i];
                    ele.Remove();
                }
                oStream.Close();
                oStream.Dispose();
                wmData = dom.Document.GetElementsByTagName("body")[0].InnerHTML;
                htmlData = wmData;
                return result;
            }
            catch (Exception e)
            {                                
                MelvoZa.Package.Log.LogManager.Error("GetWatermarkHtmlData()",
                    e.Message + "\n" + e.StackTrace);
                return 1;
            }
            finally
            {
                // Impersonation is undone only when a code started it, using the impersonated
                // token.
                if (!string.IsNullOrEmpty(code))
                {
                    ImpersonationHelper.UndoImpersonate(token);
                }
            }
        }

        protected void GetWatermarkHtml(Dictionary<string, object> result)
        {
            // Builds the HTML for the signed-in user, with the cookie token as token and the
            // current user token as msgToken. browserPlatform defaults to 1 here but to 0 in
            // GetWatermarkToJson.
            int fileVerId = PageHelper.GetFormValue("fileVerId", 0);
            int fileId = PageHelper.GetFormValue("fileId", 0);
            string code = PageHelper.GetFormValue("code", "");
            var browserPlatform = PageHelper.GetFormValue("browserPlatform", 1);
            string cCUT = WebsiteUtility.CurrentUserCookieToken;
            string cUT = WebsiteUtility.CurrentUserToken;
            int nresult = GetWatermarkHtmlData(fileVerId, fileId, code, browserPlatform, cCUT,cUT ,out string htmlData, out string msg);
            
            result["result"] = nresult;
            result["msg"] = msg;
            result["html"] = htmlData;
        }
        /// <summary>
        /// 获得水印数据
        /// </summary>
        /// <param name="result"></param>
        protected void GetWatermarkHtmlByOOS(Dictionary<string, object> result)
        {
            // dataParams carries encrypted data that is decoded into the online-editing extension;
            // if decoding yields null, the handler returns with the result dictionary left empty.
            string dataParams = PageHelper.GetFormValue("dataParams", "");

            OnlineOOSExtendInfo ooSExtend = OOSManager.Instance.GetOOSExtendByEncryptData(dataParams);
            if (ooSExtend == null)
            {
                return;
            }
            var browserPlatform = PageHelper.GetFormValue("browserPlatform", 1);
            string token = ooSExtend.Token;
            string msgToken = ooSExtend.Token;
            // The extension's token serves as both token and msgToken, and its PublishCode, when
            // set, makes GetWatermarkHtmlData impersonate.
            int nresult=GetWatermarkHtmlData(ooSExtend.CurrentFileVerId, ooSExtend.FileId, ooSExtend.PublishCode, browserPlatform, token,msgToken, out string htmlData, out string msg);
            
            result["result"] = nresult;
            result["msg"] = msg;
            result["html"] = htmlData;
        }
    }
}
