using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The icons of the navigation of the administration (table DmsNavIconType).
    /// </summary>
    public partial class DocumentManagement
    {
        public int CreateNavIconType(string token, string iconTypeName)
        {
            var provider = _instance.DataProviderManager.DmsNavIconTypeDataProvider;
            if (provider.SelectByPrimaryKeys(iconTypeName) != null)
            {
                return 1201;
            }
            provider.Insert(new DmsNavIconTypeDataEntity { IconTypeName = iconTypeName });
            return 0;
        }

        public int GetNavIconTypes(string token, out List<INavIconType> iconTypes)
        {
            iconTypes = _instance.DataProviderManager.DmsNavIconTypeDataProvider.Select().Cast<INavIconType>().ToList();
            return 0;
        }

        public int DeleteNavIconType(string token, string iconTypeName)
        {
            return _instance.DataProviderManager.DmsNavIconTypeDataProvider.DeleteByPrimaryKeys(iconTypeName) > 0 ? 0 : 1;
        }
    }
}
