/*
 * Reads and changes metadata for files, file versions and folders through the document and
 * metadata managers on WebsiteUtility.Instance, and reports file version strategies. Each public
 * action hands its work to a private helper. On the metadata paths a file id is swapped for its
 * latest version (FileLastVerId) before metadata is read or written. To write, the helpers first
 * turn a comma-separated string of type ids into a list of metadata object types. The file path
 * then checks the file out, creates or updates its metadata and checks it back in, while the
 * folder path creates or updates directly. Helpers return an int code: 0 means success, and -1 is
 * the default when no branch runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;
using MelvoZa.MetaData;
using MelvoZa.WebApiServer.Areas.Api.Models.Meta;
using MelvoZa.Website;
using Microsoft.AspNetCore.Mvc;
using EDocMetaType = MelvoZa.WebApiServer.Areas.Api.Models.Meta.EDocMetaType;
using IEDoc2MetaType = MelvoZa.MetaData.IEDoc2MetaType;
using IEDoc2MetaValue = MelvoZa.MetaData.IEDoc2MetaValue;
using IVersionStrategy = MelvoZa.Document.IVersionStrategy;
using MetaRange = MelvoZa.WebApiServer.Areas.Api.Models.Meta.MetaRange;
using VersionStrategy = MelvoZa.Document.VersionStrategy;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Meta
{
    public partial class MetaReadController : Controller
    {
        /// <summary>
        /// 获取对象的元数据类型信息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <param name="metaTypeIds"></param>
        /// <param name="metaRange"></param>
        /// <returns></returns>
        public EDocMetaObjTypeInfo GetEDocMetaObjTypeInfo(string token, int objId, ObjectType objType, string metaTypeIds, MetaRange metaRange)
        {
            // Thin wrapper; all of the file/version/folder dispatch and the join with the type
            // catalogue happen in GetMetaTypeInfo.
            return GetMetaTypeInfo(token,  objId,  objType,  metaTypeIds,  metaRange);
        }

        /// <summary>
        /// 更新元数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <param name="metaRange"></param>
        /// <param name="typeIds"></param>
        /// <returns></returns>
        [HttpGet]
        public Dictionary<string,object> UpdateMetaData(string token, int objId, ObjectType objType, MetaRange metaRange,
            string typeIds)
        {
            // The -1 initial values are what the caller sees for an object type that the private
            // overload does not handle, because that overload leaves its out values at -1 in that
            // case.
            var returnResult = new Dictionary<string, object>();
            var newObjId = -1;
            var result = -1;
            var newObjType = -1;
            // Calls the private overload; the compiler picks it because of the two out arguments.
            result = UpdateMetaData(token, objId, objType, metaRange, typeIds, out newObjId, out newObjType);
            // Every value is turned into a string, so a success on a file with latest version 57
            // comes back as {"result":"0","objId":"57","objType":"<version type as int>"}.
            returnResult["result"] = result.ToString();
            returnResult["objId"] = newObjId.ToString();
            returnResult["objType"] = newObjType.ToString();
            return returnResult;
        }

        /// <summary>
        /// 添加元数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <param name="metaRange"></param>
        /// <param name="typeIds"></param>
        /// <returns></returns>
        [HttpGet]
        public Dictionary<string, object> AddMetaData(string token, int objId, ObjectType objType, MetaRange metaRange,
            string typeIds)
        {
            var returnResult = new Dictionary<string, object>();
            var newObjId = -1;
            var result = -1;
            var newObjType = -1;
            // Same flattening as UpdateMetaData, but the private AddMetaData appends new type ids
            // to the existing ones instead of rebuilding the list from typeIds.
            result = AddMetaData(token, objId, objType, metaRange, typeIds, out newObjId, out newObjType);
            returnResult["result"] = result.ToString();
            returnResult["objId"] = newObjId.ToString();
            returnResult["objType"] = newObjType.ToString();
            return returnResult;
        }


        /// <summary>
        /// 获取文件/文件版本版本策略
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId">对象ID</param>
        /// <param name="objType">类型</param>
        /// <returns></returns>
        public VersionStrategy GetVersionStrategy(string token, int objId, ObjectType objType)
        {
            // Returns null when the object can't be resolved or objType is neither a file nor a
            // file version.
            return getVersionStrategy(token, objId, objType);
        }

        /// <summary>
        /// 获取元数据数量
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        public int GetMetadataCount(string token, int objId, ObjectType objType)
        {
            // Returns -1 when the underlying lookup reports a non-zero code; see getMetadataCount
            // for the cases that give 0.
            return getMetadataCount(token, objId, objType);
        }
        
        /// <summary>
        /// 获取元数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <param name="metaTypeIds"></param>
        /// <param name="metaRange"></param>
        /// <returns></returns>
        private EDocMetaObjTypeInfo GetMetaTypeInfo(string token, int objId, ObjectType objType, string metaTypeIds, MetaRange metaRange)
        {
            // Builds the response in two phases: it first collects the raw metadata object types
            // for the object, then joins them with the catalogue of types for metaRange so that
            // each entry gets its type name.
            var result = new EDocMetaObjTypeInfo();
            List<IEDoc2MetaObjType> metaObjTypeList = new List<IEDoc2MetaObjType>();
            // Any other objType leaves metaObjTypeList empty and objId/objType at their defaults,
            // so only the type catalogue is filled.
            switch (objType)
            {
                case ObjectType.ObjectFileVersion:
                    WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token, (int)objType, objId,
                        out metaObjTypeList);
                    result.objId = objId;
                    result.objType = (int)objType;
                    break;
                case ObjectType.ObjectFolder:
                    GetFolderMeta(token, objId, objType, out metaObjTypeList);
                    result.objId = objId;
                    result.objType = (int)objType;
                    break;
                case ObjectType.ObjectFile:
                    // A plain file has no metadata of its own here, so the file is resolved and
                    // the lookup and the reported objId/objType move to its latest version.
                    var fileInfo = GetFileInfoByFileId(token, objId);
                    if (fileInfo != null)
                    {
                        // If fileInfo is null, this branch is skipped, which leaves result.objId
                        // and result.objType at their defaults and the list empty.
                        WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token, (int)ObjectType.ObjectFileVersion, fileInfo.FileLastVerId, out metaObjTypeList);
                        result.objId = fileInfo.FileLastVerId;
                        result.objType = (int)ObjectType.ObjectFileVersion;
                    }
                    break;
                case ObjectType.ObjectFileDefmeta:
                    GetFolderMeta(token, objId, objType, out metaObjTypeList);
                    result.objId = objId;
                    result.objType = (int)objType;
                    break;
            }
            // The catalogue is loaded for every object type and becomes the join source below;
            // GetMetaTypeLst returns null when the manager reports a non-zero code.
            result.MetaValues = GetMetaTypeLst(token, metaRange);
            // Makes sure MetaObjTypes is an empty list rather than null when metaObjTypeList is
            // null and the projection below is skipped.
            if (result.MetaObjTypes == null)
            {
                result.MetaObjTypes = new List<EDocMetaObjType>();
            }

            // Type ids asked for by the caller are added as empty entries when they are not
            // already present, so the client also gets rows for types the object does not have
            // yet.
            if (!string.IsNullOrEmpty(metaTypeIds))
            {   metaObjTypeList = GetMetaObjType(objId, objType, metaTypeIds, metaObjTypeList);
            }
            
            if (metaObjTypeList != null)
            {
                // Inner join on TypeId: any object type whose TypeId is not in the metaRange
                // catalogue is dropped from the answer. ObjName comes from the catalogue entry,
                // not from the object.
                var metaObjTypeValues =
                    from m in metaObjTypeList
                    join v in result.MetaValues on m.TypeId equals v.TypeId
                    select new EDocMetaObjType()
                    {
                        ObjId = m.ObjId,
                        ObjData = m.ObjData,
                        ObjType = m.ObjType,
                        ObjName = v.TypeName,
                        TypeId = m.TypeId,
                        IsHas = m.IsHas,
                        EDocMetaValueList = Convert(m.EDoc2MetaValueList),
                    };
                // ToList runs the query now, so Convert runs here for each matched entry's value
                // list.
                result.MetaObjTypes = metaObjTypeValues.ToList();
            }
            return result;
        }
        
        /// <summary>
        /// 获取文件夹的元数据类型及值。
        /// </summary>
        /// <param name="token"></param>
        /// <param name="folderId"></param>
        /// <param name="objType"></param>
        /// <param name="metaObjTypeList">元数据类型及值表。</param>
        /// <returns></returns>
        
        private int GetFolderMeta(string token, int folderId, ObjectType objType,  out List<IEDoc2MetaObjType> metaObjTypeList)
        {
            // The out list starts empty, so callers get an empty list rather than null when the
            // folder is not found.
            IEDoc2Folder fd = null;
            metaObjTypeList = new List<IEDoc2MetaObjType>();
            // The returned code is the folder lookup's, not the code of the metadata read below;
            // getMetadataCount relies on it to decide between a count and -1.
            var result = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out fd);
            if (fd != null)
            {
                //获取该文件夹的元数据类型及值。
                var isOut = false;
                // The list is passed by ref and filled in by the folder manager. The isOut flag is
                // passed but not read afterwards.
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(folderId, (int)objType,
                    ref metaObjTypeList, false, ref isOut);
            }
            // Callers receive 0 as long as the folder lookup succeeded, even if the metadata read
            // found nothing.
            return result;
        }
        
        /// <summary>
        /// 根据范围，查询元数据。
        /// </summary>
        /// <param name="token"></param>
        /// <param name="metaRange"></param>
        /// <returns></returns>
        private IList<EDocMetaType> GetMetaTypeLst(string token, MetaRange metaRange)
        {
            // Loads every metadata type for the given range; the enum is passed to the manager as
            // its int value.
            List<IEDoc2MetaType> metaTypeArray;
            var result = WebsiteUtility.Instance.MetaDataManagement.GetAllMetaType(token, out metaTypeArray,(int)metaRange);
            // Projects each manager type onto the API model field by field, so the result has one
            // entry per catalogue type.
            if (result == 0)
            {
                return metaTypeArray.Select(x => new EDocMetaType()
                {
                    AttrPermData = x.AttrPermData,
                    TypeCode = x.TypeCode,
                    TypeId = x.TypeId,
                    TypeBaseId = x.TypeBaseId,
                    TypeName = x.TypeName,
                    TypeRemark = x.TypeRemark,
                    MetaRange = x.MetaRange,
                    PermData = x.PermData
                }).ToList();
            }

            // Null means the catalogue could not be read; GetMetaTypeInfo joins on this value
            // directly.
            return null;
        }

        /// <summary>
        /// 将类型ID串中尚未存在的元数据类型追加到已有的元数据类型列表中
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <param name="metaObjTypeIds"></param>
        /// <param name="metaObjTypeList"></param>
        /// <returns></returns>
        private List<IEDoc2MetaObjType> GetMetaObjType(int objId, ObjectType objType, string metaObjTypeIds,
            List<IEDoc2MetaObjType> metaObjTypeList)
        {
            // When metaObjTypeList is non-null, returnResult is that same list, so the new entries
            // below are appended to the caller's list in place, not to a copy.
            var returnResult = metaObjTypeList ?? new List<IEDoc2MetaObjType>();
            if (string.IsNullOrEmpty(metaObjTypeIds))
            {
                return metaObjTypeList ?? new List<IEDoc2MetaObjType>();
            }

            // No trimming and no removal of empty parts: "1, 2" gives "1" and " 2", and "1,,2"
            // gives an empty id in the middle.
            var metaTypeIds = metaObjTypeIds.Split(',');
            var newMetaObjTypes = new List<IEDoc2MetaObjType>();
            foreach (var typeId in metaTypeIds)
            {
                // New entries only carry object id, object type and type id; ObjData and the value
                // list are left at whatever EDoc2MetaObjType defaults them to.
                newMetaObjTypes.Add(new EDoc2MetaObjType()
                {
                    ObjType = (int)objType,
                    ObjId = objId,
                    TypeId = typeId
                });
            }

            // Finds the requested ids that already exist on the object, matching TypeId strings
            // exactly, so the requested entries that match are the ones left out below.
            var equalTypes = from t in newMetaObjTypes
                join m in metaObjTypeList ?? new List<IEDoc2MetaObjType>() on t.TypeId equals m.TypeId
                select t;
            // Example: existing types {A, B} and requested "B,C" → B matches, so only C is
            // appended and the result is {A, B, C}; with no matches all requested entries are
            // appended.
            if (equalTypes.Any())
            {
                returnResult.AddRange(newMetaObjTypes.Except(equalTypes));
            }
            else
            {
                returnResult.AddRange(newMetaObjTypes);
            }

            return returnResult;
        }

        /// <summary>
        /// Maps one manager metadata value onto the API model with the same five fields as the list
        /// overload below.
        /// </summary>
        private EDocMetaValue Convert(IEDoc2MetaValue eDoc2MetaValue)
        {
            return new EDocMetaValue()
            {
                ObjId = eDoc2MetaValue.ObjId,
                ObjType = eDoc2MetaValue.ObjType,
                AttrId = eDoc2MetaValue.AttrId,
                AttrPath = eDoc2MetaValue.AttrPath,
                AttrValue = eDoc2MetaValue.AttrValue,
            };
        }

        /// <summary>
        /// Used in GetMetaTypeInfo's projection to copy each object type's value list into API
        /// models, keeping the input order.
        /// </summary>
        private List<EDocMetaValue> Convert(IEnumerable<IEDoc2MetaValue> values)
        {
            return values.Select(x => new EDocMetaValue()
            {
                ObjType = x.ObjType,
                ObjId = x.ObjId,
                AttrId = x.AttrId,
                AttrPath = x.AttrPath,
                AttrValue = x.AttrValue
            }).ToList();
        }

        /// <summary>
        /// 将内部版本策略转换为protocol的版本策略
        /// </summary>
        /// <param name="versionStrategy"></param>
        /// <returns></returns>
        private VersionStrategy Convert(IVersionStrategy versionStrategy)
        {
            // Copies nine strategy settings field by field into the protocol VersionStrategy
            // returned by GetVersionStrategy.
            return new VersionStrategy()
            {
                NeedApprove = versionStrategy.NeedApprove,
                AutoDelOldVers = versionStrategy.AutoDelOldVers,
                AutoPubNewFile = versionStrategy.AutoPubNewFile,
                OverlayStrategy = versionStrategy.OverlayStrategy,
                VerStrategyCheckOut = versionStrategy.VerStrategyCheckOut,
                MainVersionCount = versionStrategy.MainVersionCount,
                StrategyEnableMetaVer = versionStrategy.StrategyEnableMetaVer,
                SubVersionCount = versionStrategy.SubVersionCount,
                VersionType = versionStrategy.VersionType,
            };
        }
        
        /// <summary>
        /// 修改元数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <param name="metaRange"></param>
        /// <param name="typeIds"></param>
        /// <param name="newObjId"></param>
        /// <param name="newObjType"></param>
        /// <returns></returns>
        private int UpdateMetaData(string token, int objId, ObjectType objType, MetaRange metaRange, string typeIds,
            out int newObjId, out int newObjType)
        {
            // Starts at -1 so that an unhandled objType returns -1 with newObjId -1; newObjType
            // echoes the input unless the file branch changes it.
            var result = -1;
            newObjId = -1;
            newObjType = (int)objType;
            switch (objType)
            {
                case ObjectType.ObjectFileVersion:
                    IEDoc2FileVer ver;
                    result =
                        WebsiteUtility.Instance.DocumentManagement.GetFileVerById(token, objId, out ver);
                    // Metadata is read from the version itself, while the write below goes through
                    // the version's File_Id, because UpdateFileMeta works on a file and its latest
                    // version.
                    if (result == 0)
                    {
                        List<IEDoc2MetaObjType> fileMetaObjTypeList;
                        WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                            (int)ObjectType.ObjectFileVersion, ver.File_VerId, out fileMetaObjTypeList);
                        var metaObjTypeList = GetFileMetaObjType(ver.File_VerId, ObjectType.ObjectFileVersion, typeIds,
                            fileMetaObjTypeList);
                        // ObjData from existing entries is kept by GetFileMetaObjType, but every
                        // value list is sent empty; newObjId receives the version id that
                        // UpdateFileMeta reports.
                        result = UpdateFileMeta(token, ver.File_Id, metaObjTypeList, out newObjId);
                    }
                    break;
                case ObjectType.ObjectFile:
                    IEDoc2File file;
                    result = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, objId, out file);
                    // Stops on a failed or empty lookup, passing the lookup's code back as the
                    // result.
                    if (result != 0 || file == null)
                    {
                        break;
                    }
                    List<IEDoc2MetaObjType> metaObjTypeList1;
                    WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                        (int)ObjectType.ObjectFileVersion, file.FileLastVerId, out metaObjTypeList1);
                    var objTypeList = GetFileMetaObjType(file.FileLastVerId, ObjectType.ObjectFileVersion, typeIds,
                        metaObjTypeList1);
                    // The caller is told the metadata now belongs to a file version, matching the
                    // newObjId reported by UpdateFileMeta.
                    newObjType = (int)ObjectType.ObjectFileVersion;
                    result = UpdateFileMeta(token, objId, objTypeList, out newObjId);
                    break;
                case ObjectType.ObjectFolder:
                    List<IEDoc2MetaObjType> fileMetaObjTypeList1;
                    WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token, (int)ObjectType.ObjectFolder, objId,
                        out fileMetaObjTypeList1);
                    // Unlike the file branches, the folder's own id and type are used both to read
                    // and to build the list.
                    var folderTypeList = GetFileMetaObjType(objId, ObjectType.ObjectFolder, typeIds, fileMetaObjTypeList1);
                    // For folders newObjId always comes back equal to the input folder id.
                    result = UpdateFolderMeta(token, objId, folderTypeList, out newObjId);
                    break;
            }

            return result;
        }

        /// <summary>
        /// 修改文件元数据值
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileId"></param>
        /// <param name="edc2MetaObjTypes"></param>
        /// <param name="lastVerId"></param>
        /// <returns></returns>
        private int UpdateFileMeta(string token, int fileId, List<IEDoc2MetaObjType> edc2MetaObjTypes,
            out int lastVerId)
        {
            // -1 stays in the out value when the file lookup or the checkout fails.
            lastVerId = -1;
            IEDoc2File fileInfo;
            var result = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out fileInfo);
            if (result == 0)
            {
                // Checks the file out before any metadata is written; if the checkout fails the
                // method returns at once and no check-in is attempted.
                result = WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(token, fileId);
                if (result != 0)
                {
                    return result;
                }
                List<IEDoc2MetaObjType> outMetaObjTypeList;
                WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                    (int)ObjectType.ObjectFileVersion,
                    fileInfo.FileLastVerId, out outMetaObjTypeList);
                // A latest version with no metadata types yet gets them created; otherwise the
                // existing set is updated. Either call reports the resulting version id through
                // lastVerId.
                if (outMetaObjTypeList == null || outMetaObjTypeList.Count == 0)
                {
                    result = WebsiteUtility.Instance.EDoc2FileManagement.CreateSysMetaData(
                        token, edc2MetaObjTypes, fileId, ref lastVerId);
                }
                else
                {
                    result = WebsiteUtility.Instance.EDoc2FileManagement.UpdataFileMetaData(
                        token, edc2MetaObjTypes, fileId, ref lastVerId);
                }

                // Check-in runs whether or not the create or update succeeded, so the checkout
                // above is always followed by a check-in. A failed create or update keeps its code;
                // otherwise the check-in's code is what the method returns.
                var checkInResult = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(token, string.Empty, fileId);
                if (result == 0)
                {
                    result = checkInResult;
                }
            }

            return result;
        }

        private List<IEDoc2MetaObjType> GetFileMetaObjType(int objId, ObjectType objType, string metaObjTypeIds,
            List<IEDoc2MetaObjType> metaObjTypeList)
        {
            // Unlike GetMetaObjType, the result is rebuilt only from the requested ids, so
            // existing types that are not listed are not carried over; empty or null ids give an
            // empty list.
            var result = new List<IEDoc2MetaObjType>();
            if (!string.IsNullOrEmpty(metaObjTypeIds))
            {
                var metaTypeIds = metaObjTypeIds.Split(',');
                foreach (var typeId in metaTypeIds)
                {
                    // ObjData defaults to 0 for a type the object does not have yet.
                    var objData = 0;
                    if (metaObjTypeList != null && metaObjTypeList.Any())
                    {
                        // Match needs both ObjId and TypeId; example: objId 12, ids "A,B" with an
                        // existing (12, B, ObjData 5) → entries A with ObjData 0 and B with
                        // ObjData 5.
                        var itemMetaObjType = metaObjTypeList.FirstOrDefault(x => x.ObjId == objId && x.TypeId == typeId);
                        if (itemMetaObjType != null)
                        {
                            objData = itemMetaObjType.ObjData;
                        }
                    }

                    // Each entry gets a fresh empty value list, so the update sends type rows only
                    // and carries no attribute values.
                    result.Add(new EDoc2MetaObjType()
                    {
                        ObjId = objId,
                        ObjType = (int)objType,
                        TypeId = typeId,
                        ObjData = objData,
                        EDoc2MetaValueList = new List<IEDoc2MetaValue>()
                    });
                }
            }
            return result;

        }

        private int UpdateFolderMeta(string token, int folderId, List<IEDoc2MetaObjType> edc2MetaObjTypes,
            out int newFolderId)
        {
            // Folders are updated in place, so the reported id is the input id whatever the
            // outcome.
            newFolderId = folderId;
            IEDoc2Folder fdinfo;
            var result = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out fdinfo);
            if (result == 0)
            {
                List<IEDoc2MetaObjType> folderMetaObjTypeList;
                WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                    (int)ObjectType.ObjectFolder,
                    folderId, out folderMetaObjTypeList);
                // Same create-or-update choice as UpdateFileMeta: no existing types → create, else
                // update, both with the folder object type.
                if (folderMetaObjTypeList == null || folderMetaObjTypeList.Count == 0)
                {
                    result = WebsiteUtility.Instance.EDoc2FolderManagement.CreateSysMetaData(token, folderId,
                        edc2MetaObjTypes, (int)ObjectType.ObjectFolder, true);
                }
                else
                {
                    result = WebsiteUtility.Instance.EDoc2FolderManagement.UpdateFolderMeta(token, folderId,
                        edc2MetaObjTypes, (int)ObjectType.ObjectFolder, true);
                }
            }

            return result;
        }

        private int AddMetaData(string token, int objId, ObjectType objType, MetaRange metaRange, string typeIds,
            out int newObjId, out int newObjType)
        {
            // Any objType other than file, file version or folder skips both blocks and returns
            // -1.
            var result = -1;
            newObjId = -1;
            newObjType = (int)objType;
            if (objType == ObjectType.ObjectFile || objType == ObjectType.ObjectFileVersion)
            {
                var verId = 0;
                IEDoc2File fileInfo = null;
                if (objType == ObjectType.ObjectFile)
                {
                    // The reported type is set to 3 before the lookup, so it is returned even when
                    // the file lookup fails.
                    newObjType = 3;
                    result = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, objId, out fileInfo);
                    // verId stays 0 on a failed lookup, which makes the verId > 0 guard below skip
                    // the write and return the lookup's code.
                    if (result == 0)
                    {
                        verId = fileInfo.FileLastVerId;
                    }
                    
                }
                else
                {
                    IEDoc2FileVer ver;
                    // A version id is resolved to its version first and then to its owning file,
                    // which is needed for the folder's version strategy and for UpdateFileMeta.
                    result = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(token, objId, out ver);
                    if (result == 0)
                    {
                        result = WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(ver.File_VerId,
                            out fileInfo);
                        verId = ver.File_VerId;
                    }
                }

                // Only a positive version id leads to a write; otherwise result holds whichever
                // lookup code was last set.
                if (verId > 0)
                {
                    List<IEDoc2MetaObjType> outMetaObjTypeList;
                    WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                        (int)ObjectType.ObjectFileVersion,
                        verId, out outMetaObjTypeList);
                    var newMetaObjTypeList = new List<IEDoc2MetaObjType>();
                    // The version strategy comes from the file's parent folder, so all files in
                    // one folder follow the same rule.
                    if (fileInfo != null)
                    {
                        IVersionStrategy versionStrategy =
                            WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(fileInfo.ParentFolderId);
                        // With per-version metadata on, every requested id becomes a new entry for
                        // the version and existing types are not merged in; otherwise the
                        // requested ids are merged into the existing list.
                        if (versionStrategy.StrategyEnableMetaVer)
                        {
                            var metaTypeIds = typeIds.Split(',');
                            foreach (var typeId in metaTypeIds)
                            {
                                newMetaObjTypeList.Add(new EDoc2MetaObjType()
                                {
                                    ObjType = (int)ObjectType.ObjectFileVersion,
                                    ObjId = verId,
                                    TypeId = typeId
                                });
                            }
                        }
                        else
                        {
                            // Appends only requested ids that are not on the version yet (see the
                            // example in GetMetaObjType).
                            newMetaObjTypeList = GetMetaObjType(verId, ObjectType.ObjectFileVersion, typeIds,
                                outMetaObjTypeList);
                        }
                    }

                    // The write always goes through the owning file; newObjId receives the version
                    // id reported by the checkout, create/update and check-in sequence.
                    result = UpdateFileMeta(token, fileInfo.FileId, newMetaObjTypeList, out newObjId);
                }
            }

            // Folders merge requested ids into their existing types and then create or update,
            // with no checkout step.
            if (objType == ObjectType.ObjectFolder)
            {
                List<IEDoc2MetaObjType> folderMetaObjTypeList;
                WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                    (int)ObjectType.ObjectFolder,
                    objId, out folderMetaObjTypeList);
                var metaObjTypeList = GetMetaObjType(objId, objType, typeIds, folderMetaObjTypeList);
                result = UpdateFolderMeta(token, objId, metaObjTypeList, out newObjId);
            }

            return result;
        }

        /// <summary>
        /// 获取文件/文件版本版本策略
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId">对象ID</param>
        /// <param name="objType">类型</param>
        /// <returns></returns>
        private VersionStrategy getVersionStrategy(string token, int objId, ObjectType objType)
        {
            // File ids go straight to the parent folder's strategy; a missing file gives null.
            if (objType == ObjectType.ObjectFile)
            {
                WebsiteUtility.Instance.DocumentManagement.GetFileById(token, objId, out var fdinfo);
                if (fdinfo == null)
                {
                    return null;
                }
                // The strategy is read by folder id, not by file id.
                IVersionStrategy versionStrategy =
                    WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(fdinfo.ParentFolderId);
                return Convert(versionStrategy);
            }
            else if (objType == ObjectType.ObjectFileVersion)
            {
                // Version ids are resolved through the owning file to reach the same parent folder
                // strategy; a non-zero lookup code gives null.
                var result = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(token, objId, out var fileVer);
                if (result == 0)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(fileVer.File_VerId,
                        out IEDoc2File fdinfoinfo);

                    var versionStrategyVersion =
                        WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(fdinfoinfo.ParentFolderId);
                    return Convert(versionStrategyVersion);
                }
            }

            return null;
        }

        /// <summary>
        /// 获取元数据数量
        /// </summary>
        /// <param name="token"></param>
        /// <param name="objId"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        private int getMetadataCount(string token, int objId, ObjectType objType)
        {
            try
            {
                // The empty initial list is what gets counted when no branch sets it, so an
                // unknown objType gives 0.
                List<IEDoc2MetaObjType> metaObjTypeList = new List<IEDoc2MetaObjType>();
                var result = 0;
                switch (objType)
                {
                    case ObjectType.ObjectFileVersion:
                        result = WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                            (int)objType, objId, out metaObjTypeList);
                        break;
                    case ObjectType.ObjectFile:
                        var fileInfo = GetFileInfoByFileId(token, objId);
                        // If the file isn't found, result stays 0 and the list stays empty, so the
                        // count returned is 0 rather than -1.
                        if (fileInfo != null)
                        {
                            result = WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes(token,
                                (int)ObjectType.ObjectFileVersion, fileInfo.FileLastVerId, out metaObjTypeList);
                        }

                        break;
                    case ObjectType.ObjectFolder:
                        // For folders the code checked below is the folder lookup's, so an
                        // existing folder with no metadata gives 0.
                        result = GetFolderMeta(token, objId, objType, out metaObjTypeList);
                        break;
                    case ObjectType.ObjectFileDefmeta:
                        result = GetFolderMeta(token, objId, objType, out metaObjTypeList);
                        break;
                }

                // The count is the number of metadata object types, not the number of values
                // inside them.
                if (result == 0)
                {
                    return metaObjTypeList.Count;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so callers see the same exception as
                // without the try block.
                throw;
            }
        }
        
    }
}
