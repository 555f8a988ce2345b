using MelvoZa.Common.Cache;
using MelvoZa.Dto;
using MelvoZa.TaskPlan;
using MelvoZa.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 系统管理组件
    /// </summary>
    public partial class SystemManager : RichClientControl
    {
        /// <summary>
        /// 添加菜单
        /// </summary>
        /// <param name="result"></param>
        protected void AddMenuconfig(Dictionary<string, object> result)
        {
            string menuid = Context.Request.Form["menuid"];
            string command = Context.Request.Form["command"];
            string icon = Context.Request.Form["icon"];
            string title = Context.Request.Form["textzhcn"];
            string titleZhtw = Context.Request.Form["textzhtw"];
            string titleEn = Context.Request.Form["texten"];
            string titleJP = Context.Request.Form["textjp"];
            string type = Context.Request.Form["type"];
            string perm = Context.Request.Form["perm"];
            string moduleType = Context.Request.Form["moduleType"];
            int parentId = Convert.ToInt32(Context.Request.Form["parentId"]);
            int isSystem = Convert.ToInt32(Context.Request.Form["isSystem"]);

            var customdocName = addMenuCache.Get("add_menu_data");
            string formatJS = string.Empty;
            if (command.StartsWith(".."))
            {
                formatJS = command;
            }
            else
            {
                formatJS = "../../../../external/customdoc/" + command + "/index";
                if (customdocName != null)
                {
                    formatJS = "../../../../external/customdoc/" + command + "/" + customdocName.ToString() + "/index";
                }
            }

            IMenuConfig menuConfigOld = MenuConfigById(menuid, icon, title, formatJS);
            int nResult = WebsiteUtility.Instance.SystemManagement.AddMenuConfig(this.GetTokenByCondition(), formatJS, icon,
                title, titleZhtw, titleEn, titleJP, type, perm, moduleType, parentId, isSystem, menuid, 0, 0);
            IMenuConfig menuConfigOldNew = MenuConfigById(menuid, icon, title, formatJS);
            AddMenuconfigAddLog(nResult, menuConfigOldNew, menuConfigOld);
            result["result"] = nResult;
        }

        private void AddMenuconfigAddLog(int nResult, IMenuConfig menuConfigOldNew, IMenuConfig menuConfigOld = null)
        {
            if (nResult == 0)
            {
                string text = "菜单（ID:" + menuConfigOldNew.Id.ToString() + ",菜单名称:" + menuConfigOldNew.Textzhcn + ",图标名称：" + menuConfigOldNew.Icon + ",JS路径:" + menuConfigOldNew.Command;
                if (menuConfigOld == null)
                {
                    WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "MenuList", text, "Add");
                    return;
                }
                WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate(GetTokenByCondition(), "MenuList", menuConfigOld, menuConfigOldNew, text);
            }
        }

        private IMenuConfig MenuConfigById(string menuid, string icon, string textzhcn, string command)
        {
            IMenuConfig menuConfig = null;
            List<IMenuConfig> list = GetAllMenuConfig();
            if (!string.IsNullOrEmpty(menuid))
            {
                menuConfig = list.Where((IMenuConfig x) => x.Id == Convert.ToInt32(menuid)).First();
            }
            else
            {
                try
                {
                    menuConfig = list.Where((IMenuConfig x) => x.Icon == icon && x.Textzhcn == textzhcn && x.Command == command).First();
                }
                catch
                {
                }
            }

            return menuConfig;
        }

        /// <summary>
        /// 获取文档生命周期
        /// </summary>
        /// <param name="result"></param>
        protected void GetDocumentLifeCycle(Dictionary<string, object> result)
        {
            int id = PageHelper.GetFormValue("id", 0);
            int type = PageHelper.GetFormValue("type", 1);
            string taskNameLike = PageHelper.GetFormValue("name", string.Empty) + "$" + id.ToString() + "$";
            List<IEDoc2Task> listTask = new List<IEDoc2Task>();
            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            int nResult = WebsiteUtility.Instance.SystemManagement.GetTaskList(this.GetTokenByCondition(), taskNameLike, ref listTask);
            if (nResult == 0)
            {
                listTask.ForEach(task =>
                {
                    Dictionary<string, object> dict = GetPlanTaskDict(task.EDoc2Plan, task);
                    string[] args = task.TaskName.Split('$');

                    dict["id"] = args[1];
                    dict["type"] = type;
                    dict["title"] = args[2];
                    dict["name"] = task.TaskName;

                    data.Add(dict);
                });
            }
            result["lifeCycList"] = data;
            result["result"] = nResult;
        }

        private Dictionary<string, object> GetPlanTaskDict(IEDoc2Plan edoc2Plan, IEDoc2Task task)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (edoc2Plan != null)
            {
                dict["planId"] = edoc2Plan.PlanId;
                dict["planName"] = edoc2Plan.PlanName;
                dict["planPeriods"] = edoc2Plan.PlanPeriods;
                dict["planDay"] = edoc2Plan.PlanExecuteTime.Day;
                dict["planTime"] = edoc2Plan.PlanExecuteTime.Hour;
                dict["planConfig"] = edoc2Plan.PlanConfig;
                dict["planMonth"] = edoc2Plan.PlanExecuteTime.Month;
                dict["planSpace"] = edoc2Plan.PlanSpace;

                string strStartDate = string.Empty;
                if (edoc2Plan.StartDate.Date != DateTime.MaxValue.Date)
                {
                    if (edoc2Plan.StartDate.Date != DateTime.MinValue.Date)
                    {
                        strStartDate = edoc2Plan.StartDate.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                dict["startDate"] = strStartDate;

                string strEndDate = string.Empty;
                if (edoc2Plan.EndDate.Date != DateTime.MaxValue.Date)
                {
                    if (edoc2Plan.EndDate.Date != DateTime.MinValue.Date)
                    {
                        strEndDate = edoc2Plan.EndDate.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                dict["endDate"] = strEndDate;
                dict["execTime"] = new DateTime(edoc2Plan.PlanExecuteTime.Year, edoc2Plan.PlanExecuteTime.Month, edoc2Plan.PlanExecuteTime.Day, 0, 0, 0, 0);
            }

            if (task != null)
            {
                dict["taskInfo"] = task.TaskInfo;
                dict["taskName"] = task.TaskName;
                dict["taskId"] = task.TaskId;
                dict["taskAssembly"] = task.TaskAssembly;
            }

            return dict;
        }

        /// <summary>
        /// 删除日志
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteLog(Dictionary<string, object> result)
        {
            DateTime date = Convert.ToDateTime(Context.Request.Form["time"]);
            int type = Convert.ToInt32(Context.Request.Form["logType"]);
            int nResult = WebsiteUtility.Instance.SystemManagement.DeleteLog(date, type);
            result["result"] = nResult;
        }

        protected void GetArchiveTaskPlanByName(Dictionary<string, object> result)
        {
            string planName = Context.Request.Form["planName"];
            IEDoc2Plan plan = null;
            int nResult = WebsiteUtility.Instance.SystemManagement.GetPlanByName(this.GetTokenByCondition(), planName, ref plan);
            if (nResult == 0)
            {
                List<IEDoc2Task> listTask = new List<IEDoc2Task>();
                WebsiteUtility.Instance.SystemManagement.GetTashInfo(this.GetTokenByCondition(), planName, ref listTask);
                IEDoc2Task task = null;
                if (listTask.Count > 0)
                {
                    task = listTask[0];
                }
                result["plan"] = GetPlanTaskDict(plan, task);
            }
            result["result"] = nResult;
        }

        public void CreateArchiveTaskPlan(Dictionary<string, object> result)
        {
            string strPlanName = Context.Request.Form["planName"];
            int nPlanPeriods = Convert.ToInt32(Context.Request.Form["planPeriods"]);
            int nPlanDay = Convert.ToInt32(Context.Request.Form["planDay"]);
            int nPlanTime = Convert.ToInt32(Context.Request.Form["planTime"]);
            string strPlanConfig = Context.Request.Form["planConfig"];
            string strPlanMonth = Context.Request.Form["planMonth"];
            int nPlanMonth = 1;
            if (!string.IsNullOrEmpty(strPlanMonth))
            {
                int.TryParse(strPlanMonth, out nPlanMonth);
            }
            DateTime execTime = new DateTime(1999, nPlanMonth, nPlanDay, nPlanTime, 0, 0);
            string strPlanSpace = Context.Request.Form["planSpace"];
            int nPlanSpace = 0;
            if (!string.IsNullOrEmpty(strPlanSpace))
            {
                int.TryParse(strPlanSpace, out nPlanSpace);
            }
            string strStartDate = Context.Request.Form["startDate"];
            DateTime dateStartDate = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strStartDate))
            {
                DateTime.TryParse(strStartDate, out dateStartDate);
            }
            string strEndDate = Context.Request.Form["endDate"];
            DateTime endDate = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strEndDate))
            {
                DateTime.TryParse(strEndDate, out endDate);
            }
            string taskName = Context.Request.Form["taskName"];
            string taskInfo = Context.Request.Form["taskInfo"];
            string taskAssembly = Context.Request.Form["taskAssembly"];
            string planExecTime = (string)Context.Request.Form["planExecTime"] == null ? Context.Request.Form["execTime"] : Context.Request.Form["planExecTime"];
            if (nPlanPeriods == 7 && !string.IsNullOrEmpty(planExecTime))
            {
                DateTime dateNow = Convert.ToDateTime(planExecTime);
                execTime = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, nPlanTime, 0, 0);
            }
            int nResult;
            int planId = 0;
            nResult = WebsiteUtility.Instance.SystemManagement.CreatePlan(this.GetTokenByCondition(), execTime,
                strPlanName, nPlanPeriods, nPlanSpace, strPlanConfig, dateStartDate, endDate, out planId);
            if (nResult == 0)
            {
                nResult = WebsiteUtility.Instance.SystemManagement.CreateTask(this.GetTokenByCondition(), planId,
                    taskName, taskInfo, taskAssembly);
                if (nResult == 0)
                {
                    IEDoc2Plan plan = null;
                    nResult = WebsiteUtility.Instance.SystemManagement.GetPlanByName(this.GetTokenByCondition(), strPlanName, ref plan);
                    if (nResult == 0)
                    {
                        List<IEDoc2Task> listTask = new List<IEDoc2Task>();
                        WebsiteUtility.Instance.SystemManagement.GetTashInfo(this.GetTokenByCondition(), strPlanName, ref listTask);
                        IEDoc2Task task = null;
                        if (listTask.Count > 0)
                        {
                            task = listTask[0];
                        }
                        result["plan"] = GetPlanTaskDict(plan, task);
                    }
                }
            }
            result["result"] = nResult;
        }

        public void ChangeArchiveTaskPlan(Dictionary<string, object> result)
        {
            string strPlanName = Context.Request.Form["planName"];
            int nPlanPeriods = Convert.ToInt32(Context.Request.Form["planPeriods"]);
            int nPlanDay = Convert.ToInt32(Context.Request.Form["planDay"]);
            int nPlanTime = Convert.ToInt32(Context.Request.Form["planTime"]);
            string strPlanConfig = Context.Request.Form["planConfig"];
            string strPlanMonth = Context.Request.Form["planMonth"];
            int nPlanMonth = 1;
            if (!string.IsNullOrEmpty(strPlanMonth))
            {
                int.TryParse(strPlanMonth, out nPlanMonth);
            }
            DateTime execTime = new DateTime(1999, nPlanMonth, nPlanDay, nPlanTime, 0, 0);
            string strPlanSpace = Context.Request.Form["planSpace"];
            int nPlanSpace = 0;
            if (!string.IsNullOrEmpty(strPlanSpace))
            {
                int.TryParse(strPlanSpace, out nPlanSpace);
            }
            string strStartDate = Context.Request.Form["startDate"];
            DateTime dateStartDate = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strStartDate))
            {
                DateTime.TryParse(strStartDate, out dateStartDate);
            }
            string strEndDate = Context.Request.Form["endDate"];
            DateTime endDate = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strEndDate))
            {
                DateTime.TryParse(strEndDate, out endDate);
            }
            string taskName = Context.Request.Form["taskName"];
            string taskInfo = Context.Request.Form["taskInfo"];
            string taskAssembly = Context.Request.Form["taskAssembly"];
            string planExecTime = (string)Context.Request.Form["planExecTime"] == null ? Context.Request.Form["execTime"] : Context.Request.Form["planExecTime"];
            if (nPlanPeriods == 7 && !string.IsNullOrEmpty(planExecTime))
            {
                DateTime dateNow = Convert.ToDateTime(planExecTime);
                execTime = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, nPlanTime, 0, 0);
            }
            int taskId = Convert.ToInt32(Context.Request.Form["taskId"]);
            int planId = Convert.ToInt32(Context.Request.Form["planId"]);
            int nResult;
            nResult = WebsiteUtility.Instance.SystemManagement.ChangePlan(this.GetTokenByCondition(), planId, execTime,
               strPlanName, nPlanPeriods, nPlanSpace, strPlanConfig, dateStartDate, endDate);
            if (nResult == 0)
            {
                nResult = WebsiteUtility.Instance.SystemManagement.ChangeTask(this.GetTokenByCondition(), taskId, planId,
                    taskName, taskInfo, taskAssembly);
            }
            result["result"] = nResult;
        }

        public void UndoArchiveTaskPlan(Dictionary<string, object> result)
        {
            string strPlanName = Context.Request.Form["planName"];
            int planId = PageHelper.GetFormValue("planId", 0);
            int nResult = WebsiteUtility.Instance.SystemManagement.UndoPlan(this.GetTokenByCondition(), strPlanName);
            if (nResult == 0)
            {
                if (planId == 0)
                {
                    IEDoc2Plan plan = null;
                    WebsiteUtility.Instance.SystemManagement.GetPlanByName(this.GetTokenByCondition(), strPlanName, ref plan);
                    if (plan != null)
                    {
                        planId = plan.PlanId;
                    }
                }
                nResult = WebsiteUtility.Instance.SystemManagement.UndoTask(this.GetTokenByCondition(), planId);
            }
            result["result"] = nResult;
        }

        public void HandArchiveLog(Dictionary<string, object> result)
        {
            DateTime date = Convert.ToDateTime(Context.Request.Form["time"]);
            int type = Convert.ToInt32(Context.Request.Form["logType"]);
            string error = string.Empty;
            int nResult = 0;
            if (type == 1)
            {
                nResult = WebsiteUtility.Instance.SystemManagement.HandArchiveLoginLog(this.GetTokenByCondition(), date, ref error);
            }
            result["error"] = error;
            result["result"] = nResult;
        }

        /// <summary>
        /// 验证数据库链接
        /// </summary>
        /// <param name="result"></param>
        public void VerifyDbConn(Dictionary<string, object> result)
        {
            InstanceConfigInfo instanceConfigInfo;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfo);

            string server = Context.Request.Form["serverName"];
            string dataBase = Context.Request.Form["dbName"];
            string userId = Context.Request.Form["dbUser"];
            string pwd = Context.Request.Form["dbPwd"];
            if (server == instanceConfigInfo.ArchiveDbServerName && userId == instanceConfigInfo.ArchiveDbUser)
            {
                pwd = pwd.Replace("******", instanceConfigInfo.ArchiveDbPwd);
            }
            bool bCanConn = false;
            int nResult = WebsiteUtility.Instance.SystemManagement.VerifyDbConn(this.GetTokenByCondition(), server, dataBase, userId, pwd, ref bCanConn);
            result["isCanConn"] = bCanConn;
            result["result"] = nResult;
        }

        protected List<ITemplateInfo> GetSysAllTemplate()
        {
            List<ITemplateInfo> listAllTemplate = new List<ITemplateInfo>();
            List<ITemplateInfo> list;
            int nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "Common", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "DocLifeCyc", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "ShareMail", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "InnerMail", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "OuterMail", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "Attachments", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "Expiration", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "ProcessMail", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "NotifyMsg", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "SubscriptionMsg", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "CustomMail", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            return listAllTemplate;
        }

        protected void GetProcessMailTemplate(Dictionary<string, object> result)
        {
            List<ITemplateInfo> listTemplate;
            int nResult = WebsiteUtility.Instance.SystemManagement.GetTemplate(this.GetTokenByCondition(), "ProcessMail", out listTemplate);
            result["processMail"] = listTemplate;
            result["result"] = nResult;
        }

        protected void GetProcessTemplate(Dictionary<string, object> result)
        {
            List<ITemplateInfo> listAllTemplate = new List<ITemplateInfo>();
            List<ITemplateInfo> list;
            int nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "ProcessTemplete", out list);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list);
            }
            List<ITemplateInfo> list2;
            nResult = WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(),
                "ProcessMail", out list2);
            if (nResult == 0)
            {
                listAllTemplate.AddRange(list2);
            }

            result["processTemplate"] = listAllTemplate;
            result["result"] = nResult;
        }

        protected void CreateSysTemplate(Dictionary<string, object> result)
        {
            string category = Context.Request.Form["category"];
            string name = Context.Request.Form["name"];
            string lang = Context.Request.Form["lang"];
            string content = Context.Request.Form["content"];
            int nResult = WebsiteUtility.Instance.SystemManagement.CreateTemplate(this.GetTokenByCondition(), category, name, lang, content);
            if (nResult == 0)
            {
                string endStr = category.Substring(category.Length - 5, 5);
                if (endStr == "Title")
                {
                    string text = "邮件模版添加新模版";
                    text = text + ":" + name;
                    WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "MailTemplate", text, "Add");
                }
            }

            result["result"] = nResult;
        }

        protected void ChangeSysTemplate(Dictionary<string, object> result)
        {
            string category = Context.Request.Form["category"];
            string name = Context.Request.Form["name"];
            string lang = Context.Request.Form["lang"];
            string content = Context.Request.Form["content"];
            int nResult = WebsiteUtility.Instance.SystemManagement.ChangeTemplate(this.GetTokenByCondition(), category,
                name, lang, content);
            if (nResult == 0)
            {
                string endStr = category.Substring(category.Length - 5, 5);
                if (endStr == "Title")
                {
                    string text = "邮件模版";
                    text = text + ":" + name + "已经更新";
                    WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "MailTemplate", text, "Add");
                }
            }
            result["result"] = nResult;
        }

        protected void DeleteSysTemplate(Dictionary<string, object> result)
        {
            string category = Context.Request.Form["category"];
            string name = Context.Request.Form["name"];
            string lang = Context.Request.Form["lang"];
            int nResult = WebsiteUtility.Instance.SystemManagement.DeleteTemplate(this.GetTokenByCondition(), category, name, lang);
            if (nResult == 0)
            {
                string endStr = category.Substring(category.Length - 5, 5);
                if (endStr == "Title")
                {
                    string text = "邮件模版";
                    text = text + ":" + name + "已经被删除";
                    WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "MailTemplate", text, "Delete");
                }
            }
            result["result"] = nResult;
        }

        protected void ChangeMailTemplate(Dictionary<string, object> result)
        {
            string category = Context.Request.Form["category"];
            string name = Context.Request.Form["name"];
            string newname = Context.Request.Form["newname"];
            string lang = Context.Request.Form["lang"];
            string content = Context.Request.Form["content"];
            int nResult = WebsiteUtility.Instance.SystemManagement.ChangeTemplate(this.GetTokenByCondition(), category, name, lang, content, newname);
            result["result"] = nResult;
        }

        public void getAllNav(Dictionary<string, object> result)
        {
            List<IQuickNavigation> list = new List<IQuickNavigation>();
            int ret = WebsiteUtility.Instance.SystemManagement.GetAllNav(GetTokenByCondition(), out list);
            if (ret == 0 && list != null)
            {
                List<Dictionary<string, object>> list1 = new List<Dictionary<string, object>>();
                foreach (IQuickNavigation navigation in list)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict["id"] = navigation.id;
                    dict["moduleId"] = navigation.moduleId;
                    dict["nav"] = navigation.nav;
                    dict["route"] = navigation.route;
                    dict["sort"] = navigation.sort;
                    dict["title"] = navigation.title;
                    dict["hash"] = navigation.hash;
                    dict["activity"] = navigation.activity;
                    list1.Add(dict);
                }
                result["nav"] = list1;
            }
        }

        public void getNavFormCache(Dictionary<string, object> result)
        {
            EDoc2CacheManager navCache = new EDoc2CacheManager("navs", false);
            List<Dictionary<string, object>> nav = (List<Dictionary<string, object>>) navCache.Get("navs");
            if (nav == null)
            {
                List<IQuickNavigation> list = new List<IQuickNavigation>();
                int ret = WebsiteUtility.Instance.SystemManagement.GetAllNav(GetTokenByCondition(), out list);
                if (ret == 0 && list != null)
                {
                    if (WebsiteUtility.Instance.SystemManagement.GetLicenseInfo().ProductType.ToLower() == "erms")
                    {
                        list = list.Where(x => x.moduleId == "mymessage/index").ToList();
                    }
                    List<Dictionary<string, object>> list1 = new List<Dictionary<string, object>>();
                    foreach (IQuickNavigation navigation in list)
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();
                        dict["id"] = navigation.id;
                        dict["moduleId"] = navigation.moduleId;
                        dict["nav"] = navigation.nav;
                        dict["route"] = navigation.route;
                        dict["sort"] = navigation.sort;
                        dict["title"] = navigation.title;
                        dict["hash"] = navigation.hash;
                        dict["activity"] = navigation.activity;
                        list1.Add(dict);
                    }

                    navCache["navs"] = list1;
                    result["nav"] = list1;
                }
            }
            else
            {
                result["nav"] = nav;
            }
        }
        public void insertNavCache()
        {
            EDoc2CacheManager navCache = new EDoc2CacheManager("navs", false);
            List<IQuickNavigation> list = new List<IQuickNavigation>();
            int ret = WebsiteUtility.Instance.SystemManagement.GetAllNav(GetTokenByCondition(), out list);
            if (ret == 0 && list != null)
            {
                List<Dictionary<string, object>> list1 = new List<Dictionary<string, object>>();
                foreach (IQuickNavigation navigation in list)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict["id"] = navigation.id;
                    dict["moduleId"] = navigation.moduleId;
                    dict["nav"] = navigation.nav;
                    dict["route"] = navigation.route;
                    dict["sort"] = navigation.sort;
                    dict["title"] = navigation.title;
                    dict["hash"] = navigation.hash;
                    dict["activity"] = navigation.activity;
                    list1.Add(dict);
                }

                navCache["navs"] = list1;
            }
        }
        /// <summary>
        /// 编辑快捷导航的活动窗口
        /// </summary>
        /// <param name="result"></param>
        public void editNavActivity(Dictionary<string, object> result)
        {
            int id = Convert.ToInt32(Context.Request.Form["id"]);
            EditNavActivityAddLog(id);
            WebsiteUtility.Instance.SystemManagement.EditNavActivity(GetTokenByCondition(), id);
            insertNavCache();
        }

        private void EditNavActivityAddLog(int id)
        {
            try
            {
                List<IQuickNavigation> list = new List<IQuickNavigation>();
                WebsiteUtility.Instance.SystemManagement.GetAllNav(GetTokenByCondition(), out list);
                IQuickNavigation navigation = list.Where((IQuickNavigation x) => x.activity == true).FirstOrDefault();
                if (navigation == null)
                {
                    navigation = new IQuickNavigation
                    {
                        id = 0,
                        title = "NotConfig"
                    };
                }
                IQuickNavigation navigation2 = list.Where((IQuickNavigation x) => x.id == id).FirstOrDefault();
                if (navigation2 == null)
                {
                    navigation2 = new IQuickNavigation
                    {
                        id = 0,
                        title = "NotConfig"
                    };
                }
                string text = "默认:(ID为：" + navigation2.id.ToString() + ",名称为:" + navigation2.title + "),以前默认值(id为:" + navigation.id.ToString() + ",名称为:" + navigation.title + ")";
                WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(this.GetTokenByCondition(), "UIConfiguration", text, "Add");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 改变快捷导航的显示
        /// </summary>
        /// <param name="result"></param>
        public void editNavShow(Dictionary<string, object> result)
        {
            int id = Convert.ToInt32(Context.Request.Form["id"]);
            IQuickNavigation navOld = QuickNavigationById(id);
            int nResult = WebsiteUtility.Instance.SystemManagement.EditNavShow(GetTokenByCondition(), id);
            IQuickNavigation navNew = QuickNavigationById(id);
            if (nResult == 0)
            {
                EditNavShowAddLog(navOld, navNew);
            }
            insertNavCache();
        }

        private IQuickNavigation QuickNavigationById(int id)
        {
            try
            {
                List<IQuickNavigation> list = new List<IQuickNavigation>();
                WebsiteUtility.Instance.SystemManagement.GetAllNav(GetTokenByCondition(), out list);
                return (from x in list
                        where x.id == id
                        select x).First();
            }
            catch
            {
                throw;
            }
        }

        private void EditNavShowAddLog(IQuickNavigation NavOld, IQuickNavigation NavNew)
        {
            string text = NavNew.title + "(id=" + NavNew.id.ToString() + ")";
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate(GetTokenByCondition(), "UIConfiguration", NavOld, NavNew, text);
        }
    }
}
