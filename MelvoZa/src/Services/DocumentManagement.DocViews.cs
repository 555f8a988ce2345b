using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// Creates, once, the default list view (entry type 0) that the folder lists fall back on: the standard view,
        /// by name, rising.
        /// </summary>
        private void CreateDefaultDocView()
        {
            if (_instance.DataProviderManager.DmsDocViewDataProvider.QueryCount(v => v.EntryType == 0 && v.IsDefault) == 0)
            {
                _instance.DataProviderManager.DmsDocViewDataProvider.Insert(new DmsDocViewDataEntity
                {
                    ViewName = "standard",
                    ConfigString = "<SortInfoName>basic:name</SortInfoName><SortDesc>false</SortDesc>",
                    IsDefault = true
                });
            }
        }
    }
}
