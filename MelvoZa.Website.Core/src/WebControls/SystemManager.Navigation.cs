/*
 * Handles admin form posts for navigation bars and info bars. Each public method reads values from
 * the current request form and calls the system management service with a token from
 * GetTokenByCondition, or with the current user token in one place. It then writes the outcome
 * into the shared result dictionary under keys such as "result", "nav" or "InfoBarList". Adding
 * and editing app navigation entries (type 3) first rejects names that clash with other entries in
 * any language, then saves an optional icon under the web root's external/navIcon folder and keeps
 * the same bytes on the entry. Most navigation sort and activity edits call insertNavCache
 * afterwards, renaming clears the sub-navigation list cache, and the navigation view setting is
 * kept as XML in instance configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa;
using MelvoZa.AppService;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.IAppService;
using MelvoZa.UI;
using MelvoZa.Website.Utils;
using CommonValueConst = MelvoZa.Website.Models.CommonValueConst;
using SubNvaViewConfigViewModel = MelvoZa.Website.Models.SubNvaViewConfigViewModel;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 管理控制器类
    /// </summary>
    public partial class SystemManager : RichClientControl
    {

        /// <summary>
        /// 编辑快速导航栏排序
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void editNavSort(Dictionary<string, object> result)
        {
            // The two sort positions and the direction go to the service unchanged, and the
            // service does the reordering. insertNavCache then runs so cached navigation reflects
            // the new order. Nothing is written into result.
            List<IQuickNavigation> li = new List<IQuickNavigation>();
            var sort1 = Convert.ToInt32(Context.Request.Form["sort1"]);
            var sort2 = Convert.ToInt32(Context.Request.Form["sort2"]);
            var direct = Context.Request.Form["direct"];

            WebsiteUtility.Instance.SystemManagement.EditNavSort(GetTokenByCondition(), sort1, sort2, direct);
            insertNavCache();
        }

        /// <summary>
        /// 增加访问导航栏
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]

        public void AddAppNavigate(Dictionary<string, object> result)
        {
            // Builds a new entry from the form. The Japanese text comes from the "jp" key, navType
            // defaults to 3 when "type" is absent, and the title mirrors the simplified Chinese
            // name.
            ISubNavigation item = new ISubNavigation();
            item.zhcn = PageHelper.GetFormValue("zhcn", "");
            item.zhtw = PageHelper.GetFormValue("zhtw", "");
            item.en = PageHelper.GetFormValue("en", "");
            item.ja = PageHelper.GetFormValue("jp", "");
            item.navType = int.Parse(PageHelper.GetFormValue("type", "3"));
            item.navWcmLink = PageHelper.GetFormValue("navWcmLink", "");
            item.iconName = PageHelper.GetFormValue("iconName", "");
            item.nav = true;
            item.title = item.zhcn;

            List<ISubNavigation> li = new List<ISubNavigation>();
            WebsiteUtility.Instance.SystemManagement.GetSubNav(3, GetTokenByCondition()
                , out li);
            li = li.Where(l => l.id != item.id).ToList();
            // A clash in any one of the four languages rejects the entry. Empty names become "-1"
            // on the existing side and "-2" on the new side, so two blank values never match: a
            // new en "" against an existing en "" compares "-2" with "-1". A new zhcn "Home"
            // against an existing zhcn "Home" matches, and the method returns OldNameExist.
            if (li.Where(w => (String.IsNullOrEmpty(w.zhcn)? "-1":w.zhcn) == (String.IsNullOrEmpty(item.zhcn)? "-2": item.zhcn)
                || ((String.IsNullOrEmpty(w.zhtw) ? "-1" : w.zhtw) == (String.IsNullOrEmpty(item.zhtw) ? "-2" : item.zhtw))
                 || ((String.IsNullOrEmpty(w.en) ? "-1" : w.en) == (String.IsNullOrEmpty(item.en) ? "-2" : item.en))
                  || ((String.IsNullOrEmpty(w.ja) ? "-1" : w.ja) == (String.IsNullOrEmpty(item.ja) ? "-2" : item.ja))
                ).FirstOrDefault() != null)
            {
                result["result"] = (int)RightEnum.OldNameExist;
                return;
            }
            // The new entry goes after the others: with 4 existing entries its sort becomes 5.
            // With none, sort keeps its default.
            if (li != null && li.Count() > 0)
            {
                item.sort = li.Count() + 1;
            }

            // The icon folder is created the first time it is needed, so the FileStream below has
            // a directory to write into.
            string upPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "navIcon");
            if (!Directory.Exists(upPath))
            {
                Directory.CreateDirectory(upPath);
            }
            // The extension check is case-sensitive, so "home.jpg", "home" and "home.PNG" all
            // become "home.png". The name gets a .png extension regardless of the uploaded file's
            // actual format.
            if (!Path.GetExtension(item.iconName).Equals(".png"))
            {
                item.iconName = Path.ChangeExtension(item.iconName, "png");
            }

            // CombineInsideFolder resolves the name against the icon folder and throws
            // ArgumentException for names that lead outside it, such as "../x.png".
            string upFilepath = CombineInsideFolder(upPath, item.iconName);
            if (Directory.Exists(upFilepath) && !String.IsNullOrEmpty(item.iconName))
            {
                Directory.Delete(upFilepath);
            }
            // The upload is optional. Without a "file" part, nothing is written to disk and the
            // entry carries no image bytes.
            var formFile = Context.Request.Form.Files.GetFile("file");
            if (formFile != null)
            {
                // FileMode.Create overwrites an existing icon with the same name.
                using (var fileStream = new FileStream(upFilepath, FileMode.Create))
                {
                    formFile.CopyTo(fileStream);
                    //刷新文件缓冲区 
                    fileStream.Flush();
                }
                // The upload is read again from a fresh stream so the same bytes are also stored
                // on the entry; GetShowSubNav later turns them into a data URI. Length is cast to
                // int, so ReadBytes requests the whole file.
                using (BinaryReader binReader = new BinaryReader(formFile.OpenReadStream()))
                {
                    item.image = binReader.ReadBytes((int)formFile.Length);
                }
            }

            // The service returns a status code plus the new entry's key through subKey, and both
            // are handed back to the client.
            int subKey = 0;
            result["result"] = WebsiteUtility.Instance.SystemManagement.AddAppNavigate(GetTokenByCondition(), item, out subKey);
            result["subKey"] = subKey;
        }

        /// <summary>
        /// 编辑应用导航栏
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]

        public void EditAppNavigate(Dictionary<string, object> result)
        {
            // Reads the same form fields as AddAppNavigate, except that navType, nav and sort are
            // not set and the entry key comes from the "key" field.
            ISubNavigation item = new ISubNavigation();
            item.zhcn = PageHelper.GetFormValue("zhcn", "");
            item.zhtw = PageHelper.GetFormValue("zhtw", "");
            item.en = PageHelper.GetFormValue("en", "");
            item.ja = PageHelper.GetFormValue("jp", "");
            item.navWcmLink = PageHelper.GetFormValue("navWcmLink", "");
            item.id = Convert.ToInt32(Context.Request.Form["key"]);
            item.iconName = PageHelper.GetFormValue("iconName", "");
            item.title = item.zhcn;
            List<ISubNavigation> li = new List<ISubNavigation>();
            WebsiteUtility.Instance.SystemManagement.GetSubNav(3, GetTokenByCondition()
                , out li);
            // Excluding the entry's own id lets an unchanged name be saved again without tripping
            // the duplicate check below. That check uses the same blank-value rules as in
            // AddAppNavigate.
            li = li.Where(l => l.id != item.id).ToList();
            if (li.Where(w => (String.IsNullOrEmpty(w.zhcn) ? "-1" : w.zhcn) == (String.IsNullOrEmpty(item.zhcn) ? "-2" : item.zhcn)
                || ((String.IsNullOrEmpty(w.zhtw) ? "-1" : w.zhtw) == (String.IsNullOrEmpty(item.zhtw) ? "-2" : item.zhtw))
                 || ((String.IsNullOrEmpty(w.en) ? "-1" : w.en) == (String.IsNullOrEmpty(item.en) ? "-2" : item.en))
                  || ((String.IsNullOrEmpty(w.ja) ? "-1" : w.ja) == (String.IsNullOrEmpty(item.ja) ? "-2" : item.ja))
                ).FirstOrDefault() != null)
            {
                result["result"] = (int)RightEnum.OldNameExist;
                return;
            }
            // Icon handling matches AddAppNavigate: the folder is created if missing, the name is
            // forced to .png, the path is confined to the icon folder, and the file is overwritten
            // when one is uploaded.
            string upPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "navIcon");
            if (!Directory.Exists(upPath))
            {
                Directory.CreateDirectory(upPath);
            }
            if (!Path.GetExtension(item.iconName).Equals(".png"))
            {
                item.iconName = Path.ChangeExtension(item.iconName, "png");
            }

            string upFilepath = CombineInsideFolder(upPath, item.iconName);
            if (Directory.Exists(upFilepath) && !String.IsNullOrEmpty(item.iconName))
            {
                Directory.Delete(upFilepath);
            }
            var formFile = Context.Request.Form.Files.GetFile("file");
            if (formFile != null)
            {
                using (var fileStream = new FileStream(upFilepath, FileMode.Create))
                {
                    formFile.CopyTo(fileStream);
                    //刷新文件缓冲区 
                    fileStream.Flush();
                }
                using (BinaryReader binReader = new BinaryReader(formFile.OpenReadStream()))
                {
                    item.image = binReader.ReadBytes((int)formFile.Length);
                }
            }
            // The update is keyed on item.id, and the service status code becomes
            // result["result"].
            result["result"] = WebsiteUtility.Instance.SystemManagement.UpdateByPrimaryKeys(GetTokenByCondition(), item, item.id);
        }

        /// <summary>
        /// 删除app导航栏
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]

        public void DeleteAppNav(Dictionary<string, object> result)
        {
            // Removes the entry named by the "id" form value. The service's status code is passed
            // straight back.
            var id = Convert.ToInt32(Context.Request.Form["id"]);
            result["result"] = WebsiteUtility.Instance.SystemManagement.DeleteAppNav(GetTokenByCondition(), id);
        }
        /// <summary>
        /// 获取所有导航栏
        /// </summary>
        /// <param name="result"></param>

        public void GetAllSubNav(Dictionary<string, object> result)
        {
            // navType 0 falls back to 1, the same default GetShowSubNav uses. The list is returned
            // without localization, with all language fields intact.
            List<ISubNavigation> li = new List<ISubNavigation>();
            var navType = Convert.ToInt32(Context.Request.Form["navType"]);
            if (navType == 0)
            {
                navType = 1;
            }
            WebsiteUtility.Instance.SystemManagement.GetSubNav(navType, GetTokenByCondition()
                , out li);
            result["nav"] = li;
        }


        /// <summary>
        /// 获取手机端的导航栏
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==")]
        public void GetMobileSubNav(Dictionary<string, object> result)
        {
            // Unlike the other reads, this creates a SystemAppService directly and passes no
            // token. The Data of its result goes to "nav".
            var li = new SystemAppService().GetMobileSubNav().Data;
            result["nav"] = li;
        }
        /// <summary>
        /// 获取显示的导航栏
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==")]
        public void GetShowSubNav(Dictionary<string, object> result)
        {
            // navType 0 defaults to 1 and an empty language defaults to "zh-cn" before the source
            // of the list is chosen.
            List<ISubNavigation> li = null;
            var navType = Convert.ToInt32(Context.Request.Form["navType"]);
            var limitsum = Context.Request.Form["limitsum"];
            var lang = Context.Request.Form["lang"];
            if (navType == 0)
            {
                navType = 1;
            }
            if (String.IsNullOrEmpty(lang))
            {
                lang = "zh-cn";
            }
            // Type 3 entries come from GetAppSubNav. Each stored icon becomes a PNG data URI in
            // baseImage so the client can show it inline; entries without image bytes leave
            // baseImage as loaded.
            if (navType == 3)
            {
                WebsiteUtility.Instance.SystemManagement.GetAppSubNav(
                    GetTokenByCondition(), ref li);
                foreach (var itemNav in li)
                {
                    if (itemNav.image!=null)
                    {
                        itemNav.baseImage = "data:image/png;base64," + Convert.ToBase64String(itemNav.image);
                    }
                }
            }
            else if (navType == 2
                || navType == 4)
            {
                // Types 2 and 4 have their own source; every other type goes through GetSubNav.
                WebsiteUtility.Instance.SystemManagement.GetVdSubNav(GetTokenByCondition()
                    , navType, out li);
            }
            else
            {
                WebsiteUtility.Instance.SystemManagement.GetSubNav(navType, GetTokenByCondition()
                , out li);
            }
            // For type 3, the requested language's name is copied into title. A language other
            // than en, ja, zh-tw or zh-cn leaves title as loaded.
            if (navType == 3)
            {
                foreach (var itemNav in li)
                {
                    if (lang == "en")
                    {
                        itemNav.title = itemNav.en;
                    }
                    else if (lang == "ja")
                    {
                        itemNav.title = itemNav.ja;
                    }
                    else if (lang == "zh-tw")
                    {
                        itemNav.title = itemNav.zhtw;
                    }
                    else if (lang == "zh-cn")
                    {
                        itemNav.title = itemNav.zhcn;
                    }
                }
            }
            // For types 2 and 4, the chosen language is copied over zhcn rather than title, so the
            // client reads the localized name from zhcn. "zh-cn" and unknown languages leave it
            // untouched.
            if (navType == 2 || navType == 4)
            {
                foreach (var itemNav in li)
                {
                    switch (lang)
                    {
                        case "en":
                            itemNav.zhcn = itemNav.en; break;
                        case "ja":
                            itemNav.zhcn = itemNav.ja; break;
                        case "zh-tw":
                            itemNav.zhcn = itemNav.zhtw; break;
                        default: break;
                    }
                }
            }
            // Types other than 2, 3 and 4 are returned exactly as loaded.
            result["nav"] = li;
        }
        /// <summary>
        /// 编辑快速导航栏或者app导航栏显示判断
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void editSubNavShow(Dictionary<string, object> result)
        {
            List<IQuickNavigation> li = new List<IQuickNavigation>();
            var id = Convert.ToInt32(Context.Request.Form["id"]);
            // Only the id is passed, and the service makes the change. Unlike the sort and
            // activity edits, no insertNavCache call follows.
            WebsiteUtility.Instance.SystemManagement.EditSubNavShow(GetTokenByCondition(), id);
        }
        /// <summary>
        /// 编辑快速导航栏或者app导航栏活跃性
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void editSubNavActivity(Dictionary<string, object> result)
        {
            List<IQuickNavigation> li = new List<IQuickNavigation>();
            var id = Convert.ToInt32(Context.Request.Form["id"]);
            // The type is read from "navtype" in lower case, unlike "navType" elsewhere.
            // insertNavCache refreshes cached navigation after the service call.
            var navType = Convert.ToInt32(Context.Request.Form["navtype"]);
            WebsiteUtility.Instance.SystemManagement.EditSubNavActivity(GetTokenByCondition(), id,navType);
            insertNavCache();
        }
        /// <summary>
        /// 编辑导航栏排序
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void editSubNavSort(Dictionary<string, object> result)
        {
            List<IQuickNavigation> li = new List<IQuickNavigation>();
            var sort1 = Convert.ToInt32(Context.Request.Form["sort1"]);
            var sort2 = Convert.ToInt32(Context.Request.Form["sort2"]);
            // Works like editNavSort, but the reorder is limited to one navigation type taken from
            // "navType", and the cache is refreshed afterwards.
            var navType = Convert.ToInt32(Context.Request.Form["navType"]);
            var direct = Context.Request.Form["direct"];
            WebsiteUtility.Instance.SystemManagement.EditSubNavSort(GetTokenByCondition(),
                sort1, sort2, direct, navType);
            insertNavCache();
        }


        /// <summary>
        /// 获取路由配置
        /// </summary>
        /// <param name="result"></param>
        [FunctionPrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==")]
        public void GetSubNavViewConfig(Dictionary<string, object> result)
        {
            SubNvaViewConfigViewModel cfg;
            // The setting is stored as XML under SubNveViewInfo in instance configuration, and a
            // blank or whitespace value counts as not stored.
            var configValue = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue(MelvoZa.Website.Models.CfgKeyName.SubNveViewInfo, string.Empty);
            if (string.IsNullOrWhiteSpace(configValue))
            {
                // The first read builds a default of bottom navigation with icon view, saves it
                // with SetConfigValue and returns it, so later calls deserialize the stored value
                // instead of rebuilding it.
                cfg = new SubNvaViewConfigViewModel
                {
                    NvaType = SubNvaViewConfigViewModel.NvaTypeValue.BottomNavigation,
                    NvaView = SubNvaViewConfigViewModel.NvaViewValue.IcoView,
                };
                var xml =SerializeHelper.ToXml(cfg);
                WebsiteUtility.Instance.SystemManagement.SetConfigValue(GetTokenByCondition(),MelvoZa.Website.Models.CfgKeyName.SubNveViewInfo, xml, true);
            }
            else
            {
                cfg = SerializeHelper.FromXml<SubNvaViewConfigViewModel>(configValue);
            }

            // The result key comes from CommonValueConst, so client code must use that same
            // constant name.
            result[CommonValueConst.SubNvaViewConfig] = cfg;
        }

        /// <summary>
        /// 设置路由配置
        /// </summary>
        /// <param name="result"></param>
        [FunctionPrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==")]
        public void SetSubNavViewCofig(Dictionary<string, object> result)
        {
            var navtype = Convert.ToInt32(Context.Request.Form["navtype"]);
            var navview = Convert.ToInt32(Context.Request.Form["navview"]);
            // The "navtype" and "navview" integers are cast straight to the two enum types and
            // serialized together, so each call replaces both parts of the stored setting.
            var xml = SerializeHelper.ToXml(new SubNvaViewConfigViewModel { NvaType = (SubNvaViewConfigViewModel.NvaTypeValue)navtype, NvaView = (SubNvaViewConfigViewModel.NvaViewValue)navview });
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(GetTokenByCondition(), MelvoZa.Website.Models.CfgKeyName.SubNveViewInfo, xml, true);
        }

        /// <summary>
        /// 添加或者删除应用导航栏时调用检查重名方法
        /// </summary>
        /// <param name="result"></param>

        public void subNavigationDuplicationName(Dictionary<string, object> result)
        {
            // Checks a proposed set of names without saving anything. The form keys here are
            // "ZHCn", "ZHTw", "En", "Jp" and "Id", unlike the lower-case keys used by
            // AddAppNavigate.
            ISubNavigation item = new ISubNavigation();
            item.zhcn = PageHelper.GetFormValue("ZHCn", "");
            item.zhtw = PageHelper.GetFormValue("ZHTw", "");
            item.en = PageHelper.GetFormValue("En", "");
            item.ja = PageHelper.GetFormValue("Jp", "");
            var id = PageHelper.GetFormValue("Id", "");
            var navType = Convert.ToInt32(Context.Request.Form["navType"]);
            // A missing Id throws ArgumentException rather than returning a status, and a
            // non-numeric Id makes int.Parse throw.
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Id is null");
            }
            item.id = int.Parse(id);
            List<ISubNavigation> li = new List<ISubNavigation>();
            // Compares the names against entries of the requested navType, excluding the entry's
            // own id, using the same blank-value rules as AddAppNavigate. For example, entry 7
            // resubmitting names that only entry 7 already has passes.
            WebsiteUtility.Instance.SystemManagement.GetSubNav(navType, GetTokenByCondition()
                , out li);
            li = li.Where(l => l.id != item.id).ToList();
            if (li.Where(w => (String.IsNullOrEmpty(w.zhcn) ? "-1" : w.zhcn) == (String.IsNullOrEmpty(item.zhcn) ? "-2" : item.zhcn)
                || ((String.IsNullOrEmpty(w.zhtw) ? "-1" : w.zhtw) == (String.IsNullOrEmpty(item.zhtw) ? "-2" : item.zhtw))
                 || ((String.IsNullOrEmpty(w.en) ? "-1" : w.en) == (String.IsNullOrEmpty(item.en) ? "-2" : item.en))
                  || ((String.IsNullOrEmpty(w.ja) ? "-1" : w.ja) == (String.IsNullOrEmpty(item.ja) ? "-2" : item.ja))
                ).FirstOrDefault() != null)
            {
                result["result"] = (int)RightEnum.OldNameExist;
                return;
            }
            // IsSuccess here only means no clash was found; nothing has been stored.
            result["result"] = (int)RightEnum.IsSuccess;

        }
        /// <summary>
        /// 修改导航栏时调用的多语言修改方法
        /// </summary>
        /// <param name="result"></param>

        public void updateSubNavigationName(Dictionary<string, object> result)
        {
            // Renames an existing entry: only the four language names change, and every other
            // loaded field is written back as it was.
            ISubNavigation item = new ISubNavigation();
            item.zhcn = PageHelper.GetFormValue("ZHCn", "");
            item.zhtw = PageHelper.GetFormValue("ZHTw", "");
            item.en = PageHelper.GetFormValue("En", "");
            item.ja = PageHelper.GetFormValue("Jp", "");
            var id = PageHelper.GetFormValue("Id", "");
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Id is null");
            }
            item.id = int.Parse(id);
            // ProgramError stays as the result when the lookup leaves subnvegation null.
            int upSubNavigationResult = (int)RightEnum.ProgramError;
            ISubNavigation subnvegation = new ISubNavigation();
            // Both the lookup and the update use WebsiteUtility.CurrentUserToken rather than
            // GetTokenByCondition.
            WebsiteUtility.Instance.SystemManagement.GetSubNavOne(WebsiteUtility.CurrentUserToken, item.id, ref subnvegation);
            if (subnvegation != null)
            {
                subnvegation.zhcn = item.zhcn;
                subnvegation.zhtw = item.zhtw;
                subnvegation.en = item.en;
                subnvegation.ja = item.ja;
                upSubNavigationResult = WebsiteUtility.Instance.SystemManagement.UpdateSubNavigation(WebsiteUtility.CurrentUserToken, item.id, subnvegation);
            }

            // The sub-navigation list cache is cleared even when no entry was found or the update
            // failed, so the next read reloads from the service.
            EDoc2CacheManager nvaitionSubCache = new EDoc2CacheManager("UiSubnavigationListCache", false);
            nvaitionSubCache.ClearAll();
            result["result"] = upSubNavigationResult;
        }

        /// <summary>
        /// 获取info所有数据
        /// </summary>
        /// <param name="result"></param>

        public void GetAllInfoBar(Dictionary<string, object> result)
        {
            List<IInfoBar> li = new List<IInfoBar>();
            // Returns every info bar, hidden ones included, with no filtering or ordering applied
            // here.
            WebsiteUtility.Instance.SystemManagement.GetInfoBar(GetTokenByCondition(), out li);
            result["InfoBarList"] = li;
        }
        /// <summary>
        /// 获取info所有数据
        /// </summary>
        /// <param name="result"></param>

        public void GetAllInfoBarMould(Dictionary<string, object> result)
        {
            List<IInfobarmoduleData> li = new List<IInfobarmoduleData>();
            // Returns the info bar module list from the service unchanged under
            // "InfobarmoduleData".
            WebsiteUtility.Instance.SystemManagement.GetInfoBarMould(GetTokenByCondition(), out li);
            result["InfobarmoduleData"] = li;
        }
        /// <summary>
        /// 获取info所有数据
        /// </summary>
        /// <param name="result"></param>

        public void GetAllInfoEntity(Dictionary<string, object> result)
        {
            List<IInfobarentityData> li = new List<IInfobarentityData>();
            // Returns the info bar entity list from the service unchanged under "InfobarEntity".
            WebsiteUtility.Instance.SystemManagement.GetInfoEntity(GetTokenByCondition(), out li);
            result["InfobarEntity"] = li;
        }
        /// <summary>
        /// 获取可以显示的info
        /// </summary>
        /// <param name="result"></param>

        public void GetShowInfoBar(Dictionary<string, object> result)
        {
            List<IInfoBar> ibInfoBarlist = new List<IInfoBar>();
            // All info bars are fetched first, then filtered in memory by their show flag.
            WebsiteUtility.Instance.SystemManagement.GetInfoBar(GetTokenByCondition(), out ibInfoBarlist);
            var limitsum = Context.Request.Form["limitsum"];
            int limitsumCount = 5;
            // Without "limitsum", every shown bar is returned. Otherwise only the first N in the
            // service's order are returned: limitsum 3 over 5 shown bars yields 3. Where and Take
            // build deferred queries, so the filtering runs when result is enumerated.
            if (String.IsNullOrWhiteSpace(limitsum))
            {
                result["InfoBarListShow"] = ibInfoBarlist.Where(x => x.show);
            }
            else
            {
                limitsumCount = Convert.ToInt32(limitsum);
                result["InfoBarListShow"] = ibInfoBarlist.Where(x => x.show).Take(limitsumCount);
            }

        }
        /// <summary>
        /// 编辑info间显示判断
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void editInfoBarShow(Dictionary<string, object> result)
        {
            List<IInfoBar> li = new List<IInfoBar>();
            var id = Convert.ToInt32(Context.Request.Form["id"]);
            // Only the id is passed, the service makes the change, and nothing is written into
            // result.
            WebsiteUtility.Instance.SystemManagement.EditInfoBarShow(GetTokenByCondition(), id);
        }
        /// <summary>
        /// 编辑info排序
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void editInfoBarSort(Dictionary<string, object> result)
        {
            List<IInfoBar> li = new List<IInfoBar>();
            var sort1 = Convert.ToInt32(Context.Request.Form["sort1"]);
            var sort2 = Convert.ToInt32(Context.Request.Form["sort2"]);
            var direct = Context.Request.Form["direct"];
            // Works like editNavSort but for info bars, and no navigation cache refresh follows.
            WebsiteUtility.Instance.SystemManagement.EditInfoBarSort(GetTokenByCondition(), sort1, sort2, direct);
        }
        /// <summary>
        /// 添加和修改info
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void addOrUpdateInfoBar(Dictionary<string, object> result)
        {
            // Form keys map onto differently named fields: moduleName becomes title, moduleId
            // becomes name, iconPath becomes classname, and jp becomes jp.
            var id = Convert.ToInt32(Context.Request.Form["id"]);
            var title = Convert.ToString(Context.Request.Form["moduleName"]);
            var hash = Convert.ToString(Context.Request.Form["hash"]);
            var name = Convert.ToString(Context.Request.Form["moduleId"]);
            var classname = Convert.ToString(Context.Request.Form["iconPath"]);
            var zhtw = Convert.ToString(Context.Request.Form["zhtw"]);
            var en = Convert.ToString(Context.Request.Form["en"]);
            var ja = Convert.ToString(Context.Request.Form["jp"]);
            List<IInfoBar> ibInfoBarlist = new List<IInfoBar>();
            // Whether this is an insert or an update depends on finding the posted id in the
            // current list. An id that matches no existing bar leads to an insert.
            WebsiteUtility.Instance.SystemManagement.GetInfoBar(GetTokenByCondition(), out ibInfoBarlist);
            var ibInfoBar = ibInfoBarlist.FirstOrDefault(x => x.id == id);
            // A new bar is marked custom and shown, gets id 0, and goes last: with 6 bars present,
            // its sort is 7.
            if (ibInfoBar == null)
            {
                //插入数据
                WebsiteUtility.Instance.SystemManagement.AddInfoBar(GetTokenByCondition(),
                    new IInfoBar()
                    {
                        classname = classname,
                        hash = hash,
                        iscustom = true,
                        show = true,
                        id = 0,
                        name = name,
                        sort = ibInfoBarlist.Count + 1,
                        title = title,
                        en = en,
                        jp = ja,
                        zhtw = zhtw
                    }
                    );
            }
            else
            {
                // An update keeps the stored iscustom, show, id and sort, so editing text never
                // moves or hides a bar. Only the names, hash, icon class and translations change.
                WebsiteUtility.Instance.SystemManagement.UpdateInfoBar(GetTokenByCondition(),
                    new IInfoBar()
                    {
                        classname = classname,
                        hash = hash,
                        iscustom = ibInfoBar.iscustom,
                        show = ibInfoBar.show,
                        id = ibInfoBar.id,
                        name = name,
                        sort = ibInfoBar.sort,
                        title = title,
                        en = en,
                        jp = ja,
                        zhtw = zhtw
                    }
                    );
            }
        }
        /// <summary>
        /// 删除info
        /// </summary>
        /// <param name="result"></param>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void deleteinfoBar(Dictionary<string, object> result)
        {
            var id = Convert.ToInt32(Context.Request.Form["id"]);

            List<IInfoBar> ibInfoBarlist = new List<IInfoBar>();
            WebsiteUtility.Instance.SystemManagement.GetInfoBar(GetTokenByCondition(), out ibInfoBarlist);
            // Deletion happens only when the id is in the current list. Unknown ids are ignored,
            // and nothing is written into result either way.
            var ibInfoBar = ibInfoBarlist.FirstOrDefault(x => x.id == id);
            if (ibInfoBar != null)
            {
                WebsiteUtility.Instance.SystemManagement.DelInfoBar(GetTokenByCondition(), id);
            }
        }

        /// <summary>
        /// Returns LoadSoFile.MachineCode under "data", together with IsSuccess.
        /// </summary>
        [InstancePrmission("Δx4gT+Q7Vmwe5EZjVsxlEg==", true)]
        public void GetMachineCode(Dictionary<string, object> result)
        {
            result["data"] = LoadSoFile.MachineCode;
            result["result"] = (int)RightEnum.IsSuccess;
        }

        /// <summary>
        /// Path.GetFullPath collapses ".." segments before the check, and the result is accepted
        /// only if it is the folder itself or lies under it. A separator is appended to the prefix
        /// so a sibling such as ".../navIconX" is not taken for a child of ".../navIcon". A null
        /// name resolves to the folder itself, and the comparison is ordinal, so it is
        /// case-sensitive.
        /// </summary>
        private static string CombineInsideFolder(string baseFolder, string name)
        {
            var basePath = Path.GetFullPath(baseFolder);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, name ?? string.Empty));
            var basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.Equals(basePath, StringComparison.Ordinal) && !fullPath.StartsWith(basePrefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("iconName is invalid");
            }
            return fullPath;
        }
    }
}
