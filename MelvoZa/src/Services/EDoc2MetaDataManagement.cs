using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public class EDoc2MetaDataManagement : EDoc2ServiceBase, IEDoc2MetaDataManagement, IBaseManagement
    {
        /// <summary>
        /// The types bound to the object, each with the object's values of it.
        /// </summary>
        public int GetMetaObjTypes(int objType, int objId, ref List<IEDoc2MetaObjType> metaObjTypes)
        {
            var data = _instance.DataProviderManager;
            var values = data.DmsMetaValueDataProvider.Query(v => v.ObjType == objType && v.ObjId == objId);
            metaObjTypes = data.DmsMetaObjTypeDataProvider.Query(o => o.ObjType == objType && o.ObjId == objId && o.IsDel == 0).OrderBy(o => o.Id).Select(o =>
            {
                IEDoc2MetaObjType metaObjType = MetaDataManagement.Copy<EDoc2MetaObjType>(o);
                metaObjType.EDoc2MetaValueList = values.Where(v => v.TypeId == o.TypeId).Select(v => MetaDataManagement.Copy<IEDoc2MetaValue>(v)).ToList();
                return metaObjType;
            }).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetMetaObjTypes(string token, int objType, int objId, out List<IEDoc2MetaObjType> metaObjTypes)
        {
            metaObjTypes = null;
            return GetMetaObjTypes(objType, objId, ref metaObjTypes);
        }

        /// <summary>
        /// Makes the given types, with their values, the ones bound to the object.
        /// </summary>
        public int SetMetaObjTypes(int objType, int objId, List<IEDoc2MetaObjType> metaObjTypes)
        {
            var data = _instance.DataProviderManager;
            foreach (var old in data.DmsMetaObjTypeDataProvider.Query(o => o.ObjType == objType && o.ObjId == objId))
            {
                data.DmsMetaObjTypeDataProvider.Delete(old);
            }
            foreach (var old in data.DmsMetaValueDataProvider.Query(v => v.ObjType == objType && v.ObjId == objId))
            {
                data.DmsMetaValueDataProvider.Delete(old);
            }
            int result = (int)EDocErrorCode.Success;
            foreach (var metaObjType in metaObjTypes.Where(m => !string.IsNullOrEmpty(m.TypeId)))
            {
                metaObjType.ObjType = objType;
                metaObjType.ObjId = objId;
                result = CreateDocMetaData(string.Empty, metaObjType);
                if (result != (int)EDocErrorCode.Success)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Binds an existing type to the object, with the values it carries.
        /// </summary>
        public int CreateDocMetaData(string token, IEDoc2MetaObjType metaObjType)
        {
            var data = _instance.DataProviderManager;
            if (data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeId == metaObjType.TypeId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            data.DmsMetaObjTypeDataProvider.Insert(MetaDataManagement.Copy<DmsMetaObjTypeDataEntity>(metaObjType));
            foreach (var value in metaObjType.EDoc2MetaValueList ?? new List<IEDoc2MetaValue>())
            {
                var entity = MetaDataManagement.Copy<DmsMetaValueDataEntity>(value);
                entity.TypeId = metaObjType.TypeId;
                entity.ObjType = metaObjType.ObjType;
                entity.ObjId = metaObjType.ObjId;
                data.DmsMetaValueDataProvider.Insert(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Unbinds the type from the object and drops the object's values of it.
        /// </summary>
        public int DeleteMetadata(string token, int objType, int objId, string typeId, MetaRange metaRange)
        {
            var data = _instance.DataProviderManager;
            foreach (var old in data.DmsMetaObjTypeDataProvider.Query(o => o.ObjType == objType && o.ObjId == objId && o.TypeId == typeId))
            {
                data.DmsMetaObjTypeDataProvider.Delete(old);
            }
            foreach (var old in data.DmsMetaValueDataProvider.Query(v => v.ObjType == objType && v.ObjId == objId && v.TypeId == typeId))
            {
                data.DmsMetaValueDataProvider.Delete(old);
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
