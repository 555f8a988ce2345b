using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using MelvoZa.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 网页客户端控件
    /// </summary>
    public partial class WebClient : RichClientControl
    {
        public void GetTagList(Dictionary<string, object> result)
        {
            Dictionary<object, object> folderDescTagList = new Dictionary<object, object>();
            Dictionary<object, object> settlementDescTagLsit = new Dictionary<object, object>();
            string onlytaglist = Context.Request.Form["onlytaglist"].ToString();
            bool isTagNullOrdesc = true;
            if (!string.IsNullOrEmpty(onlytaglist))
            {
                isTagNullOrdesc = false;
            }
            var ret = WebsiteUtility.Instance.DocumentManagement.GetTags(GetTokenByCondition(), "", 0, "", isTagNullOrdesc, out folderDescTagList);
            if (ret == (int)Dto.ErrorCode.Success)
            {
                result["tags"] = new List<dynamic>(folderDescTagList.Take(50).Select(s => new { name = s.Key, id = s.Value }));
            }
            
            result["result"] = ret;
        }

        public void GetCurrentUserTagList(Dictionary<string, object> result)
        {
            int ret;

            ret = WebsiteUtility.Instance.DocumentManagement.GetTagsByCreatorId(((OrgBasicInfo)WebsiteUtility.CurrentUser).IdentityId, out var tags);
            if (ret == (int)Dto.ErrorCode.Success)
            {
                result["tags"] = tags;
            }
            result["result"] = ret;
        }

        public void GetTagsAll(Dictionary<string, object> result)
        {
            int PageNum = int.Parse(Context.Request.Form["PageNum"].ToString());
            int themeColor = int.Parse(Context.Request.Form["themeColor"].ToString());
            List<Dictionary<string, string>> resData = new List<Dictionary<string, string>>();
            int ret = WebsiteUtility.Instance.DocumentManagement.GetTagsAll(WebsiteUtility.CurrentUserToken, PageNum, themeColor, out resData);
            result["Tags"] = resData;
            result["result"] = ret;
        }
        public void CreateUserTagBatch(Dictionary<string, object> result)
        {

            Dictionary<object, object> folderDescTagList = new Dictionary<object, object>();
            Dictionary<object, object> settlementDescTagLsit = new Dictionary<object, object>();
            string tagNames = PageHelper.GetFormValue("tagNames", "");
            if (string.IsNullOrEmpty(tagNames))
            {
                result["result"] = 0;
                return;
            }
            string[] tagNamelist = tagNames.Split(",");
            if (tagNamelist == null && tagNamelist.Length == 0)
            {
                result["result"] = 0;
                return;
            }
            List<string> tagNamelist1 = new List<string>();
            foreach (var item in tagNamelist)
            {
                string tagName = item.Trim();
                if (!string.IsNullOrEmpty(tagName))
                {
                    tagName = tagName.Length > 12 ? tagName.Substring(0, 12) : tagName;
                    tagNamelist1.Add(tagName);
                }
            }
            var ret = WebsiteUtility.Instance.DocumentManagement.CreateUserTagBatch(GetTokenByCondition(), tagNamelist1.ToList());
            result["result"] = ret;
        }

        public void GetFileListByTag(Dictionary<string, object> result)
        {
            var token = this.GetTokenByCondition();
            var tagName = Context.Request.Form["tagName"].ToString() ?? "";
            int pageSize = int.Parse(string.IsNullOrEmpty(Context.Request.Form["pageSize"].ToString()) ? "9999" : Context.Request.Form["pageSize"].ToString());
            int pageNum = int.Parse(string.IsNullOrEmpty(Context.Request.Form["pageNum"].ToString()) ? "1" : Context.Request.Form["pageNum"].ToString());
            string sortField = (string)Context.Request.Form["sortField"];
            bool sortDesc = bool.Parse(string.IsNullOrEmpty(Context.Request.Form["sortDesc"].ToString()) ? "false" : Context.Request.Form["sortDesc"].ToString());
            var totalCount = 0;
            List<Dictionary<string, object>> datas = new List<Dictionary<string, object>>();
            List<IEDoc2File> files = null;
            List<string> objIds = null;

            var ret = WebsiteUtility.Instance.DocumentManagement.GetObjIdsByTag(token, tagName, null, null, null, pageNum, pageSize, out objIds, out totalCount, sortDesc, sortField);

            if (ret == (int)Dto.ErrorCode.Success)
            {
                switch (sortField)
                {
                    case "fileSize":
                        sortField = "FileCurSize";
                        break;
                    case "fileName":
                        sortField = "FileName";
                        break;
                    case "creatorName":
                        sortField = "FileCreateOperator";
                        break;
                    case "modifyTime":
                        sortField = "FileModifyTime";
                        break;
                    case "fileCurVerNum":
                        sortField = "FileCurVerNumStr";
                        break;
                    default:
                        sortField = "FileName";
                        break;
                }
                ret = WebsiteUtility.Instance.DocumentManagement.GetFilesByIds(token, objIds, sortDesc, sortField, true, out files);
                if (ret == (int)Dto.ErrorCode.Success)
                {
                    foreach (var file in files)
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>();
                        data = GetFileDict(file, GetTokenByCondition());
                        if (data != null)
                        {
                            datas.Add(data);
                        }
                    }
                }
            }
            result["totalCount"] = totalCount;
            result["result"] = ret;
            result["files"] = datas;
        }

        public void DeleteFileTagByTagName(Dictionary<string, object> result)
        {
            var tagName = Context.Request.Form["tagName"].ToString() ?? "";
            if (string.IsNullOrWhiteSpace(tagName))
            {
                result["result"] = -1;
                return;
            }
            var ret = WebsiteUtility.Instance.EDoc2FileManagement.DelTagByUserIdTagName(((OrgBasicInfo)WebsiteUtility.CurrentUser).IdentityId, tagName);
            result["result"] = ret;
        }

    }
}
