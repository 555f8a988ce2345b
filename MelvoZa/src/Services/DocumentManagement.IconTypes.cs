using System;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    /// <summary>
    /// The custom icons of the file types (table DmsIconType).
    /// </summary>
    public partial class DocumentManagement
    {
        public int CreateIconType(string token, string iconTypeName, DateTime modifiedTime)
        {
            var provider = _instance.DataProviderManager.DmsIconTypeDataProvider;
            DmsIconTypeDataEntity iconType = provider.SelectByPrimaryKeys(iconTypeName);
            if (iconType != null)
            {
                iconType.ModifiedTime = modifiedTime;
                provider.Update(iconType);
                return 1201;
            }
            provider.Insert(new DmsIconTypeDataEntity { Name = iconTypeName, ModifiedTime = modifiedTime });
            return 0;
        }

        public int DeleteIconType(string token, string iconTypeName)
        {
            return _instance.DataProviderManager.DmsIconTypeDataProvider.DeleteByPrimaryKeys(iconTypeName) > 0 ? 0 : 1;
        }
    }
}
