/*
 * Serves the license and menu-configuration requests of a rich client control. Each handler reads
 * posted form values, calls WebsiteUtility.Instance.SystemManagement (usually with the token from
 * GetTokenByCondition) and writes its output into the shared result dictionary. The menu handlers
 * build a two-level tree from the flat menu list, with top-level rows (ParentId 0) and their
 * direct children. They keep an item only when it has both module and type associations. They also
 * build a sort map nested by module id, then type id. Built trees are stored in menuinfoCache and
 * served from it until a request posts update=1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Linq;

using MelvoZa;
using MelvoZa.Data;

using MelvoZa.Dto;

using ICSharpCode.SharpZipLib.Zip;


namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 功能:系统管理类
    /// </summary>
    public partial class SystemManager : RichClientControl
    {

        /// <summary>
        /// License信息
        /// </summary>
        private static LicenseInfo _licenseInfo;

        /// <summary>
        /// Each read calls GetLicenseInfo on the system-management service; nothing is kept between
        /// reads, so methods that read it once into a local get a single consistent license object.
        /// </summary>
        public static LicenseInfo LicenseInfo
        {
            get
            {
                return WebsiteUtility.Instance.SystemManagement.GetLicenseInfo();
            }
        }

        /// <summary>
        /// 得到License信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetLicenseInfo(Dictionary<string, object> result)
        {
            // Fills the license panel data. Environment.GetEnvironmentVariable yields null for an
            // unset variable, so MachineModel and SoftwareVersion may be null in the result.
            result["License"] = LicenseInfo;
            result["MachineModel"] = Environment.GetEnvironmentVariable("PRODUCT_FAMILIES");
            result["SoftwareVersion"] = Environment.GetEnvironmentVariable("INDRIVE_VERSION");
            // Uses the server's local clock, formatted as four-digit year, month and day joined by
            // hyphens.
            result["CurrentDate"] = DateTime.Now.ToString("yyyy-MM-dd"); ;
            result["jumpAddress"] = WebsiteUtility.Instance.InstanceConfiguration.DefaultRedirectUrl;

            // A result code of 0 is written unconditionally; no step above reports failure through
            // it.
            result["result"] = 0;
        }

        #region 根据模块名称判断模块是否启用
        /// <summary>
        /// 根据模块名称判断模块是否启用
        /// </summary>
        /// <param name="result"></param>
        protected void IsModuleEnable(Dictionary<string, object> result)
        {
            // The module name comes straight from the form and is compared case-sensitively below.
            string modelName = PageHelper.GetFormValue("modelName");
            bool isEnable = false;

            // MaxRegionServers is a count rather than a module entry: for example, 0 gives false
            // and 3 gives true.
            if (modelName == "MaxRegionServers")
            {
                isEnable = LicenseInfo.MaxRegionServers > 0;
            }
            else
            {
                // Every other name is answered by the license's own IsModuleEnable check.
                isEnable = LicenseInfo.IsModuleEnable(modelName);
            }
            result["isEnable"] = isEnable;
        }
        #endregion

        /// <summary>
        /// 得到菜单选择项
        /// </summary>
        /// <param name="result"></param>
        public void GetLicSelection(Dictionary<string, object> result)
        {
            // The license is read once so that every flag below comes from the same license
            // object.
            var lic = LicenseInfo;

            // Online preview depends on the product series, not on the module list; only these two
            // exact series strings turn it on.
            result["IsOnlinePreview"] = (lic.ProductSeries == "S1010") || (lic.ProductSeries == "S1020");
            // Each remaining flag is a plain membership test of one module name in EnabledModules.
            result["AnalysisReport"] = lic.EnabledModules.Contains("AnalysisReport");
            result["MultiCopy"] = lic.EnabledModules.Contains("MultiCopy");
            result["HighReliabilityHA"] = lic.EnabledModules.Contains("HighReliabilityHA");
            result["ClusterAbility"] = lic.EnabledModules.Contains("ClusterAbility");
            result["Subregion"] = lic.EnabledModules.Contains("Subregion");
            result["FederalArchitecture"] = lic.EnabledModules.Contains("FederalArchitecture");
            result["WatermarkStrategy"] = lic.EnabledModules.Contains("WatermarkStrategy");

            result["CollaborativeEditing"] = lic.EnabledModules.Contains("CollaborativeEditing");
            result["OfficeAddin"] = lic.EnabledModules.Contains("OfficeAddin");
            result["CloudAttachment"] = lic.EnabledModules.Contains("CloudAttachment");
            result["WeChatNailN"] = lic.EnabledModules.Contains("WeChatNailN");
            result["OCR"] = lic.EnabledModules.Contains("OCR");
            result["SDK"] = lic.EnabledModules.Contains("SDK");

            result["EarlyWarningViolation"] = lic.EnabledModules.Contains("EarlyWarningViolation");
            result["OnlineAnnotation"] = lic.EnabledModules.Contains("OnlineAnnotation");
            result["result"] = 0;
        }

        #region 获取菜单第三级栏目类型
        /// <summary>
        /// 获取所有栏目类型列表
        /// </summary>
        /// <returns></returns>
        protected void GetAllModuleList(int menudId, out List<IModuleMenu> moduleList, out List<IModuleMenu> typeList)
        {
            // Both lists come back through out parameters from the service, and callers must check
            // them for null before use. The token comes from GetTokenByCondition.
            WebsiteUtility.Instance.SystemManagement.GetAllModuleList(GetTokenByCondition(), menudId, out moduleList, out typeList);
        }
        #endregion

        #region 获取所有菜单配置信息
        /// <summary>
        /// 获取所有菜单配置信息
        /// </summary>
        /// <param name="result"></param>

        protected void GetAllMenuconfigInfo(Dictionary<string, object> result)
        {

            // The language is used as posted; "ja" is not mapped to "jp" here, so it and any other
            // unlisted value produce items with no "text" key.
            string language = (string)Context.Request.Form["language"];
            List<IMenuConfig> allList = GetAllMenuConfig();
            result["allList"] = allList;
            string jsonstr = string.Empty;
            // When the list is empty, jsonData stays an empty string rather than "[]".
            if (allList.Count > 0)
            {
                jsonstr += "[";
                // Only two levels are emitted: top-level rows (ParentId 0) and rows whose ParentId
                // equals a top-level Id. Rows nested deeper never appear.
                foreach (var t1 in allList.Where(m => m.ParentId == 0))
                {
                    // issystem carries a disabled checkbox as HTML, checked when IsSystem is 1. It
                    // uses single quotes, so it can sit inside the double-quoted JSON value
                    // without escaping. issystems carries the raw value.
                    string issystem = t1.IsSystem == 1 ? "<input type='checkbox' checked='checked' disabled='disabled' />" : "<input type='checkbox' disabled='disabled' />";
                    jsonstr += "{";
                    jsonstr += "\"id\":\"" + t1.Id.ToString() + "\",";
                    // JavaScriptStringEncode escapes quotes, backslashes and control characters,
                    // so each value stays one valid JSON string.
                    jsonstr += "\"command\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(t1.Command)) + "\",";
                    jsonstr += "\"icon\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(t1.Icon)) + "\",";
                    jsonstr += "\"issystem\":\"" + issystem + "\",";
                    jsonstr += "\"issystems\":\"" + t1.IsSystem.ToString() + "\",";
                    jsonstr += "\"modelType\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(t1.ModeleType)) + "\",";




                    // At the top level the text pair ends with a comma because "children" always
                    // follows.
                    switch (language)
                    {
                        case "zh-cn": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t1.Textzhcn) + "\","; break;
                        case "zh-tw": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t1.Textzhtw) + "\","; break;
                        case "en": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t1.Texten) + "\","; break;
                        case "jp": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t1.Textjp) + "\","; break;
                        default: break;
                    }


                    jsonstr += "\"children\":[";
                    foreach (var t2 in allList.Where(m => m.ParentId == t1.Id))
                    {
                        string issystem1 = t2.IsSystem == 1 ? "<input type='checkbox' checked='checked' disabled='disabled' />" : "<input type='checkbox' disabled='disabled' />";
                        jsonstr += "{";
                        jsonstr += "\"id\":\"" + t2.Id.ToString() + "\",";
                        jsonstr += "\"command\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(t2.Command)) + "\",";
                        jsonstr += "\"icon\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(t2.Icon)) + "\",";
                        jsonstr += "\"issystem\":\"" + issystem1 + "\",";
                        jsonstr += "\"issystems\":\"" + t2.IsSystem.ToString() + "\",";
                        jsonstr += "\"modelType\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(t2.ModeleType)) + "\",";

                        switch (language)
                        {
                            // Child text pairs have no trailing comma; they close the object.
                            case "zh-cn": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t2.Textzhcn) + "\""; break;
                            case "zh-tw": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t2.Textzhtw) + "\""; break;
                            case "en": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t2.Texten) + "\""; break;
                            case "jp": jsonstr += "\"text\":\"" + HttpUtility.JavaScriptStringEncode(t2.Textjp) + "\""; break;
                            default: break;
                        }


                        // Removes the comma left after modelType when the language matched no
                        // case. For example, "fr" leaves ...,"modelType":"x", which becomes ..."x"
                        // before "}," is added.
                        jsonstr = jsonstr.TrimEnd(',');
                        jsonstr += "},";
                    }
                    // Drops the comma after the last child. With no children, "[" has none to drop
                    // and the result is "children":[].
                    jsonstr = jsonstr.TrimEnd(',');
                    jsonstr += "]},";
                }
                // Drops the comma after the last top-level object. If there are rows but none at
                // the top level, the output is just "[]".
                jsonstr = jsonstr.TrimEnd(',');
                jsonstr += "]";
            }
            result["jsonData"] = jsonstr;
        }
        #endregion

        #region 获取菜单配置json数据
        /// <summary>
        /// 获取菜单配置Json数据
        /// </summary>
        /// <param name="result"></param>
        protected void GetMenuConfigJsonData(Dictionary<string, object> result)
        {
            // Returns the menu tree and sort map, shared by all languages through the fixed keys
            // "menuData" and "sortData".
            string language = (string)Context.Request.Form["language"];
            string updateValue = (string)Context.Request.Form["update"];//是否需要更新菜单信息
            if (!string.IsNullOrEmpty(language))
            {
                // The client may send "ja", but the switches below only know "jp".
                if (language == "ja")
                    language = "jp";
            }
            // Only the exact value "1" forces a rebuild, and only when a tree is already cached.
            if (!string.IsNullOrEmpty(updateValue))
            {
                if (updateValue.Equals("1"))
                {
                    if (menuinfoCache.ContainsKey("menuData"))
                    {
                        menuinfoCache.ClearAll();
                    }
                }

            }

            // The key has no language part, so the titles cached by the first build are returned
            // for every language until the cache is cleared.
            if (menuinfoCache.ContainsKey("menuData"))
            {
                object json = menuinfoCache.Get("menuData");
                object sort = menuinfoCache.Get("sortData");

                result["menuData"] = json;
                result["sortData"] = sort;
                return;
            }

            // firstList and secondList are deferred queries over allList; they are evaluated again
            // each time they are enumerated.
            var allList = GetAllMenuConfig();
            var firstList = allList.Where(m => m.ParentId == 0);
            var secondList = allList.Where(m => m.ParentId != 0);

            

            // The capacity of 50 is only an initial size; the list grows as needed.
            var json_list = new List<Dictionary<string, object>>(50);
            if (allList.Count > 0)
            {
                foreach (var i in firstList)
                {
                    var data = new Dictionary<string, object>();

                    GetAllModuleList(i.Id, out List<IModuleMenu> menuList1, out List<IModuleMenu> typeList1); //获取菜单关联模块信息
                    // A top-level item needs at least one module link and one type link. Otherwise
                    // it is skipped together with all its children.
                    if (menuList1 != null && menuList1.Count != 0 && typeList1 != null && typeList1.Count != 0)
                    {
                        string title = string.Empty;

                        // Unknown or missing languages fall back to the simplified-Chinese text.
                        switch (language)
                        {
                            case "zh-cn": title = i.Textzhcn; break;
                            case "zh-tw": title = i.Textzhtw; break;
                            case "en": title = i.Texten; break;
                            case "jp":title= i.Textjp;break;
                        
                            default: title = i.Textzhcn; break;
                        }

                        data["command"] = i.Command;
                        data["icon"] = i.Icon;
                        data["Id"] = i.Id;
                        data["text"] = title;
                        // lang carries all four texts, whatever language was requested, so the
                        // client can switch titles without another request.
                        var d2 = new Dictionary<string, object>();
                        d2["zhcn"] = i.Textzhcn;
                        d2["zhtw"] = i.Textzhtw;
                        d2["en"] = i.Texten;
                        d2["jp"] = i.Textjp;

                        data["lang"] = d2;

                        //栏目入口
                        if (typeList1.Count > 0)
                        {
                            var typelist = new List<string>();
                            typeList1.ForEach(item =>
                            {
                                // Single and double quotes are stripped from each type id; for
                                // example, 'doc' becomes doc.
                                typelist.Add(item.TypeId.Replace("'", "").Replace("\"", ""));
                            });
                            data["entryType"] = typelist;


                        }
                        if (!string.IsNullOrEmpty(i.Perm)) {

                          
                            // A comma-separated permission string such as "a,b" becomes ["a","b"].
                            // The "perm" key is left out when Perm is null or empty.
                            data["perm"] = i.Perm.Split(',');
                        }
                        

                        //栏目模块
                        if (menuList1.Count > 0)
                        {
                            var modulelist = new List<string>();
                            menuList1.ForEach(item =>
                            {
                                modulelist.Add(item.ModuleId.Replace("'", "").Replace("\"", ""));
                            });

                            data["moduleType"] = modulelist;
                        }

                        // Children are looked up by ParentId among the non-top-level rows; only
                        // one level below the top is read.
                        var subList = secondList.Where(m => m.ParentId == i.Id).ToList();
                        if (subList.Count > 0)
                        {
                            var json_sub = new List<Dictionary<string, object>>(10);
                            foreach (var j in subList)
                            {
                                var subdata = new Dictionary<string, object>();

                                GetAllModuleList(j.Id, out List<IModuleMenu> menuList2, out List<IModuleMenu> typeList2); //获取菜单关联模块信息
                                // Children follow the same rule as their parent: no module link or
                                // no type link means the child is left out.
                                if (menuList2 != null && menuList2.Count != 0 && typeList2 != null && typeList2.Count != 0)
                                {
                                    string title1 = string.Empty;

                                    switch (language)
                                    {
                                        case "zh-cn": title1 = j.Textzhcn; break;
                                        case "zh-tw": title1 = j.Textzhtw; break;
                                        case "en": title1 = j.Texten; break;
                                        case "jp": title1 = j.Textjp; break;
                                        default: title1 = j.Textzhcn; break;
                                    }


                                    
                                    subdata["command"] = j.Command;
                                    subdata["icon"] = j.Icon;
                                    subdata["Id"] = j.Id;
                                    subdata["text"] = title1;
                                    var d3 = new Dictionary<string, object>();
                                    d3["zhcn"] = j.Textzhcn;
                                    d3["zhtw"] = j.Textzhtw;
                                    d3["en"] = j.Texten;
                                    d3["jp"] = j.Textjp;

                                    subdata["lang"] = d3;

                                    var typelist = new List<string>();
                                    typeList2.ForEach(item =>
                                    {
                                        typelist.Add(item.TypeId.Replace("'", "").Replace("\"", ""));
                                    });
                                    subdata["entryType"] = typelist;

                                    if (!string.IsNullOrEmpty(j.Perm))
                                    {
                                        subdata["perm"] = j.Perm.Split(',');
                                    }


                                    var modulelist = new List<string>();
                                    menuList2.ForEach(item =>
                                    {
                                        modulelist.Add(item.ModuleId.Replace("'", "").Replace("\"", ""));
                                    });
                                    subdata["moduleType"] = modulelist;

                                    json_sub.Add(subdata);

                                }

                            }
                            // "children" is set whenever the parent has child rows, even if every
                            // child was filtered out and the list is empty.
                            data["children"] = json_sub;

                        }

                        json_list.Add(data);
                    }
                }
            }

            //获取所有栏目类型列表
            WebsiteUtility.Instance.SystemManagement.GetModuleList(GetTokenByCondition(), out List<IModuleMenu> moduleList); 

            ////菜单排序列表
            var typeLists = moduleList.GroupBy(m => m.ModuleId);
            var sort_dic = new Dictionary<string, object>();
            foreach (IGrouping<string, IModuleMenu> g1 in typeLists)
            {
                var innerdic = new Dictionary<string, object>();

                var menuGroupList = g1.GroupBy(m => m.TypeId);//根据模块分组
                foreach (IGrouping<string, IModuleMenu> g2 in menuGroupList)
                {
                    var arrList = new List<Dictionary<string, object>>();
                    var menuList = g2.ToList();
                    foreach (var q in menuList)
                    {
                        var dic = new Dictionary<string, object>();
                        // int.Parse requires MenuId and SortNum to be integer strings. Any other
                        // value throws here, before anything is cached.
                        dic.Add("menuId", int.Parse(q.MenuId));
                        dic.Add("sort", int.Parse(q.SortNum));

                        arrList.Add(dic);
                    }
                    // Quotes are stripped from group keys. Two keys that differ only by quotes
                    // become the same key, and Add then throws ArgumentException.
                    string str1 = g2.Key.Replace("'", "").Replace("\"", "");
                    innerdic.Add(str1, arrList);
                }
                string str = g1.Key.Replace("'", "").Replace("\"", "");
                sort_dic.Add(str, innerdic);
            }
            // Both entries are cached before the result is filled, so the next call without
            // update=1 takes the early-return path above.
            menuinfoCache.Add("menuData", json_list);
            menuinfoCache.Add("sortData", sort_dic);
            result["menuData"] = json_list;
            result["sortData"] = sort_dic;
        }
        #endregion

        #region 按语言版本缓存菜单项
        /// <summary>
        /// Works like GetMenuConfigJsonData, except that cache keys carry the language, for example
        /// "menuData-en", and each item's lang dictionary holds only the requested language's text.
        /// A null language concatenates as an empty string, giving the key "menuData-".
        /// </summary>
        protected void GetMenuConfigJsonDataBylang(Dictionary<string, object> result)
        {
            string language = (string)Context.Request.Form["language"];
            string updateValue = (string)Context.Request.Form["update"];//是否需要更新菜单信息
            if (!string.IsNullOrEmpty(language))
            {
                if (language == "ja")
                    language = "jp";
            }
            if (!string.IsNullOrEmpty(updateValue))
            {
                if (updateValue.Equals("1"))
                {
                    // Cached data is cleared when either the tree or the sort map exists for this
                    // language. ClearAll is called on the whole cache, not only on this language's
                    // keys.
                    if (menuinfoCache.ContainsKey("menuData-" + language) || menuinfoCache.ContainsKey("sortData-" + language))
                    {
                        menuinfoCache.ClearAll();
                    }
                }

            }

            // Only the tree key is tested; the sort map is read under the matching key and may be
            // null if only the tree entry exists.
            if (menuinfoCache.ContainsKey("menuData-" + language))
            {
                object json = menuinfoCache.Get("menuData-" + language);
                object sort = menuinfoCache.Get("sortData-" + language);

                result["menuData"] = json;
                result["sortData"] = sort;
                return;
            }

            var allList = GetAllMenuConfig();
            var firstList = allList.Where(m => m.ParentId == 0);
            var secondList = allList.Where(m => m.ParentId != 0);



            var json_list = new List<Dictionary<string, object>>(50);
            if (allList.Count > 0)
            {
                foreach (var i in firstList)
                {
                    var data = new Dictionary<string, object>();

                    GetAllModuleList(i.Id, out List<IModuleMenu> menuList1, out List<IModuleMenu> typeList1); //获取菜单关联模块信息
                    if (menuList1 != null && menuList1.Count != 0 && typeList1 != null && typeList1.Count != 0)
                    {
                        string title = string.Empty;
                        // d2 gets a single entry that matches the chosen title. For an unknown
                        // language such as "fr", it gets the simplified-Chinese text under "zhcn".
                        var d2 = new Dictionary<string, object>();
                        switch (language)
                        {
                            case "zh-cn": title = i.Textzhcn; d2["zhcn"] = i.Textzhcn; break;
                            case "zh-tw": title = i.Textzhtw; d2["zhtw"] = i.Textzhtw; break;
                            case "en": title = i.Texten; d2["en"] = i.Texten; break;
                            case "jp": title = i.Textjp; d2["jp"] = i.Textjp; break;

                            default: title = i.Textzhcn; d2["zhcn"] = i.Textzhcn; break;
                        }
                        data["command"] = i.Command;
                        data["icon"] = i.Icon;
                        data["Id"] = i.Id;
                        data["text"] = title;


                        data["lang"] = d2;

                        //栏目入口
                        if (typeList1.Count > 0)
                        {
                            var typelist = new List<string>();
                            typeList1.ForEach(item =>
                            {
                                typelist.Add(item.TypeId.Replace("'", "").Replace("\"", ""));
                            });
                            data["entryType"] = typelist;


                        }
                        if (!string.IsNullOrEmpty(i.Perm))
                        {


                            data["perm"] = i.Perm.Split(',');
                        }


                        //栏目模块
                        if (menuList1.Count > 0)
                        {
                            var modulelist = new List<string>();
                            menuList1.ForEach(item =>
                            {
                                modulelist.Add(item.ModuleId.Replace("'", "").Replace("\"", ""));
                            });

                            data["moduleType"] = modulelist;
                        }

                        var subList = secondList.Where(m => m.ParentId == i.Id).ToList();
                        if (subList.Count > 0)
                        {
                            var json_sub = new List<Dictionary<string, object>>(10);
                            foreach (var j in subList)
                            {
                                var subdata = new Dictionary<string, object>();

                                GetAllModuleList(j.Id, out List<IModuleMenu> menuList2, out List<IModuleMenu> typeList2); //获取菜单关联模块信息
                                if (menuList2 != null && menuList2.Count != 0 && typeList2 != null && typeList2.Count != 0)
                                {
                                    string title1 = string.Empty;
                                    // As at the top level, the child's lang dictionary holds only
                                    // the selected language's entry.
                                    var d3 = new Dictionary<string, object>();
                                    switch (language)
                                    {
                                        case "zh-cn": title1 = j.Textzhcn; d3["zhcn"] = j.Textzhcn; break;
                                        case "zh-tw": title1 = j.Textzhtw; d3["zhtw"] = j.Textzhtw; break;
                                        case "en": title1 = j.Texten; d3["en"] = j.Texten; break;
                                        case "jp": title1 = j.Textjp; d3["jp"] = j.Textjp; break;
                                        default: title1 = j.Textzhcn; d3["zhcn"] = j.Textzhcn; break;
                                    }

                                    subdata["command"] = j.Command;
                                    subdata["icon"] = j.Icon;
                                    subdata["Id"] = j.Id;
                                    subdata["text"] = title1;

                                    subdata["lang"] = d3;

                                    var typelist = new List<string>();
                                    typeList2.ForEach(item =>
                                    {
                                        typelist.Add(item.TypeId.Replace("'", "").Replace("\"", ""));
                                    });
                                    subdata["entryType"] = typelist;

                                    if (!string.IsNullOrEmpty(j.Perm))
                                    {
                                        subdata["perm"] = j.Perm.Split(',');
                                    }


                                    var modulelist = new List<string>();
                                    menuList2.ForEach(item =>
                                    {
                                        modulelist.Add(item.ModuleId.Replace("'", "").Replace("\"", ""));
                                    });
                                    subdata["moduleType"] = modulelist;

                                    json_sub.Add(subdata);

                                }

                            }
                            data["children"] = json_sub;

                        }

                        json_list.Add(data);
                    }
                }
            }

            //获取所有栏目类型列表
            WebsiteUtility.Instance.SystemManagement.GetModuleList(GetTokenByCondition(), out List<IModuleMenu> moduleList);

            ////菜单排序列表
            var typeLists = moduleList.GroupBy(m => m.ModuleId);
            var sort_dic = new Dictionary<string, object>();
            foreach (IGrouping<string, IModuleMenu> g1 in typeLists)
            {
                var innerdic = new Dictionary<string, object>();

                var menuGroupList = g1.GroupBy(m => m.TypeId);//根据模块分组
                foreach (IGrouping<string, IModuleMenu> g2 in menuGroupList)
                {
                    var arrList = new List<Dictionary<string, object>>();
                    var menuList = g2.ToList();
                    foreach (var q in menuList)
                    {
                        var dic = new Dictionary<string, object>();
                        dic.Add("menuId", int.Parse(q.MenuId));
                        dic.Add("sort", int.Parse(q.SortNum));

                        arrList.Add(dic);
                    }
                    string str1 = g2.Key.Replace("'", "").Replace("\"", "");
                    innerdic.Add(str1, arrList);
                }
                string str = g1.Key.Replace("'", "").Replace("\"", "");
                sort_dic.Add(str, innerdic);
            }
            // Stored under the same language-suffixed keys that are checked above. An unknown
            // language therefore caches simplified-Chinese titles under its own key, for example
            // "menuData-fr".
            menuinfoCache.Add("menuData" + "-" + language, json_list);
            menuinfoCache.Add("sortData" + "-" + language, sort_dic);
            result["menuData"] = json_list;
            result["sortData"] = sort_dic;
        }
        #endregion


        #region 获取所有菜单信息
        /// <summary>
        /// 获取所有菜单信息
        /// </summary>
        /// <returns></returns>
        protected List<IMenuConfig> GetAllMenuConfig()
        {
            // The list comes back through an out parameter, and callers use Count on it directly
            // without a null check.
            List<IMenuConfig> list;
            WebsiteUtility.Instance.SystemManagement.GetAllMenuConfigList(GetTokenByCondition(), out list);
            return list;
        }
        #endregion

        #region 修改菜单内容
        /// <summary>
        /// 修改菜单内容
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateMenuConfig(Dictionary<string, object> result)
        {
            // All five values are passed to the service as raw form strings. The service's integer
            // return is relayed unchanged as result.
            string isShow = Context.Request.Form["isshow"];
            string sortNum = Context.Request.Form["sortnum"];
            string menuId = Context.Request.Form["menuid"];
            string moduleId = Context.Request.Form["moduleid"];
            string type = Context.Request.Form["type"];
            int reault = WebsiteUtility.Instance.SystemManagement.UpdateMenuConfig(GetTokenByCondition(), isShow, sortNum, menuId, moduleId, type);
            result["result"] = reault;
        }
        #endregion

        #region 获取菜单下级菜单试图
        /// <summary>
        /// 获取菜单下级菜单试图
        /// </summary>
        /// <param name="result"></param>
        protected void GetMenuconfigListInfo(Dictionary<string, object> result)
        {
            // Loads the type options, style rows and second-level layout for one module type.
            string language = (string)Context.Request.Form["language"];
            string modeletype = (string)Context.Request.Form["modeletype"];
            string type = (string)Context.Request.Form["type"];
            


            List<IMenuConfig> menuConfigTypelist = this.GetMenuconfigTypelist(modeletype);
            List<IMenuConfig> menuConfigList = new List<IMenuConfig>();
            List<IMenuConfig> secondMenuConfig = new List<IMenuConfig>();
            List<string> tempList = new List<string>();
            if (menuConfigTypelist.Count > 0)
            {
                // Every Type column is split on commas and all the pieces are collected.
                foreach (string[] templist in  menuConfigTypelist.Select(m => m.Type.Split(',')).Where(templist => templist.Length != 0))
                {
                    tempList.AddRange(templist);
                }
                // Distinct keeps first-occurrence order; for example, "a,b" and "b,c" give
                // [a,b,c].
                tempList = tempList.Distinct().ToList();


                List<string> styleList = new List<string>();
                // The "type" field must be posted, because Trim is called on it. When it is blank,
                // the first collected type is used with double quotes removed.
                var menutype = type.Trim() == "" ? tempList[0].Replace("\"", "").Replace("\"", "") : type.Trim();


                // Style rows for the module type and menu type are fetched, and their Ids become
                // the parents for the layout lookup.
                menuConfigList = this.GetMenuconfigTypelist(modeletype.Trim(), menutype); //根据菜单栏目类型获取菜单显示样式
                if (menuConfigList != null)
                {
                    foreach (var m in menuConfigList)
                    {
                        styleList.Add(m.Id.ToString());
                    }
                }

                // Ids are joined with commas, for example 3 and 8 become "3,8". An empty join
                // makes GetSecondMenuConfig skip the service call.
                secondMenuConfig = this.GetSecondMenuConfig(string.Join(",", styleList.ToArray()), menutype, modeletype); //根据菜单类型获取菜单分布
            }
            // When no type rows exist, all three results are empty lists.
            result["typelist"] = tempList;
            result["listData"] = menuConfigList;
            result["secondListData"] = secondMenuConfig;
        }
        #endregion

        #region 删除菜单配置
        /// <summary>
        /// 根据类型和菜单ID删除菜单配置
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteMenu(Dictionary<string, object> result)
        {
            string moduleId = Context.Request.Form["moduleid"];
            string typeId = Context.Request.Form["typeid"];
            string menuId = Context.Request.Form["menuid"];
            // The three form values go to the service as posted, and its return code is relayed.
            int reault = WebsiteUtility.Instance.SystemManagement.DeleteMenu(GetTokenByCondition(), moduleId, typeId, menuId);
            result["result"] = reault;
        }

        protected void DeleteMenuItem(Dictionary<string, object> result)
        {
            string moduleId = Context.Request.Form["moduleid"];
            string typeId = Context.Request.Form["typeid"];
            string menuId = Context.Request.Form["menuid"];
            // Reads the same three form fields as DeleteMenu but calls the service's
            // DeleteMenuItem.
            int reault = WebsiteUtility.Instance.SystemManagement.DeleteMenuItem(GetTokenByCondition(), moduleId, typeId, menuId);
            result["result"] = reault;
        }

        protected void UpdateCustomModuleOrType(Dictionary<string, object> result)
        {
            string menuId = Context.Request.Form["menuid"];
            string moduleId = Context.Request.Form["moduleid"];
            string typeId = Context.Request.Form["typeid"];
            // The service takes module id, type id, then menu id, which is a different order from
            // the form reads above.
            int reault = WebsiteUtility.Instance.SystemManagement.UpdateCustomModuleOrType(GetTokenByCondition(), moduleId, typeId, menuId);
            result["result"] = reault;
        }
        #endregion

        #region 获取菜单配置绑定依据
        /// <summary>
        /// 获取菜单配置绑定依据
        /// </summary>
        /// <param name="modeletype"></param>
        /// <returns></returns>
        ///
        public List<IMenuConfig> GetMenuconfigTypelist(string modeletype)
        {
            List<IMenuConfig> menuConfigList = new List<IMenuConfig>();
            // The list is passed by ref starting empty, so the caller gets an empty list, not
            // null, if the service adds nothing.
            WebsiteUtility.Instance.SystemManagement.GetMenuConfigTypeList(GetTokenByCondition(), modeletype, ref menuConfigList);
            return menuConfigList;
        }

        /// <summary>
        /// 根据父ID、菜单类型和模块类型获取菜单分布
        /// </summary>
        /// <param name="parentIds"></param>
        /// <param name="typeName"></param>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        public List<IMenuConfig> GetSecondMenuConfig(string parentIds, string typeName, string moduleType)
        {
            List<IMenuConfig> menuConfigList = new List<IMenuConfig>();
            // A null or whitespace id list skips the service call and returns an empty list.
            // Unlike the other lookups, no token is passed.
            if (!string.IsNullOrWhiteSpace(parentIds))
            {
                WebsiteUtility.Instance.SystemManagement.GetMenuConfigByParent(parentIds, typeName, moduleType, ref menuConfigList);
            }
            return menuConfigList;
        }
        #endregion

        #region 获取菜单配置绑定依据
        /// <summary>
        /// 获取菜单配置绑定依据
        /// </summary>
        /// <param name="modeletype"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected List<IMenuConfig> GetMenuconfigTypelist(string modeletype, string type)
        {
            List<IMenuConfig> menuConfigList = new List<IMenuConfig>();
            // Narrows the type-list lookup to one menu type. It fills a new list by ref, like the
            // single-argument overload.
            WebsiteUtility.Instance.SystemManagement.GetMenuConfigTypeList(GetTokenByCondition(), modeletype, type, ref menuConfigList);
            return menuConfigList;
        }
        #endregion
    }
}
