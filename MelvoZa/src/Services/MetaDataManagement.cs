using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.MetaData;
using MelvoZa.Package.Log;

namespace MelvoZa.Services
{
    /// <summary>
    /// Metadata types and their attributes, the members' permissions on them, the links of folders and files to
    /// metadata records, and the bindings of types to objects.
    /// </summary>
    public class MetaDataManagement : EDoc2ServiceBase, IMetaDataManagement, IBaseManagement
    {
        public const string ComplexAttrType = "C0613A11-E963-4543-8F6B-F48B4454DA80";
        public const string NumberAttrType = "C0613A11-E963-4543-8F6B-F48B4454DA82";
        public const string DateAttrType = "C0613A11-E963-4543-8F6B-F48B4454DA83";
        public const string BoolAttrType = "C0613A11-E963-4543-8F6B-F48B4454DA87";
        public const string FileAttrType = "C0613A11-E963-4543-8F6B-F48B4454DA88";
        public const string FolderAttrType = "C0613A11-E963-4543-8F6B-F48B4454DA89";

        /// <summary>
        /// The kinds of attribute (the ids the type forms name); AttrTypeAssembly is the control that edits it.
        /// </summary>
        public static readonly List<IEDoc2MetaAttrType> AttrTypes = new List<IEDoc2MetaAttrType>
        {
            new IEDoc2MetaAttrType { AttrTypeId = "C0613A11-E963-4543-8F6B-F48B4454DA81", AttrTypeName = "Text", AttrTypeAssembly = "edoc2TextBox", AttrTypeSortOrder = 1 },
            new IEDoc2MetaAttrType { AttrTypeId = NumberAttrType, AttrTypeName = "Number", AttrTypeAssembly = "edoc2NumberBox", AttrTypeSortOrder = 2 },
            new IEDoc2MetaAttrType { AttrTypeId = DateAttrType, AttrTypeName = "Date", AttrTypeAssembly = "edoc2Date", AttrTypeSortOrder = 3 },
            new IEDoc2MetaAttrType { AttrTypeId = "C0613A11-E963-4543-8F6B-F48B4454DA85", AttrTypeName = "Option", AttrTypeAssembly = "option", AttrTypeSortOrder = 4 },
            new IEDoc2MetaAttrType { AttrTypeId = "C0613A11-E963-4543-8F6B-F48B4454DA86", AttrTypeName = "Member", AttrTypeAssembly = "member", AttrTypeSortOrder = 5 },
            new IEDoc2MetaAttrType { AttrTypeId = BoolAttrType, AttrTypeName = "Boolean", AttrTypeAssembly = "bool", AttrTypeSortOrder = 6 },
            new IEDoc2MetaAttrType { AttrTypeId = FileAttrType, AttrTypeName = "File", AttrTypeAssembly = "file", AttrTypeSortOrder = 7 },
            new IEDoc2MetaAttrType { AttrTypeId = FolderAttrType, AttrTypeName = "Folder", AttrTypeAssembly = "folder", AttrTypeSortOrder = 8 },
            new IEDoc2MetaAttrType { AttrTypeId = ComplexAttrType, AttrTypeName = "Complex", AttrTypeAssembly = "complex", AttrTypeSortOrder = 9 }
        };

        private const int Success = (int)EDocErrorCode.Success;
        private const int Unsuccessful = (int)EDocErrorCode.Unsuccessful;
        private const int PermNone = 1;
        private const int PermEdit = 4;

        private DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        /// <summary>
        /// Copies the properties of the same name from an entity to a new object of type T.
        /// </summary>
        public static T Copy<T>(object source) where T : new()
        {
            var target = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                var sourceProperty = source.GetType().GetProperty(property.Name);
                if (sourceProperty != null && sourceProperty.PropertyType == property.PropertyType)
                {
                    property.SetValue(target, sourceProperty.GetValue(source));
                }
            }
            return target;
        }

        public int IsExistsMetaType(string token, string typeId, out bool isExist)
        {
            isExist = Data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeId == typeId) > 0;
            return Success;
        }

        /// <summary>
        /// The types of the range (MetaRange.All: every type), with the current user's permissions.
        /// </summary>
        public int GetAllMetaType(string token, out List<IEDoc2MetaType> metaTypes, int metaRange)
        {
            metaTypes = Data.DmsMetaTypeDataProvider.Select()
                .Where(t => metaRange == (int)MetaRange.All || (t.MetaRange & metaRange) != 0)
                .OrderBy(t => t.TypeName).Select(t => ToMetaType(token, t)).ToList();
            return Success;
        }

        public int GetAllMetaType(string token, ref List<IEDoc2MetaType> metaTypes)
        {
            return GetAllMetaType(token, out metaTypes, (int)MetaRange.All);
        }

        public int GetMetaTypeById(string token, string typeId, out IEDoc2MetaType metaType)
        {
            DmsMetaTypeDataEntity entity = Data.DmsMetaTypeDataProvider.SelectByPrimaryKeys(typeId ?? string.Empty);
            metaType = entity == null ? null : ToMetaType(token, entity);
            return entity == null ? Unsuccessful : Success;
        }

        /// <summary>
        /// A new type, numbered after the others (type ids are numbers: attribute paths such as "12-3" join them with
        /// '-'); its name must be given and not be another type's. The base type, when given, must exist.
        /// </summary>
        public int CreateMetaType(string token, string typeBaseId, string typeName, string typeCode, int metaRange, string typeRemark, out string typeId)
        {
            typeId = string.Empty;
            int result = CheckMetaType(null, typeBaseId, typeName);
            if (result != Success)
            {
                return result;
            }
            typeId = (Data.DmsMetaTypeDataProvider.Select().Select(t => int.TryParse(t.TypeId, out int id) ? id : 0).DefaultIfEmpty(0).Max() + 1).ToString();
            Data.DmsMetaTypeDataProvider.Insert(new DmsMetaTypeDataEntity
            {
                TypeId = typeId,
                TypeBaseId = string.IsNullOrEmpty(typeBaseId) ? "0" : typeBaseId,
                TypeName = typeName.Trim(),
                TypeCode = typeCode ?? string.Empty,
                MetaRange = metaRange,
                TypeRemark = typeRemark ?? string.Empty
            });
            return Success;
        }

        public int ChangeMetaType(string token, string typeId, string typeBaseId, string typeName, string typeCode, int metaRange, string typeRemark)
        {
            DmsMetaTypeDataEntity entity = Data.DmsMetaTypeDataProvider.SelectByPrimaryKeys(typeId ?? string.Empty);
            int result = entity == null ? Unsuccessful : CheckMetaType(typeId, typeBaseId, typeName);
            if (result != Success)
            {
                return result;
            }
            entity.TypeBaseId = string.IsNullOrEmpty(typeBaseId) ? "0" : typeBaseId;
            entity.TypeName = typeName.Trim();
            entity.TypeCode = typeCode ?? string.Empty;
            entity.MetaRange = metaRange;
            entity.TypeRemark = typeRemark ?? string.Empty;
            Data.DmsMetaTypeDataProvider.Update(entity);
            return Success;
        }

        private int CheckMetaType(string typeId, string typeBaseId, string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
            {
                return Unsuccessful;
            }
            string name = typeName.Trim();
            if (Data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeName == name && t.TypeId != typeId) > 0)
            {
                return Unsuccessful;
            }
            if (!string.IsNullOrEmpty(typeBaseId) && typeBaseId != "0" && (typeBaseId == typeId || Data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeId == typeBaseId) == 0))
            {
                return Unsuccessful;
            }
            return Success;
        }

        /// <summary>
        /// Deletes a type that no other type inherits from, with its attributes, permissions, values and bindings.
        /// </summary>
        public int DeleteMetaType(string token, string typeId)
        {
            if (Data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeBaseId == typeId) > 0)
            {
                return Unsuccessful;
            }
            int result = DeleteMetaDataByTypeId(token, typeId);
            foreach (var attr in Data.DmsMetaAttrDataProvider.Query(a => a.TypeId == typeId))
            {
                DeleteMetaAttr(token, attr.AttrId);
            }
            foreach (var perm in Data.DmsMetaPermDataProvider.Query(p => p.TypeId == typeId))
            {
                Data.DmsMetaPermDataProvider.Delete(perm);
            }
            return result == Success && Data.DmsMetaTypeDataProvider.DeleteByPrimaryKeys(typeId ?? string.Empty) == 1 ? Success : Unsuccessful;
        }

        /// <summary>
        /// Removes the type from every folder and file: its bindings, links and values.
        /// </summary>
        public int DeleteMetaDataByTypeId(string token, string typeId)
        {
            foreach (var objType in Data.DmsMetaObjTypeDataProvider.Query(o => o.TypeId == typeId))
            {
                Data.DmsMetaObjTypeDataProvider.Delete(objType);
            }
            foreach (var map in Data.DmsEntityMetaMapDataProvider.Query(m => m.metaTypeId == typeId))
            {
                Data.DmsEntityMetaMapDataProvider.Delete(map);
            }
            foreach (var value in Data.DmsMetaValueDataProvider.Query(v => v.TypeId == typeId))
            {
                Data.DmsMetaValueDataProvider.Delete(value);
            }
            return Success;
        }

        public int GetMetaAttrType(out List<IEDoc2MetaAttrType> attrTypes)
        {
            attrTypes = AttrTypes.ToList();
            return Success;
        }

        public int GetMetaAttrById(string token, int attrId, out IEDoc2MetaAttr metaAttr)
        {
            DmsMetaAttrDataEntity entity = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attrId);
            metaAttr = entity == null ? null : ToMetaAttr(token, entity);
            return entity == null ? Unsuccessful : Success;
        }

        /// <summary>
        /// The attributes of the type itself, in their order.
        /// </summary>
        public int GetMetaAttrByTypeId(string token, string typeId, out List<IEDoc2MetaAttr> metaAttrs)
        {
            metaAttrs = Data.DmsMetaAttrDataProvider.Query(a => a.TypeId == typeId).OrderBy(a => a.AttrSortOrder).ThenBy(a => a.AttrId)
                .Select(a => ToMetaAttr(token, a)).ToList();
            return Success;
        }

        /// <summary>
        /// The attributes of the type and of the types it inherits from.
        /// </summary>
        public int GetAllMetaAttrByTypeId(string token, string typeId, out List<IEDoc2MetaAttr> metaAttrs)
        {
            metaAttrs = new List<IEDoc2MetaAttr>();
            var seen = new HashSet<string>();
            while (!string.IsNullOrEmpty(typeId) && typeId != "0" && seen.Add(typeId))
            {
                GetMetaAttrByTypeId(token, typeId, out List<IEDoc2MetaAttr> attrs);
                metaAttrs.AddRange(attrs);
                typeId = Data.DmsMetaTypeDataProvider.SelectByPrimaryKeys(typeId)?.TypeBaseId;
            }
            return Success;
        }

        /// <summary>
        /// A new attribute of an existing type: its name must be given and not be another attribute's of the type,
        /// and its kind one of AttrTypes.
        /// </summary>
        public int CreateMetaAttr(string token, string typeId, string attrName, string attrType, string attrCode, int parentAttr, int attrSortOrder, bool mandatory, string attrDefaultValue, string attrConfig, string attrRemark, int attrAccess, out int attrId)
        {
            attrId = -1;
            var entity = new DmsMetaAttrDataEntity();
            int result = SetMetaAttr(entity, typeId, attrName, attrType, attrCode, parentAttr, attrSortOrder, mandatory, attrDefaultValue, attrConfig, attrRemark, attrAccess);
            if (result == Success)
            {
                attrId = Convert.ToInt32(Data.DmsMetaAttrDataProvider.Insert(entity));
            }
            return result;
        }

        public int ChangeMetaAttr(string token, int attrId, string typeId, string attrName, string attrType, string attrCode, int parentAttr, int attrSortOrder, bool mandatory, string attrDefaultValue, string attrConfig, string attrRemark, int attrAccess)
        {
            DmsMetaAttrDataEntity entity = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attrId);
            int result = entity == null ? Unsuccessful : SetMetaAttr(entity, typeId, attrName, attrType, attrCode, parentAttr, attrSortOrder, mandatory, attrDefaultValue, attrConfig, attrRemark, attrAccess);
            if (result == Success)
            {
                Data.DmsMetaAttrDataProvider.Update(entity);
            }
            return result;
        }

        private int SetMetaAttr(DmsMetaAttrDataEntity entity, string typeId, string attrName, string attrType, string attrCode, int parentAttr, int attrSortOrder, bool mandatory, string attrDefaultValue, string attrConfig, string attrRemark, int attrAccess)
        {
            string name = (attrName ?? string.Empty).Trim();
            if (name.Length == 0 || AttrTypes.All(t => t.AttrTypeId != attrType)
                || Data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeId == typeId) == 0
                || Data.DmsMetaAttrDataProvider.QueryCount(a => a.TypeId == typeId && a.AttrName == name && a.AttrId != entity.AttrId) > 0)
            {
                return Unsuccessful;
            }
            entity.TypeId = typeId;
            entity.AttrName = name;
            entity.AttrType = attrType;
            entity.AttrCode = attrCode ?? string.Empty;
            entity.ParentAttr = parentAttr;
            entity.AttrSortOrder = attrSortOrder;
            entity.AttrMandatory = mandatory;
            entity.AttrDefaultValue = attrDefaultValue ?? string.Empty;
            entity.AttrConfig = attrConfig ?? string.Empty;
            entity.AttrRemark = attrRemark ?? string.Empty;
            entity.AttrAccess = attrAccess;
            return Success;
        }

        public int DeleteMetaAttr(string token, int attrId)
        {
            string id = attrId.ToString();
            foreach (var perm in Data.DmsMetaPermDataProvider.Query(p => p.AttrId == id))
            {
                Data.DmsMetaPermDataProvider.Delete(perm);
            }
            foreach (var value in Data.DmsMetaValueDataProvider.Query(v => v.AttrId == attrId))
            {
                Data.DmsMetaValueDataProvider.Delete(value);
            }
            return Data.DmsMetaAttrDataProvider.DeleteByPrimaryKeys(attrId) == 1 ? Success : Unsuccessful;
        }

        /// <summary>
        /// Whether a folder or file holds a value of the attribute.
        /// </summary>
        public int IsReferenceMetaAttr(string token, int attrId, out bool isReference)
        {
            isReference = Data.DmsMetaValueDataProvider.QueryCount(v => v.AttrId == attrId) > 0;
            return Success;
        }

        public int GetMetaTypeAllPerms(string token, string typeId, out List<IEDoc2MetaTypePerm> perms)
        {
            perms = Data.DmsMetaPermDataProvider.Query(p => p.TypeId == typeId && (p.AttrId == null || p.AttrId == ""))
                .Select(p =>
                {
                    var perm = Copy<IEDoc2MetaTypePerm>(p);
                    perm.MemberName = MemberName(p.MemberType, p.MemberId);
                    return perm;
                }).ToList();
            return Success;
        }

        public int SetMetaTypePerms(string token, string typeId, List<IEDoc2MetaTypePerm> addPerms, List<IEDoc2MetaTypePerm> updatePerms, List<IEDoc2MetaTypePerm> deletePerms)
        {
            return SetPerms(typeId, string.Empty, addPerms.Cast<object>(), updatePerms.Cast<object>(), deletePerms.Cast<object>());
        }

        /// <summary>
        /// The permissions of the attribute, then those it inherits from its parent attributes (IsExtend).
        /// </summary>
        public int GetMetaAttrAllPerms(string token, string attrId, out List<IEDoc2MetaAttrPerm> perms)
        {
            perms = new List<IEDoc2MetaAttrPerm>();
            int.TryParse(attrId, out int id);
            var seen = new HashSet<int>();
            for (var attr = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(id); attr != null && seen.Add(attr.AttrId); attr = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attr.ParentAttr))
            {
                string key = attr.AttrId.ToString();
                bool extend = attr.AttrId != id;
                perms.AddRange(Data.DmsMetaPermDataProvider.Query(p => p.AttrId == key).Select(p =>
                {
                    var perm = Copy<IEDoc2MetaAttrPerm>(p);
                    perm.MemberName = MemberName(p.MemberType, p.MemberId);
                    perm.IsExtend = extend;
                    return perm;
                }));
            }
            return Success;
        }

        public int SetMetaAttrPerms(string token, List<IEDoc2MetaAttrPerm> addPerms, List<IEDoc2MetaAttrPerm> updatePerms, List<IEDoc2MetaAttrPerm> deletePerms)
        {
            string attrId = addPerms.Concat(updatePerms).Concat(deletePerms).Select(p => p.AttrId).FirstOrDefault();
            int.TryParse(attrId, out int id);
            DmsMetaAttrDataEntity attr = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(id);
            return SetPerms(attr?.TypeId, attrId, addPerms.Cast<object>(), updatePerms.Cast<object>(), deletePerms.Cast<object>());
        }

        private int SetPerms(string typeId, string attrId, IEnumerable<object> addPerms, IEnumerable<object> updatePerms, IEnumerable<object> deletePerms)
        {
            foreach (var perm in addPerms.Concat(updatePerms).Select(p => Copy<DmsMetaPermDataEntity>(p)))
            {
                perm.PermId = Data.DmsMetaPermDataProvider.SelectByPrimaryKeys(perm.PermId ?? string.Empty) == null ? Guid.NewGuid().ToString() : perm.PermId;
                perm.TypeId = typeId;
                perm.AttrId = attrId;
                var existing = Data.DmsMetaPermDataProvider.SelectFirstOrDefault(p => p.TypeId == typeId && p.AttrId == attrId && p.MemberType == perm.MemberType && p.MemberId == perm.MemberId);
                if (existing != null)
                {
                    Data.DmsMetaPermDataProvider.Delete(existing);
                }
                Data.DmsMetaPermDataProvider.Insert(perm);
            }
            foreach (var perm in deletePerms.Select(p => Copy<DmsMetaPermDataEntity>(p)))
            {
                Data.DmsMetaPermDataProvider.DeleteByPrimaryKeys(perm.PermId ?? string.Empty);
            }
            return Success;
        }

        public int GetCurrentUserMetaTypePerm(string token, string typeId, out int permData)
        {
            return CurrentUserPerm(token, typeId, string.Empty, out permData);
        }

        /// <summary>
        /// The highest permission the current user has on an attribute of the type.
        /// </summary>
        public int GetCurrentUserMetaTypeAttrPerm(string token, string typeId, out int permData)
        {
            permData = PermNone;
            int result = GetAllMetaAttrByTypeId(token, typeId, out List<IEDoc2MetaAttr> attrs);
            foreach (var attr in attrs)
            {
                result = GetCurrentUserMetaAttrPerm(token, attr.AttrId, out int attrPerm);
                permData = Math.Max(permData, attrPerm);
            }
            return result;
        }

        /// <summary>
        /// The current user's permission on an attribute: its own, else its parent's, else its type's.
        /// </summary>
        public int GetCurrentUserMetaAttrPerm(string token, int attrId, out int permData)
        {
            permData = PermNone;
            var seen = new HashSet<int>();
            for (var attr = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attrId); attr != null && seen.Add(attr.AttrId); attr = Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attr.ParentAttr))
            {
                string key = attr.AttrId.ToString();
                if (Data.DmsMetaPermDataProvider.QueryCount(p => p.AttrId == key) > 0)
                {
                    return CurrentUserPerm(token, attr.TypeId, key, out permData);
                }
                if (Data.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attr.ParentAttr) == null)
                {
                    return CurrentUserPerm(token, attr.TypeId, string.Empty, out permData);
                }
            }
            return Unsuccessful;
        }

        /// <summary>
        /// The administrator may edit everything, and so may everyone where no permission is set; else the highest
        /// permission set for the user (MemberType 1).
        /// </summary>
        private int CurrentUserPerm(string token, string typeId, string attrId, out int permData)
        {
            permData = PermNone;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user, true);
            if (result != Success || user == null)
            {
                return result == Success ? Unsuccessful : result;
            }
            var perms = Data.DmsMetaPermDataProvider.Query(p => p.TypeId == typeId && (p.AttrId ?? "") == attrId);
            if (user.Role == UserRole.SystemAdministrator || perms.Count == 0)
            {
                permData = PermEdit;
                return Success;
            }
            permData = perms.Where(p => p.MemberType == 1 && p.MemberId == user.IdentityId).Select(p => p.PermData).DefaultIfEmpty(PermNone).Max();
            return Success;
        }

        private string MemberName(int memberType, int memberId)
        {
            return memberType == 1 ? _instance.OrgnizationManagement.GetUserBasicInfo(memberId)?.Name : null;
        }

        public void SaveSearchData(int userId, string keyWord)
        {
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                Data.DmsMetaSearchDataProvider.Insert(new DmsMetaSearchDataEntity { UserId = userId, KeyWord = keyWord.Trim(), SearchTime = DateTime.Now });
                _instance.SearchManagement.IndexHotWord(userId, keyWord.Trim(), Data.DmsMetaSearchDataProvider.QueryCount(s => s.UserId == userId && s.KeyWord == keyWord.Trim()));
            }
        }

        /// <summary>
        /// Forgets the words the user (by number) searched for.
        /// </summary>
        public void DelSearchData(string userId)
        {
            int id = Convert.ToInt32(userId);
            foreach (DmsMetaSearchDataEntity search in Data.DmsMetaSearchDataProvider.Query(s => s.UserId == id))
            {
                _instance.SearchManagement.DeleteHotWord(id, search.KeyWord);
                Data.DmsMetaSearchDataProvider.Delete(search);
            }
        }

        /// <summary>
        /// A page (pageNum from 0) of the bindings of the type, of one object type when objType is given.
        /// </summary>
        public int GetMetaFolderListByTypeId(string typeId, string objType, int pageNum, int pageSize, string sortField, bool desc, out int totalCount, out List<IEDoc2MetaObjType> metaObjTypes)
        {
            int.TryParse(objType, out int kind);
            var bindings = Data.DmsMetaObjTypeDataProvider.Query(o => o.TypeId == typeId && o.IsDel == 0 && (kind == 0 || o.ObjType == kind));
            var ordered = sortField == "obj_type" ? bindings.OrderBy(o => o.ObjType) : bindings.OrderBy(o => o.ObjId);
            IEnumerable<DmsMetaObjTypeDataEntity> sorted = desc ? ordered.Reverse() : ordered;
            totalCount = bindings.Count;
            metaObjTypes = sorted.Skip(Math.Max(pageNum, 0) * pageSize).Take(pageSize).Select(o => (IEDoc2MetaObjType)Copy<EDoc2MetaObjType>(o)).ToList();
            return Success;
        }

        public int InsertEntityMetaMap(string token, string id, int entityType, int entityId, string metaTypeId, string metaRecordId, int metaStrategy)
        {
            if (Data.DmsMetaTypeDataProvider.QueryCount(t => t.TypeId == metaTypeId) == 0)
            {
                return Unsuccessful;
            }
            Data.DmsEntityMetaMapDataProvider.Insert(new DmsEntityMetaMapDataEntity
            {
                id = id,
                entityType = entityType,
                entityId = entityId,
                metaTypeId = metaTypeId,
                metaRecordId = metaRecordId ?? string.Empty,
                metaStrategy = metaStrategy
            });
            return Success;
        }

        public int UpdateEntityMetaMapById(string token, string id, EDoc2Entitymetamap metaMap)
        {
            DmsEntityMetaMapDataEntity entity = Data.DmsEntityMetaMapDataProvider.SelectByPrimaryKeys(id ?? string.Empty);
            if (entity == null)
            {
                return Unsuccessful;
            }
            entity.entityType = metaMap.entityType;
            entity.entityId = metaMap.entityId;
            entity.metaTypeId = metaMap.metaTypeId;
            entity.metaRecordId = metaMap.metaRecordId ?? string.Empty;
            entity.metaStrategy = metaMap.metaStrategy;
            Data.DmsEntityMetaMapDataProvider.Update(entity);
            return Success;
        }

        /// <summary>
        /// The link of the id; null when there is none.
        /// </summary>
        public int GetEntityMetaMapById(string token, string id, ref EDoc2Entitymetamap metaMap)
        {
            DmsEntityMetaMapDataEntity entity = Data.DmsEntityMetaMapDataProvider.SelectByPrimaryKeys(id ?? string.Empty);
            metaMap = entity == null ? null : Copy<EDoc2Entitymetamap>(entity);
            return Success;
        }

        public int DeleteEntityMetaMapById(string token, string id)
        {
            return Data.DmsEntityMetaMapDataProvider.DeleteByPrimaryKeys(id ?? string.Empty) == 1 ? Success : Unsuccessful;
        }

        public int GetEntityMetaMapByentityIdAndType(string token, string entityId, string entityType, int metaStrategy, out List<EDoc2Entitymetamap> metaMaps)
        {
            metaMaps = QueryMaps(entityId, entityType, null, metaStrategy.ToString());
            return Success;
        }

        /// <summary>
        /// The maps of an entity; the maps are kept per entity, so those of each of its versions are the same.
        /// </summary>
        public int GetEntityMetaMapByentityIdAndType(string entityId, string entityType, int metaStrategy, int fileVerId, out List<EDoc2Entitymetamap> metaMaps)
        {
            return GetEntityMetaMapByentityIdAndType(null, entityId, entityType, metaStrategy, out metaMaps);
        }

        public int InsertEntityMetaMap(string token, string id, int entityType, int entityId, string metaTypeId, string metaRecordId, int metaStrategy, int fileVerId)
        {
            return InsertEntityMetaMap(token, id, entityType, entityId, metaTypeId, metaRecordId, metaStrategy);
        }

        public int GetEntityMetaMapByTypeIdAndEntityId(string token, string entityId, string entityType, string typeId, out List<EDoc2Entitymetamap> metaMaps)
        {
            metaMaps = QueryMaps(entityId, entityType, typeId, null);
            return Success;
        }

        public int GetEntityMetaMapByByCondition(string token, string entityId, string entityType, string typeId, string metaStrategy, ref List<EDoc2Entitymetamap> metaMaps)
        {
            metaMaps = QueryMaps(entityId, entityType, typeId, metaStrategy);
            return Success;
        }

        public int GetEntityMetaMapByTypeId(string token, string typeId, ref List<EDoc2Entitymetamap> metaMaps)
        {
            metaMaps = QueryMaps(null, null, typeId, null);
            return Success;
        }

        /// <summary>
        /// The links that match every condition given (null: any).
        /// </summary>
        private List<EDoc2Entitymetamap> QueryMaps(string entityId, string entityType, string typeId, string metaStrategy)
        {
            int? id = int.TryParse(entityId, out int i) ? i : (int?)null;
            int? type = int.TryParse(entityType, out int t) ? t : (int?)null;
            int? strategy = int.TryParse(metaStrategy, out int s) ? s : (int?)null;
            return Data.DmsEntityMetaMapDataProvider.Select()
                .Where(m => (entityId == null || m.entityId == id) && (entityType == null || m.entityType == type)
                    && (typeId == null || m.metaTypeId == typeId) && (metaStrategy == null || m.metaStrategy == strategy))
                .OrderBy(m => m.metaTypeId).Select(m => Copy<EDoc2Entitymetamap>(m)).ToList();
        }

        /// <summary>
        /// Removes a type from a folder (entityType 1) or file (2): its links with their records and its bindings
        /// with their values.
        /// </summary>
        public int DeleteFileMetaDataInfo(string token, int entityId, int entityType, string typeId)
        {
            foreach (var map in Data.DmsEntityMetaMapDataProvider.Query(m => m.entityId == entityId && m.entityType == entityType && m.metaTypeId == typeId))
            {
                foreach (var value in Data.DmsMetaValueDataProvider.Query(v => v.RecordId == map.metaRecordId && v.TypeId == typeId))
                {
                    Data.DmsMetaValueDataProvider.Delete(value);
                }
                Data.DmsEntityMetaMapDataProvider.Delete(map);
            }
            if (entityType == 2)
            {
                _instance.EDoc2FileManagement.fileMetadataMaintenance(token, entityId, false);
            }
            return Success;
        }

        public int MetaFileNotifyMessageEx(string token, int fileId, EDoc2NotifyEvent notifyEvent, string oldValue, string newValue, string remark)
        {
            LogManager.Info("Metadata", string.Format("{0} file {1}: {2}", notifyEvent, fileId, newValue));
            return Success;
        }

        public int MetaFolderNotifyMessageEx(string token, int folderId, EDoc2NotifyEvent notifyEvent, string oldValue, string newValue, string remark)
        {
            LogManager.Info("Metadata", string.Format("{0} folder {1}: {2}", notifyEvent, folderId, newValue));
            return Success;
        }

        private IEDoc2MetaType ToMetaType(string token, DmsMetaTypeDataEntity entity)
        {
            var metaType = Copy<IEDoc2MetaType>(entity);
            CurrentUserPerm(token, entity.TypeId, string.Empty, out int permData);
            metaType.PermData = permData;
            GetCurrentUserMetaTypeAttrPerm(token, entity.TypeId, out int attrPermData);
            metaType.AttrPermData = attrPermData;
            return metaType;
        }

        private IEDoc2MetaAttr ToMetaAttr(string token, DmsMetaAttrDataEntity entity)
        {
            var metaAttr = Copy<IEDoc2MetaAttr>(entity);
            GetCurrentUserMetaAttrPerm(token, entity.AttrId, out int permData);
            metaAttr.PermData = permData;
            return metaAttr;
        }
    }
}
