using System.Collections.Generic;
using MelvoZa.Document;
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

        int IsExistsMetaType(string token, string typeId, out bool isExist);

        int GetAllMetaType(string token, out List<IEDoc2MetaType> metaTypes, int metaRange);

        int GetAllMetaType(string token, ref List<IEDoc2MetaType> metaTypes);

        int GetMetaTypeById(string token, string typeId, out IEDoc2MetaType metaType);

        int CreateMetaType(string token, string typeBaseId, string typeName, string typeCode, int metaRange, string typeRemark, out string typeId);

        int ChangeMetaType(string token, string typeId, string typeBaseId, string typeName, string typeCode, int metaRange, string typeRemark);

        int DeleteMetaType(string token, string typeId);

        int DeleteMetaDataByTypeId(string token, string typeId);

        int GetMetaAttrType(out List<IEDoc2MetaAttrType> attrTypes);

        int GetMetaAttrById(string token, int attrId, out IEDoc2MetaAttr metaAttr);

        int GetMetaAttrByTypeId(string token, string typeId, out List<IEDoc2MetaAttr> metaAttrs);

        int CreateMetaAttr(string token, string typeId, string attrName, string attrType, string attrCode, int parentAttr, int attrSortOrder, bool mandatory, string attrDefaultValue, string attrConfig, string attrRemark, int attrAccess, out int attrId);

        int ChangeMetaAttr(string token, int attrId, string typeId, string attrName, string attrType, string attrCode, int parentAttr, int attrSortOrder, bool mandatory, string attrDefaultValue, string attrConfig, string attrRemark, int attrAccess);

        int DeleteMetaAttr(string token, int attrId);

        int IsReferenceMetaAttr(string token, int attrId, out bool isReference);

        int GetMetaTypeAllPerms(string token, string typeId, out List<IEDoc2MetaTypePerm> perms);

        int SetMetaTypePerms(string token, string typeId, List<IEDoc2MetaTypePerm> addPerms, List<IEDoc2MetaTypePerm> updatePerms, List<IEDoc2MetaTypePerm> deletePerms);

        int GetMetaAttrAllPerms(string token, string attrId, out List<IEDoc2MetaAttrPerm> perms);

        int SetMetaAttrPerms(string token, List<IEDoc2MetaAttrPerm> addPerms, List<IEDoc2MetaAttrPerm> updatePerms, List<IEDoc2MetaAttrPerm> deletePerms);

        int GetCurrentUserMetaTypePerm(string token, string typeId, out int permData);

        int GetCurrentUserMetaTypeAttrPerm(string token, string typeId, out int permData);

        int GetCurrentUserMetaAttrPerm(string token, int attrId, out int permData);

        void SaveSearchData(int userId, string keyWord);

        void DelSearchData(string userId);

        int GetMetaFolderListByTypeId(string typeId, string objType, int pageNum, int pageSize, string sortField, bool desc, out int totalCount, out List<IEDoc2MetaObjType> metaObjTypes);

        int InsertEntityMetaMap(string token, string id, int entityType, int entityId, string metaTypeId, string metaRecordId, int metaStrategy);

        int UpdateEntityMetaMapById(string token, string id, EDoc2Entitymetamap metaMap);

        int GetEntityMetaMapById(string token, string id, ref EDoc2Entitymetamap metaMap);

        int DeleteEntityMetaMapById(string token, string id);

        int GetEntityMetaMapByentityIdAndType(string token, string entityId, string entityType, int metaStrategy, out List<EDoc2Entitymetamap> metaMaps);

        int GetEntityMetaMapByentityIdAndType(string entityId, string entityType, int metaStrategy, int fileVerId, out List<EDoc2Entitymetamap> metaMaps);

        int InsertEntityMetaMap(string token, string id, int entityType, int entityId, string metaTypeId, string metaRecordId, int metaStrategy, int fileVerId);

        int GetEntityMetaMapByByCondition(string token, string entityId, string entityType, string typeId, string metaStrategy, ref List<EDoc2Entitymetamap> metaMaps);

        int GetEntityMetaMapByTypeId(string token, string typeId, ref List<EDoc2Entitymetamap> metaMaps);

        int DeleteFileMetaDataInfo(string token, int entityId, int entityType, string typeId);

        int MetaFileNotifyMessageEx(string token, int fileId, EDoc2NotifyEvent notifyEvent, string oldValue, string newValue, string remark);

        int MetaFolderNotifyMessageEx(string token, int folderId, EDoc2NotifyEvent notifyEvent, string oldValue, string newValue, string remark);
    }
}
