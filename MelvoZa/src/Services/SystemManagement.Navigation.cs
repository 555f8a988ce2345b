using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.UI;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sub navigation (table DmsSubNavigation), the order of the quick navigation and the information bar
    /// (tables DmsInfoBar, DmsInfoBarSource).
    /// </summary>
    public partial class SystemManagement
    {
        public int GetSubNav(int type, string token, out List<ISubNavigation> subNavigations)
        {
            subNavigations = _instance.DataProviderManager.DmsSubNavigationDataProvider.Query(n => n.NavType == type).OrderBy(n => n.Sort).Select(ToSubNavigation).ToList();
            return 0;
        }

        /// <summary>
        /// The app's entries that are shown.
        /// </summary>
        public int GetAppSubNav(string token, ref List<ISubNavigation> subNavigations)
        {
            GetSubNav(3, token, out subNavigations);
            subNavigations = subNavigations.Where(n => n.nav).ToList();
            return 0;
        }

        /// <summary>
        /// The virtual drive's entries of the type (2 or 4) that are shown.
        /// </summary>
        public int GetVdSubNav(string token, int navType, out List<ISubNavigation> subNavigations)
        {
            GetSubNav(navType, token, out subNavigations);
            subNavigations = subNavigations.Where(n => n.nav).ToList();
            return 0;
        }

        public int GetSubNavOne(string token, int id, ref ISubNavigation subNavigation)
        {
            DmsSubNavigationDataEntity entity = _instance.DataProviderManager.DmsSubNavigationDataProvider.SelectByPrimaryKeys(id);
            subNavigation = entity == null ? null : ToSubNavigation(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : 0;
        }

        public int AddAppNavigate(string token, ISubNavigation subNavigation, out int subKey)
        {
            subKey = Convert.ToInt32(_instance.DataProviderManager.DmsSubNavigationDataProvider.Insert(FillSubNavigation(new DmsSubNavigationDataEntity(), subNavigation)));
            return 0;
        }

        /// <summary>
        /// Changes the names, link and icon of the entry id (its kind, order and states stay; the icon stays when none
        /// is given).
        /// </summary>
        public int UpdateByPrimaryKeys(string token, ISubNavigation subNavigation, int id)
        {
            DmsSubNavigationDataEntity entity = _instance.DataProviderManager.DmsSubNavigationDataProvider.SelectByPrimaryKeys(id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.Title = subNavigation.title;
            entity.Zhcn = subNavigation.zhcn;
            entity.Zhtw = subNavigation.zhtw;
            entity.En = subNavigation.en;
            entity.Ja = subNavigation.ja;
            entity.NavWcmLink = subNavigation.navWcmLink;
            entity.IconName = subNavigation.iconName;
            entity.Image = subNavigation.image == null ? entity.Image : Convert.ToBase64String(subNavigation.image);
            _instance.DataProviderManager.DmsSubNavigationDataProvider.Update(entity);
            return 0;
        }

        /// <summary>
        /// Stores the entry as given (all its fields).
        /// </summary>
        public int UpdateSubNavigation(string token, int id, ISubNavigation subNavigation)
        {
            DmsSubNavigationDataEntity entity = _instance.DataProviderManager.DmsSubNavigationDataProvider.SelectByPrimaryKeys(id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsSubNavigationDataProvider.Update(FillSubNavigation(entity, subNavigation));
            return 0;
        }

        public int DeleteAppNav(string token, int id)
        {
            return _instance.DataProviderManager.DmsSubNavigationDataProvider.DeleteByPrimaryKeys(id) > 0 ? 0 : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Shows the entry when it is hidden, hides it when it is shown.
        /// </summary>
        public int EditSubNavShow(string token, int id)
        {
            DmsSubNavigationDataEntity entity = _instance.DataProviderManager.DmsSubNavigationDataProvider.SelectByPrimaryKeys(id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.Nav = !entity.Nav;
            _instance.DataProviderManager.DmsSubNavigationDataProvider.Update(entity);
            return 0;
        }

        /// <summary>
        /// Makes the entry the active one of its kind navType (the others of that kind stop being active).
        /// </summary>
        public int EditSubNavActivity(string token, int subNavId, int navType)
        {
            var provider = _instance.DataProviderManager.DmsSubNavigationDataProvider;
            if (provider.SelectByPrimaryKeys(subNavId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsSubNavigationDataEntity entity in provider.Query(n => n.NavType == navType || n.Id == subNavId))
            {
                entity.Activity = entity.Id == subNavId;
                provider.Update(entity);
            }
            return 0;
        }

        /// <summary>
        /// Swaps the places sort1 and sort2 of two entries of the kind (direct names the way the page moved one).
        /// </summary>
        public int EditSubNavSort(string token, int sort1, int sort2, string direct, int navType)
        {
            var provider = _instance.DataProviderManager.DmsSubNavigationDataProvider;
            return SwapSort(provider.Query(n => n.NavType == navType && (n.Sort == sort1 || n.Sort == sort2)), sort1, sort2, n => n.Sort, (n, s) => n.Sort = s, n => provider.Update(n));
        }

        /// <summary>
        /// Swaps the places sort1 and sort2 of two quick navigation entries.
        /// </summary>
        public int EditNavSort(string token, int sort1, int sort2, string direct)
        {
            var provider = _instance.DataProviderManager.DmsQuickNavigationDataProvider;
            return SwapSort(provider.Query(n => n.Sort == sort1 || n.Sort == sort2), sort1, sort2, n => n.Sort, (n, s) => n.Sort = s, n => provider.Update(n));
        }

        public int GetInfoBar(string token, out List<IInfoBar> infoBars)
        {
            infoBars = _instance.DataProviderManager.DmsInfoBarDataProvider.Select().OrderBy(b => b.Sort)
                .Select(b => new IInfoBar { id = b.Id, name = b.Name, hash = b.Hash, classname = b.ClassName, title = b.Title, zhtw = b.Zhtw, en = b.En, jp = b.Jp, sort = b.Sort, show = b.IsShow, iscustom = b.IsCustom })
                .ToList();
            return 0;
        }

        public int GetInfoBarMould(string token, out List<IInfobarmoduleData> modules)
        {
            modules = _instance.DataProviderManager.DmsInfoBarSourceDataProvider.Query(s => s.Kind == "module").Select(s => new IInfobarmoduleData { id = s.Id, name = s.Name }).ToList();
            return 0;
        }

        public int GetInfoEntity(string token, out List<IInfobarentityData> entities)
        {
            entities = _instance.DataProviderManager.DmsInfoBarSourceDataProvider.Query(s => s.Kind == "entity").Select(s => new IInfobarentityData { id = s.Id, name = s.Name }).ToList();
            return 0;
        }

        public int AddInfoBar(string token, IInfoBar infoBar)
        {
            _instance.DataProviderManager.DmsInfoBarDataProvider.Insert(FillInfoBar(new DmsInfoBarDataEntity(), infoBar));
            return 0;
        }

        public int UpdateInfoBar(string token, IInfoBar infoBar)
        {
            DmsInfoBarDataEntity entity = _instance.DataProviderManager.DmsInfoBarDataProvider.SelectByPrimaryKeys(infoBar.id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsInfoBarDataProvider.Update(FillInfoBar(entity, infoBar));
            return 0;
        }

        public int DelInfoBar(string token, int id)
        {
            return _instance.DataProviderManager.DmsInfoBarDataProvider.DeleteByPrimaryKeys(id) > 0 ? 0 : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Shows the entry when it is hidden, hides it when it is shown.
        /// </summary>
        public int EditInfoBarShow(string token, int id)
        {
            DmsInfoBarDataEntity entity = _instance.DataProviderManager.DmsInfoBarDataProvider.SelectByPrimaryKeys(id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.IsShow = !entity.IsShow;
            _instance.DataProviderManager.DmsInfoBarDataProvider.Update(entity);
            return 0;
        }

        /// <summary>
        /// Swaps the places sort1 and sort2 of two entries of the information bar.
        /// </summary>
        public int EditInfoBarSort(string token, int sort1, int sort2, string direct)
        {
            var provider = _instance.DataProviderManager.DmsInfoBarDataProvider;
            return SwapSort(provider.Query(b => b.Sort == sort1 || b.Sort == sort2), sort1, sort2, b => b.Sort, (b, s) => b.Sort = s, b => provider.Update(b));
        }

        private static int SwapSort<T>(IList<T> entries, int sort1, int sort2, Func<T, int> sortOf, Action<T, int> setSort, Action<T> save)
        {
            if (entries.Count != 2 || sort1 == sort2)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (T entry in entries)
            {
                setSort(entry, sortOf(entry) == sort1 ? sort2 : sort1);
                save(entry);
            }
            return 0;
        }

        private static DmsSubNavigationDataEntity FillSubNavigation(DmsSubNavigationDataEntity entity, ISubNavigation subNavigation)
        {
            entity.NavType = subNavigation.navType;
            entity.ClassName = subNavigation.className;
            entity.Title = subNavigation.title;
            entity.Zhcn = subNavigation.zhcn;
            entity.Zhtw = subNavigation.zhtw;
            entity.En = subNavigation.en;
            entity.Ja = subNavigation.ja;
            entity.NavWcmLink = subNavigation.navWcmLink;
            entity.IconName = subNavigation.iconName;
            entity.Nav = subNavigation.nav;
            entity.Activity = subNavigation.activity;
            entity.Sort = subNavigation.sort;
            entity.Image = subNavigation.image == null ? entity.Image : Convert.ToBase64String(subNavigation.image);
            return entity;
        }

        private static ISubNavigation ToSubNavigation(DmsSubNavigationDataEntity entity)
        {
            return new ISubNavigation
            {
                id = entity.Id, navType = entity.NavType, className = entity.ClassName, title = entity.Title, zhcn = entity.Zhcn, zhtw = entity.Zhtw, en = entity.En, ja = entity.Ja,
                navWcmLink = entity.NavWcmLink, iconName = entity.IconName, nav = entity.Nav, activity = entity.Activity, sort = entity.Sort,
                image = string.IsNullOrEmpty(entity.Image) ? null : Convert.FromBase64String(entity.Image),
            };
        }

        private static DmsInfoBarDataEntity FillInfoBar(DmsInfoBarDataEntity entity, IInfoBar infoBar)
        {
            entity.Name = infoBar.name;
            entity.Hash = infoBar.hash;
            entity.ClassName = infoBar.classname;
            entity.Title = infoBar.title;
            entity.Zhtw = infoBar.zhtw;
            entity.En = infoBar.en;
            entity.Jp = infoBar.jp;
            entity.Sort = infoBar.sort;
            entity.IsShow = infoBar.show;
            entity.IsCustom = infoBar.iscustom;
            return entity;
        }
    }
}
