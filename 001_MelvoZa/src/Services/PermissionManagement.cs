using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    public partial class PermissionManagement : EDoc2ServiceBase, IPermissionManagement, IBaseManagement
    {
        /// <summary>
        /// Sets (adds or replaces) the security category and level of the folder or file (table DmsSecEntry).
        /// </summary>
        public int SetSecEntry(string token, SecEntry entry)
        {
            var provider = _instance.DataProviderManager.DmsSecEntryDataProvider;
            DmsSecEntryDataEntity e = provider.SelectFirstOrDefault(s => s.EntryType == entry.EntryType && s.EntryId == entry.EntryId);
            if (e == null)
            {
                provider.Insert(new DmsSecEntryDataEntity { EntryType = entry.EntryType, EntryId = entry.EntryId, CateId = entry.CateId, EntryLevel = entry.EntryLevel });
            }
            else
            {
                e.CateId = entry.CateId;
                e.EntryLevel = entry.EntryLevel;
                provider.Update(e);
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
