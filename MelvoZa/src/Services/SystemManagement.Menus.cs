using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.TaskPlan;
using MelvoZa.UI;
using MySqlConnector;

namespace MelvoZa.Services
{
    /// <summary>
    /// The configurable menus and their places in modules and entry types, the quick navigation, the task plans
    /// and the archive database.
    /// </summary>
    public partial class SystemManagement
    {
        public int GetAllMenuConfigList(string token, out List<IMenuConfig> menuConfigList)
        {
            menuConfigList = _instance.DataProviderManager.DmsMenuConfigDataProvider.Select().OrderBy(m => m.Id).Select(ToMenuConfig).ToList();
            return 0;
        }

        /// <summary>
        /// Adds a menu entry, or changes the entry menuId when it is given (Unsuccessful when it does not stand).
        /// </summary>
        public int AddMenuConfig(string token, string command, string icon, string textzhcn, string textzhtw, string texten, string textjp, string type, string perm, string moduleType, int parentId, int isSystem, string menuId, int isShow, int sortNum)
        {
            var provider = _instance.DataProviderManager.DmsMenuConfigDataProvider;
            DmsMenuConfigDataEntity entity = string.IsNullOrEmpty(menuId) ? new DmsMenuConfigDataEntity() : provider.SelectByPrimaryKeys(Convert.ToInt32(menuId));
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.Command = command;
            entity.Icon = icon;
            entity.Textzhcn = textzhcn;
            entity.Textzhtw = textzhtw;
            entity.Texten = texten;
            entity.Textjp = textjp;
            entity.Type = type;
            entity.Perm = perm;
            entity.ModeleType = moduleType;
            entity.ParentId = parentId;
            entity.IsSystem = isSystem;
            if (entity.Id == 0)
            {
                provider.Insert(entity);
            }
            else
            {
                provider.Update(entity);
            }
            return 0;
        }

        /// <summary>
        /// The modules (one place a module) and the entry types (one place a type) where the menu entry is shown.
        /// </summary>
        public int GetAllModuleList(string token, int menuId, out List<IModuleMenu> moduleList, out List<IModuleMenu> typeList)
        {
            string id = menuId.ToString();
            List<IModuleMenu> places = _instance.DataProviderManager.DmsModuleMenuDataProvider.Query(m => m.MenuId == id && m.IsShow).Select(ToModuleMenu).ToList();
            moduleList = places.GroupBy(m => m.ModuleId).Select(g => g.First()).ToList();
            typeList = places.GroupBy(m => m.TypeId).Select(g => g.First()).ToList();
            return 0;
        }

        /// <summary>
        /// Every place where a menu entry is shown, in order.
        /// </summary>
        public int GetModuleList(string token, out List<IModuleMenu> moduleList)
        {
            moduleList = _instance.DataProviderManager.DmsModuleMenuDataProvider.Query(m => m.IsShow).Select(ToModuleMenu).OrderBy(m => m.SortNum).ToList();
            return 0;
        }

        /// <summary>
        /// Shows (isShow "1" or "true") or hides the menu entry in the module and entry type, at the place sortNum.
        /// </summary>
        public int UpdateMenuConfig(string token, string isShow, string sortNum, string menuId, string moduleId, string type)
        {
            DmsModuleMenuDataEntity place = FindModuleMenu(moduleId, type, menuId) ?? new DmsModuleMenuDataEntity { ModuleId = moduleId, TypeId = type, MenuId = menuId };
            place.IsShow = isShow == "1" || string.Equals(isShow, "true", StringComparison.OrdinalIgnoreCase);
            place.SortNum = string.IsNullOrEmpty(sortNum) ? "0" : sortNum;
            SaveModuleMenu(place);
            return 0;
        }

        /// <summary>
        /// Takes the menu entry out of the module and entry type.
        /// </summary>
        public int DeleteMenu(string token, string moduleId, string typeId, string menuId)
        {
            DmsModuleMenuDataEntity place = FindModuleMenu(moduleId, typeId, menuId);
            if (place == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsModuleMenuDataProvider.Delete(place);
            return 0;
        }

        /// <summary>
        /// Deletes the menu entry itself with its places (Unsuccessful when it does not stand).
        /// </summary>
        public int DeleteMenuItem(string token, string moduleId, string typeId, string menuId)
        {
            DmsMenuConfigDataEntity entity = int.TryParse(menuId, out int id) ? _instance.DataProviderManager.DmsMenuConfigDataProvider.SelectByPrimaryKeys(id) : null;
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsModuleMenuDataEntity place in _instance.DataProviderManager.DmsModuleMenuDataProvider.Query(m => m.MenuId == menuId))
            {
                _instance.DataProviderManager.DmsModuleMenuDataProvider.Delete(place);
            }
            _instance.DataProviderManager.DmsMenuConfigDataProvider.Delete(entity);
            return 0;
        }

        /// <summary>
        /// Puts the menu entry into a module and entry type of its own choosing (shown, first in order).
        /// </summary>
        public int UpdateCustomModuleOrType(string token, string moduleId, string typeId, string menuId)
        {
            DmsModuleMenuDataEntity place = FindModuleMenu(moduleId, typeId, menuId) ?? new DmsModuleMenuDataEntity { ModuleId = moduleId, TypeId = typeId, MenuId = menuId, SortNum = "0" };
            place.IsShow = true;
            SaveModuleMenu(place);
            return 0;
        }

        public int GetMenuConfigTypeList(string token, string modeleType, ref List<IMenuConfig> menuConfigList)
        {
            menuConfigList = _instance.DataProviderManager.DmsMenuConfigDataProvider.Query(m => m.ModeleType == modeleType).Select(ToMenuConfig).ToList();
            return 0;
        }

        /// <summary>
        /// The entries of the module type whose types (a comma-separated list, quotes aside) hold the type.
        /// </summary>
        public int GetMenuConfigTypeList(string token, string modeleType, string type, ref List<IMenuConfig> menuConfigList)
        {
            GetMenuConfigTypeList(token, modeleType, ref menuConfigList);
            menuConfigList = menuConfigList.Where(m => (m.Type ?? string.Empty).Replace("'", "").Replace("\"", "").Split(',').Contains(type.Replace("'", "").Replace("\"", ""))).ToList();
            return 0;
        }

        /// <summary>
        /// The entries under the parents parentIds (comma-separated).
        /// </summary>
        public int GetMenuConfigByParent(string parentIds, string typeName, string moduleType, ref List<IMenuConfig> menuConfigList)
        {
            List<int> ids = parentIds.Split(',').Select(int.Parse).ToList();
            menuConfigList = _instance.DataProviderManager.DmsMenuConfigDataProvider.Query(m => ids.Contains(m.ParentId)).Select(ToMenuConfig).ToList();
            return 0;
        }

        public int GetAllNav(string token, out List<IQuickNavigation> navigations)
        {
            navigations = _instance.DataProviderManager.DmsQuickNavigationDataProvider.Select().OrderBy(n => n.Sort)
                .Select(n => new IQuickNavigation { id = n.Id, moduleId = n.ModuleId, nav = n.Nav, route = n.Route, sort = n.Sort, title = n.Title, hash = n.Hash, activity = n.Activity })
                .ToList();
            return 0;
        }

        /// <summary>
        /// Makes the entry id the active one (the others stop being active).
        /// </summary>
        public int EditNavActivity(string token, int id)
        {
            var provider = _instance.DataProviderManager.DmsQuickNavigationDataProvider;
            if (provider.SelectByPrimaryKeys(id) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsQuickNavigationDataEntity navigation in provider.Select())
            {
                navigation.Activity = navigation.Id == id;
                provider.Update(navigation);
            }
            return 0;
        }

        /// <summary>
        /// Shows the entry when it is hidden, hides it when it is shown.
        /// </summary>
        public int EditNavShow(string token, int id)
        {
            var provider = _instance.DataProviderManager.DmsQuickNavigationDataProvider;
            DmsQuickNavigationDataEntity navigation = provider.SelectByPrimaryKeys(id);
            if (navigation == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            navigation.Nav = !navigation.Nav;
            provider.Update(navigation);
            return 0;
        }

        /// <summary>
        /// The tasks whose name holds taskNameLike, each with its plan.
        /// </summary>
        public int GetTaskList(string token, string taskNameLike, ref List<IEDoc2Task> tasks)
        {
            tasks = _instance.DataProviderManager.DmsTaskDataProvider.Query(t => t.TaskName.Contains(taskNameLike)).Select(ToTask).ToList();
            return 0;
        }

        /// <summary>
        /// The plan of that name; Unsuccessful (and null) when there is none.
        /// </summary>
        public int GetPlanByName(string token, string planName, ref IEDoc2Plan plan)
        {
            DmsPlanDataEntity entity = FindPlan(planName);
            plan = entity == null ? null : ToPlan(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : 0;
        }

        /// <summary>
        /// The tasks of the plan of that name.
        /// </summary>
        public int GetTashInfo(string token, string planName, ref List<IEDoc2Task> tasks)
        {
            DmsPlanDataEntity plan = FindPlan(planName);
            tasks = plan == null ? new List<IEDoc2Task>() : _instance.DataProviderManager.DmsTaskDataProvider.Query(t => t.PlanId == plan.PlanId).Select(ToTask).ToList();
            return 0;
        }

        public int CreatePlan(string token, DateTime execTime, string planName, int planPeriods, int planSpace, string planConfig, DateTime startDate, DateTime endDate, out int planId)
        {
            var entity = new DmsPlanDataEntity();
            SetPlan(entity, execTime, planName, planPeriods, planSpace, planConfig, startDate, endDate);
            planId = Convert.ToInt32(_instance.DataProviderManager.DmsPlanDataProvider.Insert(entity));
            return 0;
        }

        public int CreateTask(string token, int planId, string taskName, string taskInfo, string taskAssembly)
        {
            _instance.DataProviderManager.DmsTaskDataProvider.Insert(new DmsTaskDataEntity { PlanId = planId, TaskName = taskName, TaskInfo = taskInfo, TaskAssembly = taskAssembly });
            return 0;
        }

        public int ChangePlan(string token, int planId, DateTime execTime, string planName, int planPeriods, int planSpace, string planConfig, DateTime startDate, DateTime endDate)
        {
            DmsPlanDataEntity entity = _instance.DataProviderManager.DmsPlanDataProvider.SelectByPrimaryKeys(planId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            SetPlan(entity, execTime, planName, planPeriods, planSpace, planConfig, startDate, endDate);
            _instance.DataProviderManager.DmsPlanDataProvider.Update(entity);
            return 0;
        }

        public int ChangeTask(string token, int taskId, int planId, string taskName, string taskInfo, string taskAssembly)
        {
            DmsTaskDataEntity entity = _instance.DataProviderManager.DmsTaskDataProvider.SelectByPrimaryKeys(taskId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.PlanId = planId;
            entity.TaskName = taskName;
            entity.TaskInfo = taskInfo;
            entity.TaskAssembly = taskAssembly;
            _instance.DataProviderManager.DmsTaskDataProvider.Update(entity);
            return 0;
        }

        /// <summary>
        /// Deletes the plan of that name (Unsuccessful when there is none).
        /// </summary>
        public int UndoPlan(string token, string planName)
        {
            DmsPlanDataEntity entity = FindPlan(planName);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsPlanDataProvider.Delete(entity);
            return 0;
        }

        /// <summary>
        /// Deletes the tasks of the plan.
        /// </summary>
        public int UndoTask(string token, int planId)
        {
            foreach (DmsTaskDataEntity task in _instance.DataProviderManager.DmsTaskDataProvider.Query(t => t.PlanId == planId))
            {
                _instance.DataProviderManager.DmsTaskDataProvider.Delete(task);
            }
            return 0;
        }

        /// <summary>
        /// Stores where the archive database is.
        /// </summary>
        public int SetInstanceArchiveConfig(string token, string serverName, string dbName, string dbUser, string dbPwd)
        {
            SetConfigValue(token, "ArchiveDbServerName", serverName);
            SetConfigValue(token, "ArchiveDbName", dbName);
            SetConfigValue(token, "ArchiveDbUser", dbUser);
            SetConfigValue(token, "ArchiveDbPwd", dbPwd);
            return 0;
        }

        /// <summary>
        /// Whether the database can be opened with these values (canConn); returns 0.
        /// </summary>
        public int VerifyDbConn(string token, string server, string dataBase, string userId, string pwd, ref bool canConn)
        {
            var builder = new MySqlConnectionStringBuilder { Server = server, Database = dataBase, UserID = userId, Password = pwd, ConnectionTimeout = 5 };
            try
            {
                using (var connection = new MySqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    canConn = true;
                }
            }
            catch (Exception)
            {
                canConn = false;
            }
            return 0;
        }

        private DmsPlanDataEntity FindPlan(string planName)
        {
            return _instance.DataProviderManager.DmsPlanDataProvider.SelectFirstOrDefault(p => p.PlanName == planName);
        }

        private static void SetPlan(DmsPlanDataEntity entity, DateTime execTime, string planName, int planPeriods, int planSpace, string planConfig, DateTime startDate, DateTime endDate)
        {
            entity.PlanExecuteTime = execTime;
            entity.PlanName = planName;
            entity.PlanPeriods = planPeriods;
            entity.PlanSpace = planSpace;
            entity.PlanConfig = planConfig;
            entity.StartDate = startDate;
            entity.EndDate = endDate;
        }

        private IEDoc2Task ToTask(DmsTaskDataEntity entity)
        {
            DmsPlanDataEntity plan = _instance.DataProviderManager.DmsPlanDataProvider.SelectByPrimaryKeys(entity.PlanId);
            return new IEDoc2Task { TaskId = entity.TaskId, TaskName = entity.TaskName, TaskInfo = entity.TaskInfo, TaskAssembly = entity.TaskAssembly, EDoc2Plan = plan == null ? null : ToPlan(plan) };
        }

        private static IEDoc2Plan ToPlan(DmsPlanDataEntity entity)
        {
            return new IEDoc2Plan { PlanId = entity.PlanId, PlanName = entity.PlanName, PlanPeriods = entity.PlanPeriods, PlanExecuteTime = entity.PlanExecuteTime, PlanConfig = entity.PlanConfig, PlanSpace = entity.PlanSpace, StartDate = entity.StartDate, EndDate = entity.EndDate };
        }

        private DmsModuleMenuDataEntity FindModuleMenu(string moduleId, string typeId, string menuId)
        {
            return _instance.DataProviderManager.DmsModuleMenuDataProvider.SelectFirstOrDefault(m => m.ModuleId == moduleId && m.TypeId == typeId && m.MenuId == menuId);
        }

        private void SaveModuleMenu(DmsModuleMenuDataEntity place)
        {
            if (place.Id == 0)
            {
                _instance.DataProviderManager.DmsModuleMenuDataProvider.Insert(place);
            }
            else
            {
                _instance.DataProviderManager.DmsModuleMenuDataProvider.Update(place);
            }
        }

        private static IModuleMenu ToModuleMenu(DmsModuleMenuDataEntity entity)
        {
            return new IModuleMenu { ModuleId = entity.ModuleId, TypeId = entity.TypeId, MenuId = entity.MenuId, SortNum = entity.SortNum };
        }

        private static IMenuConfig ToMenuConfig(DmsMenuConfigDataEntity entity)
        {
            return new IMenuConfig
            {
                Id = entity.Id, ParentId = entity.ParentId, IsSystem = entity.IsSystem, Command = entity.Command, Icon = entity.Icon, ModeleType = entity.ModeleType,
                Type = entity.Type, Perm = entity.Perm, Textzhcn = entity.Textzhcn, Textzhtw = entity.Textzhtw, Texten = entity.Texten, Textjp = entity.Textjp,
            };
        }
    }
}
