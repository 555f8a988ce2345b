using System;
using System.Collections.Generic;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public class MetaDataManagement : EDoc2ServiceBase, IMetaDataManagement, IBaseManagement
    {
        public int GetEntityMetaMapByTypeIdAndEntityId(string token, string entityId, string entityType, string typeId, out List<EDoc2Entitymetamap> metaMaps)
        {
            throw new NotImplementedException();
        }

        public int GetAllMetaAttrByTypeId(string token, string typeId, out List<IEDoc2MetaAttr> metaAttrs)
        {
            throw new NotImplementedException();
        }
    }
}
