/*
 * Lists, creates, edits, hides and reorders right-side panel entries. Each handler reads form
 * fields, calls the matching SystemManagement method and writes the status and any list into the
 * dictionary; several handlers store the status under the key "resulr", and callers must read that
 * key. Create and update share one URL rule for content type 2: a command starting with ".." is
 * stored as is, and any other command is placed under external/rightpaneldoc together with the
 * "add_menu_data" cache value.
 */
using MelvoZa.Api.Document;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MelvoZa.Dto.Org;
using Newtonsoft.Json;
using System.Linq;
using MelvoZa.Common.Cache;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 右侧面板管理
    /// </summary>
    public partial class WebClient
    {

        /// <summary>
        /// 获取所有右侧面板列表
        /// </summary>
        public void GetRightSidePanelList(Dictionary<String, Object> result)
        {
            // The initial list is replaced by the out argument.
            List<EDoc2RightSidePanel> list = new List<EDoc2RightSidePanel>();
            int total;
            var res = WebsiteUtility.Instance.SystemManagement.GetRightSidePanelList(out list, out total);
            result["resulr"] = res;
            result["list"] = list;
        }

        /// <summary>
        /// 删除右侧面板
        /// </summary>
        public void DeleteRightSidePanel(Dictionary<String, Object> result)
        {
            // The key is read through PageHelper with an empty default.
            var key = Convert.ToInt32(PageHelper.GetFormValue("key", ""));
            var res = WebsiteUtility.Instance.SystemManagement.deleteRightSidePanel(key);
            result["result"] = res;
        }

        /// <summary>
        /// 新建信息栏
        /// </summary>
        public void SetRightSidePanel(Dictionary<String, Object> result)
        {
            var type = (string)Context.Request.Form["type"];
            var TextZhcn = (string)Context.Request.Form["TextZhcn"];
            var TextEn = (string)Context.Request.Form["TextEn"];
            var TextZhtw = (string)Context.Request.Form["TextZhtw"];
            var TextJp = (string)Context.Request.Form["TextJp"];
            var sort = Convert.ToInt32((string)Context.Request.Form["sort"]);
            // Panels created here are always non-system and visible.
            var IsSystem = false;
            var Icon = (string)Context.Request.Form["icon"];
            var Command = (string)Context.Request.Form["command"];
            var IsShow = true;
            var userid = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
            // The cache value is read on every call but is used only for a content-type-2 command
            // that does not start with "..".
            var cachevalue = addMenuCache.Get("add_menu_data");
            var classname = (string)Context.Request.Form["classname"];
            var ContentType = Convert.ToInt32((string)Context.Request.Form["ContentType"]);
            var ContentBaseUrl = (string)Context.Request.Form["ContentBaseUrl"];
            var ContentAddress = (string)Context.Request.Form["ContentAddress"];
            var ParameterSet = (string)Context.Request.Form["ParameterSet"];
            var url = string.Empty;
            // For example, command "notes" with cache value "v3" gives
            // "../../../../external/rightpaneldoc/notes/v3/index", while "../a/b" is kept
            // unchanged; other content types keep an empty url.
            if(ContentType == 2)
            {
                if (Command.StartsWith("..")){
                    url = Command;
                }else{
                    url = "../../../../external/rightpaneldoc/" + Command + "/index";
                    if(url != null)
                        url = "../../../../external/rightpaneldoc/" + Command + "/" + cachevalue.ToString() + "/index";
                }   
            } 
            int res = 0;
            // type is a comma-separated list and one panel is created per entry, so "a,b" creates
            // two panels with the same text, icon and url.
            if (type.Length!=0)
            {
                string[] list = type.Split(",");
                for(int i = 0; i < list.Length; i++)
                {
                   List<MelvoZa.Api.Document.EDoc2RightSidePanel> list2 = new List<MelvoZa.Api.Document.EDoc2RightSidePanel>();
                   int total;
                    res = WebsiteUtility.Instance.SystemManagement.GetTypeRightSidePanelList(list[i], out list2, out total);
                    // A panel is placed after the highest sort already present in its type; if a
                    // type has no panels, sort keeps the value from the form or from the previous
                    // iteration.
                    if (list2 != null && list2.Count > 0)
                        sort = list2.Select(t => t.Sort).Max() + 1;
                    // res is overwritten on every pass, so only the status of the last create is
                    // returned.
                    res = WebsiteUtility.Instance.SystemManagement.CreateRightSidePanel(list[i], userid, TextZhcn, TextEn, TextZhtw, TextJp, sort, IsSystem, Icon, url, IsShow, classname, ContentType, ContentBaseUrl, ContentAddress, ParameterSet);
                }
                
            }else
            {
                // An empty type string creates nothing and returns this code.
                res = 5403;
            }
            result["result"] = res;
        }

        /// <summary>
        /// 修改信息栏
        /// </summary>
        public void UpdateRightSidePanel(Dictionary<String, Object> result)
        {
            var TextZhcn = (string)Context.Request.Form["TextZhcn"];
            var TextEn = (string)Context.Request.Form["TextEn"];
            var TextZhtw = (string)Context.Request.Form["TextZhtw"];
            var TextJp = (string)Context.Request.Form["TextJp"];
            var Icon = (string)Context.Request.Form["icon"];
            var cachevalue = addMenuCache.Get("add_menu_data");//获取panel菜单缓存数据
            var Command = (string)Context.Request.Form["command"];//面板地址栏地址
            var url = string.Empty;//重新拼接后的面板地址栏地址
            var ContentType = Convert.ToInt32((string)Context.Request.Form["ContentType"]);
            var Id = Convert.ToInt32((string)Context.Request.Form["infobarId"]);//信息栏ID
            var IsSystem = Convert.ToBoolean((string)Context.Request.Form["IsSystem"]);
            string ContentBaseUrl = "";
            string ContentAddress = "";
            string ParameterSet = "";
            string Command2 = "";
            string Command3 = "";
            // A url is built only for non-system content-type-2 panels; in every other case url
            // stays empty and the three content fields come from the form instead.
            if (ContentType == 2 && IsSystem ==false) 
            {
                Command2 = (string)Context.Request.Form["command"];//面板地址栏地址
                if (Command2.StartsWith("..")){
                    url = Command2;
                }else{
                    url = "../../../../external/rightpaneldoc/" + Command2 + "/index";
                    if (url != null)
                        url = "../../../../external/rightpaneldoc/" + Command2 + "/" + cachevalue.ToString() + "/index";
                }
                    
            } else
            {
                ContentBaseUrl = (string)Context.Request.Form["ContentBaseUrl"];
                ContentAddress = (string)Context.Request.Form["ContentAddress"];
                ParameterSet = (string)Context.Request.Form["ParameterSet"];
            }
            // Every record returned for this id is updated, keeping its stored type, operator,
            // visibility and sort.
            var res = WebsiteUtility.Instance.SystemManagement.GetByIdRightSidePanelList(Id, out List<MelvoZa.Api.Document.EDoc2RightSidePanel> list);
            for (int i = 0; i < list.Count; i++)
            { 
                var id = list[i].Id;
                var type = list[i].Type;
                var operatorId = list[i].OperatorId;
                var IsShow = list[i].IsShow;
                var Sort = list[i].Sort;
                // Command is reassigned inside the loop, so from the second record onward the
                // branch depends on the first record's panel name rather than on the form value.
                if (Command == "")
                {
                    // With an empty command, the infobar name and panel name of the stored record
                    // are reused.
                    Command3 = list[i].InfobarName;
                    Command = list[i].RightSidePanelName;
                }  else if (Command.StartsWith("..")){
                    Command = list[i].RightSidePanelName;
                    Command3 = Command;
                }
                else
                {
                    Command3 = Command;
                }
                // Only the status of the last update is returned, and it is the lookup status if
                // no records were found.
                res = WebsiteUtility.Instance.SystemManagement.UpdateRightSidePanel(id, type, operatorId, TextZhcn, TextEn, TextZhtw, TextJp, Sort, IsSystem, Icon, url, Command3, Command, IsShow, ContentType, ContentBaseUrl, ContentAddress, ParameterSet);
            }
            result["result"] = res;
        }

        /// <summary>
        /// 右侧面板设置信息栏显示 || 隐藏
        /// </summary>
        public void RightSidePanelSetVisible(Dictionary<String, Object> result)
        {
            var key = Convert.ToInt32((string)Context.Request.Form["key"]);
            var isVisible = Convert.ToBoolean((string)Context.Request.Form["isVisible"]);
            // Shows or hides the panel with this key, depending on the form's boolean.
            var res = WebsiteUtility.Instance.SystemManagement.RightSidePanelSetVisible(isVisible, key);
            result["result"] = res;
        }

        /// <summary>
        /// 根据类型获取系统右侧面板列表
        /// </summary>
        public void GetTypeRightSidePanelList(Dictionary<String, Object> result)
        {
            List<EDoc2RightSidePanel> list = new List<EDoc2RightSidePanel>();
            var type = (string)Context.Request.Form["type"];
            int total;
            // Unlike SetRightSidePanel, the type is passed unsplit as a single value.
            var res = WebsiteUtility.Instance.SystemManagement.GetTypeRightSidePanelList(type, out list, out total);
            result["resulr"] = res;
            result["list"] = list;
        }

        /// <summary>
        /// 获取单条数据右侧面板列表
        /// </summary>
        public void GetAllRightSidePanelList(Dictionary<String, Object> result)
        {
            var id = Convert.ToInt32((string)Context.Request.Form["id"]);
            List<MelvoZa.Api.Document.EDoc2RightSidePanel> list;
            // Returns the records for a single id, the same lookup that UpdateRightSidePanel
            // iterates over.
            var res = WebsiteUtility.Instance.SystemManagement.GetByIdRightSidePanelList(id, out list);
            result["result"] = res;
            result["list"] = list;
        }

        /// <summary>
        /// 右侧面板设置信息栏显示排序
        /// </summary>
        public void EditRightSidePanelSort(Dictionary<String, Object> result)
        {
            var sort1 = Convert.ToInt32((string)Context.Request.Form["sort1"]);
            var sort2 = Convert.ToInt32((string)Context.Request.Form["sort2"]);
            var direct = (string)Context.Request.Form["direct"];
            var navType = (string)Context.Request.Form["navType"];
            // The value from GetTokenByCondition is passed as the first argument to the sort edit.
            var userId = GetTokenByCondition();
            // sort1, sort2, direct and navType are passed on without checks.
            var res = WebsiteUtility.Instance.SystemManagement.EditRightSidePanelSort(userId, sort1, sort2, direct, navType);
            result["resulr"] = res;
        }

    }
}
