using System.Collections.Generic;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// The metadata types bound to folders and file versions, and their values.
    /// </summary>
    public interface IEDoc2MetaDataManagement
    {
        int GetMetaObjTypes(int objType, int objId, ref List<IEDoc2MetaObjType> metaObjTypes);

        int GetMetaObjTypes(string token, int objType, int objId, out List<IEDoc2MetaObjType> metaObjTypes);

        int SetMetaObjTypes(int objType, int objId, List<IEDoc2MetaObjType> metaObjTypes);

        int CreateDocMetaData(string token, IEDoc2MetaObjType metaObjType);

        int DeleteMetadata(string token, int objType, int objId, string typeId, MetaRange metaRange);
    }
}
