using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// The instance's string resources (DmsStringResource): a value by name and language.
    /// </summary>
    public class EDoc2StringResourceManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2StringResourceManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The resources of the name, in every language.
        /// </summary>
        public int SelectSelectBySrName(string srName, out List<DmsStringResourceDataEntity> resources)
        {
            resources = instance.DataProviderManager.DmsStringResourceDataProvider.Query(r => r.SrName == srName).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The value of the name in the language; else in any language; else null.
        /// </summary>
        public string GetValue(string srName, string langCode)
        {
            SelectSelectBySrName(srName, out List<DmsStringResourceDataEntity> resources);
            return (resources.FirstOrDefault(r => r.LangCode == langCode) ?? resources.FirstOrDefault())?.SrValue;
        }

        /// <summary>
        /// Sets the value of the name in the language (null: removes it).
        /// </summary>
        public void SetValue(string srName, string langCode, string value)
        {
            DmsStringResourceDataEntity resource = instance.DataProviderManager.DmsStringResourceDataProvider.SelectFirstOrDefault(r => r.SrName == srName && r.LangCode == langCode);
            if (value == null)
            {
                if (resource != null)
                {
                    instance.DataProviderManager.DmsStringResourceDataProvider.Delete(resource);
                }
                return;
            }
            resource = resource ?? new DmsStringResourceDataEntity { SrName = srName, LangCode = langCode };
            resource.SrValue = value;
            if (resource.Id == 0)
            {
                instance.DataProviderManager.DmsStringResourceDataProvider.Insert(resource);
            }
            else
            {
                instance.DataProviderManager.DmsStringResourceDataProvider.Update(resource);
            }
        }
    }
}
