using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Search;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sites of the search index and their cores (tables DmsIndexSite and DmsIndexCore).
    /// </summary>
    public partial class SearchManagement
    {
        public int GetIndexSiteList(string token, out List<IEDoc2IndexSite> indexSites)
        {
            indexSites = _instance.DataProviderManager.DmsIndexSiteDataProvider.Select()
                .Select(s => new IEDoc2IndexSite { SiteId = s.SiteId, SiteIsmaster = s.SiteIsmaster, SiteState = s.SiteState, SiteUrl = s.SiteUrl, ParentSiteId = s.ParentSiteId })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetIndexCoreListBySiteId(string token, int siteId, out List<IEDoc2IndexCore> indexCores)
        {
            indexCores = _instance.DataProviderManager.DmsIndexCoreDataProvider.Query(c => c.SiteId == siteId)
                .Select(c => new IEDoc2IndexCore { CoreId = c.CoreId, CoreName = c.CoreName, CoreState = c.CoreState, CoreMaxCount = c.CoreMaxCount, SiteId = c.SiteId })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        public int SaveIndexSite(string token, int siteState, bool siteIsmaster, string siteUrl, int parentSiteId, out int siteId)
        {
            var site = new DmsIndexSiteDataEntity { SiteState = siteState, SiteIsmaster = siteIsmaster, SiteUrl = siteUrl, ParentSiteId = parentSiteId };
            siteId = Convert.ToInt32(_instance.DataProviderManager.DmsIndexSiteDataProvider.Insert(site));
            return (int)EDocErrorCode.Success;
        }

        public int ChangeIndexSite(string token, int siteId, bool siteIsmaster, int siteState, string siteUrl, int parentSiteId)
        {
            var provider = _instance.DataProviderManager.DmsIndexSiteDataProvider;
            DmsIndexSiteDataEntity site = provider.SelectByPrimaryKeys(siteId);
            if (site == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            site.SiteIsmaster = siteIsmaster;
            site.SiteState = siteState;
            site.SiteUrl = siteUrl;
            site.ParentSiteId = parentSiteId;
            provider.Update(site);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the site and its cores.
        /// </summary>
        public int DeleteIndexSite(string token, int siteId)
        {
            var provider = _instance.DataProviderManager.DmsIndexSiteDataProvider;
            DmsIndexSiteDataEntity site = provider.SelectByPrimaryKeys(siteId);
            if (site == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsIndexCoreDataEntity core in _instance.DataProviderManager.DmsIndexCoreDataProvider.Query(c => c.SiteId == siteId))
            {
                _instance.DataProviderManager.DmsIndexCoreDataProvider.Delete(core);
            }
            provider.Delete(site);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a core to a site; Unsuccessful when the site does not exist.
        /// </summary>
        public int SaveIndexCore(string token, long coreMaxCount, string coreName, int coreState, int siteId, out int coreId)
        {
            coreId = 0;
            if (_instance.DataProviderManager.DmsIndexSiteDataProvider.SelectByPrimaryKeys(siteId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            var core = new DmsIndexCoreDataEntity { CoreMaxCount = coreMaxCount, CoreName = coreName, CoreState = coreState, SiteId = siteId };
            coreId = Convert.ToInt32(_instance.DataProviderManager.DmsIndexCoreDataProvider.Insert(core));
            return (int)EDocErrorCode.Success;
        }

        public int ChangeIndexCore(string token, int coreId, long coreMaxCount)
        {
            var provider = _instance.DataProviderManager.DmsIndexCoreDataProvider;
            DmsIndexCoreDataEntity core = provider.SelectByPrimaryKeys(coreId);
            if (core == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            core.CoreMaxCount = coreMaxCount;
            provider.Update(core);
            return (int)EDocErrorCode.Success;
        }

        public int DeleteIndexCore(string token, int coreId)
        {
            return _instance.DataProviderManager.DmsIndexCoreDataProvider.DeleteByPrimaryKeys(coreId) > 0 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }
    }
}
