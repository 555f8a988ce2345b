using System.Collections.Generic;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// Metadata types, attributes and values.
    /// </summary>
    public interface IMetaDataManagement
    {
        int GetEntityMetaMapByTypeIdAndEntityId(string token, string entityId, string entityType, string typeId, out List<EDoc2Entitymetamap> metaMaps);

        int GetAllMetaAttrByTypeId(string token, string typeId, out List<IEDoc2MetaAttr> metaAttrs);
    }
}
