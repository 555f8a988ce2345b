using System.Collections.Generic;
using MelvoZa.Search;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sites of the search index and their cores.
    /// </summary>
    public partial interface ISearchManagement
    {
        int GetIndexSiteList(string token, out List<IEDoc2IndexSite> indexSites);

        int GetIndexCoreListBySiteId(string token, int siteId, out List<IEDoc2IndexCore> indexCores);

        int SaveIndexSite(string token, int siteState, bool siteIsmaster, string siteUrl, int parentSiteId, out int siteId);

        int ChangeIndexSite(string token, int siteId, bool siteIsmaster, int siteState, string siteUrl, int parentSiteId);

        int DeleteIndexSite(string token, int siteId);

        int SaveIndexCore(string token, long coreMaxCount, string coreName, int coreState, int siteId, out int coreId);

        int ChangeIndexCore(string token, int coreId, long coreMaxCount);

        int DeleteIndexCore(string token, int coreId);
    }
}
