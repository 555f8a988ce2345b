/*
 * Serves form-template listing and document-agent zip and save requests, and holds a private
 * comparer for publish records plus two small data types. Each public handler takes its input from
 * the passed dictionary or the request form, calls a template or document-management service, and
 * writes its output back into that same dictionary. The static vocabulary is read once, when the
 * WebClient type is first initialised, from a binary word-vector file in the application base
 * directory, so an unreadable file fails type initialisation rather than a single request.
 */
using MelvoZa.Data;
using MelvoZa.Dto.Org;
using System;
using System.Collections.Generic;
using System.IO;
using MelvoZa.Package.Log;
using MelvoZa.Common.Cache;
using MelvoZa.Document;
using MelvoZa.Website.Core.Model;
using Word2vec;
using Word2vec.Tools;
using System.Data.Common;
using System.Collections.Concurrent;
using MelvoZa.FileAgent;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelvoZa.Form.Data;
using System.IO.Compression;
using MelvoZa.Form;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        private int _topTeamFolderId = 7;
        private string _permCalcuMaxDegreeOfParallelism = string.Empty;
        /// <summary>
        /// Lower-case image extensions without a leading dot.
        /// </summary>
        private readonly string[] _imageType = new string[] { "jpg", "png", "jpeg", "bmp" };
        /// <summary>
        /// Per-instance cache named "AddMenuCache"; the right-side panel handlers read its
        /// "add_menu_data" entry and splice the value into panel URLs.
        /// </summary>
        private EDoc2CacheManager addMenuCache = new EDoc2CacheManager("AddMenuCache", false);
        private static Vocabulary vocabulary = new Word2VecBinaryReader().Read(Path.Combine(AppContext.BaseDirectory, "words.vector"));

        /// <summary>
        /// 获取表单模板数据
        /// </summary>
        public void RptEformTemplate(Dictionary<String, Object> result)
        {
            // fileIds is a comma-separated string, so "12,15" yields two lookups; the Dictionary
            // indexer throws KeyNotFoundException if fileIds, origin or moduleType is absent.
            var folderIds = result["fileIds"].ToString().Split(",");
            var origin = result["origin"].ToString();
            var moduleType = result["moduleType"].ToString();
            Form.Core.Service.FormTemplateService formTempSerivce = new Form.Core.Service.FormTemplateService();
            List<TemplateFileData> templateFileList = new List<TemplateFileData>();

            // If one lookup throws, the templates gathered before it are kept, the error is
            // logged, and conversion still runs on the partial list.
            try
            {
                foreach(var folder in folderIds)
                {
                    templateFileList.AddRange(formTempSerivce.SelectoneFileInfo(folder));
                }
                
            }
            catch (Exception ex)
            {
                LogManager.Error("", "RptEformTemplate  : 获取模板报错 : " + ex.ToString(), null);
            }

            // Conversion runs even when every lookup failed, in which case it receives an empty
            // list.
            var templateInfoList = formTempSerivce.TempalteDataTrans(templateFileList, origin, moduleType);

            result["templateList"] = templateInfoList;
            // totalCount counts the raw template files fetched, not the converted entries placed
            // in templateList.
            result["totalCount"] = templateFileList.Count;

        }

        /// <summary>
        /// 添加压缩包
        /// </summary>
        public void ZipFileOrFolder(Dictionary<String, Object> result)
        {
            var strJson = (string)Context.Request.Form["strJson"];
            // The same JSON is passed twice, once as the raw string and once deserialized into
            // FexAgentInfo.
            var folders = JsonConvert.DeserializeObject<FexAgentInfo>(strJson);
            result["result"] =  WebsiteUtility.Instance.DocumentManagement.ZipFileOrFolder(GetTokenByCondition(),strJson, folders); 
        }

        /// <summary>
        /// Saves through the document agent, passing the form's path value on unchanged; the
        /// service's return value is placed in result["result"].
        /// </summary>
        public void FexAgentFileSave(Dictionary<String, Object> result)
        {
            var directPath = (string)Context.Request.Form["path"]; 
            result["result"] = WebsiteUtility.Instance.DocumentManagement.FexAgentFileSave(directPath);
        }

        /// <summary>
        /// Orders publish records by the field chosen in the constructor; descending order is
        /// produced by negating the ascending comparison, so for names "A" and "B" the -1 becomes 1
        /// and "B" sorts first.
        /// </summary>
        private class EDoc2FilePublishComparer : IComparer<FileAndFolderPublish>
        {
            private CompareTypeEDoc2FilePublish _type;
            private bool _sortDesc;

            public EDoc2FilePublishComparer(CompareTypeEDoc2FilePublish type, bool sortDesc)
            {
                _type = type;
                _sortDesc = sortDesc;
            }

            public int Compare(FileAndFolderPublish x, FileAndFolderPublish y)
            {
                switch (_type)
                {
                    case CompareTypeEDoc2FilePublish.Publish_Name:
                        if (_sortDesc)
                            return x.Publish_Name.CompareTo(y.Publish_Name) * -1;
                        return x.Publish_Name.CompareTo(y.Publish_Name);
                    case CompareTypeEDoc2FilePublish.Publish_BeginTime:
                        if (_sortDesc)
                            return x.Publish_BeginTime.CompareTo(y.Publish_BeginTime) * -1;
                        return x.Publish_BeginTime.CompareTo(y.Publish_BeginTime);
                    case CompareTypeEDoc2FilePublish.Publish_EndTime:
                        if (_sortDesc)
                            return x.Publish_EndTime.CompareTo(y.Publish_EndTime) * -1;
                        return x.Publish_EndTime.CompareTo(y.Publish_EndTime);
                    // An unknown compare type falls back to ascending name order and ignores
                    // _sortDesc.
                    default:
                        return x.Publish_Name.CompareTo(y.Publish_Name);
                }
            }

            public enum CompareTypeEDoc2FilePublish
            {
                Publish_Name = 0,
                Publish_BeginTime = 1,
                Publish_EndTime = 2,
            }
        }

        private class UserIconModel
        {
            public int UserId { get; set; }
            public string Icon { get; set; }
        }

        public class jsonRecommend
        {
            public int result { get; set; }
            public string[] data { get; set; }
        }
    }
}
