using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Form.Core.Api;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// The metadata of files: bound to the file's latest version (object type 3).
    /// </summary>
    public partial class EDoc2FileManagement
    {
        internal const int FileVersionObjType = 3;

        /// <summary>
        /// Binds to the file's latest version the types of the file's own metadata records, with their values.
        /// </summary>
        public int fileMetadataMaintenance(string token, int fileId, bool isNewVersion)
        {
            int result = _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
            if (file == null)
            {
                return result == (int)EDocErrorCode.Success ? (int)EDocErrorCode.Unsuccessful : result;
            }
            _instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(token, fileId.ToString(), "2", 0, out List<EDoc2Entitymetamap> maps);
            var metaObjTypes = new List<IEDoc2MetaObjType>();
            foreach (var map in maps)
            {
                MetaTypeModel record = FormApi.GetMetaTypeRecordData(map.metaTypeId, map.metaRecordId, string.Empty, token);
                if (record == null)
                {
                    continue;
                }
                metaObjTypes.Add(new EDoc2MetaObjType
                {
                    TypeId = map.metaTypeId,
                    MetaMapId = map.id,
                    EDoc2MetaValueList = record.MetaAttrList.Where(a => !string.IsNullOrEmpty(a.AttrValue))
                        .Select(a => new IEDoc2MetaValue { AttrId = int.Parse(a.AttrId), AttrPath = a.AttrId, AttrValue = a.AttrValue }).ToList()
                });
            }
            return _instance.EDoc2MetaDataManagement.SetMetaObjTypes(FileVersionObjType, file.FileLastVerId, metaObjTypes);
        }

        public int GetMetaTypesAndValues(int fileId, ref List<IEDoc2MetaObjType> metaObjTypes)
        {
            metaObjTypes = new List<IEDoc2MetaObjType>();
            int result = _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
            return file == null ? result : _instance.EDoc2MetaDataManagement.GetMetaObjTypes(FileVersionObjType, file.FileLastVerId, ref metaObjTypes);
        }

        public int CreateSysMetaData(string token, List<IEDoc2MetaObjType> metaObjTypes, int fileId, ref int lastVerId)
        {
            return UpdataFileMetaData(token, metaObjTypes, fileId, ref lastVerId);
        }

        /// <summary>
        /// Makes the given types, with their values, those bound to the file's latest version (lastVerId).
        /// </summary>
        public int UpdataFileMetaData(string token, List<IEDoc2MetaObjType> metaObjTypes, int fileId, ref int lastVerId)
        {
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (file == null)
            {
                return result == (int)EDocErrorCode.Success ? (int)EDocErrorCode.Unsuccessful : result;
            }
            lastVerId = file.FileLastVerId;
            return _instance.EDoc2MetaDataManagement.SetMetaObjTypes(FileVersionObjType, lastVerId, metaObjTypes);
        }

        /// <summary>
        /// The version strategy of the folder (of a file's parent folder).
        /// </summary>
        public IVersionStrategy GetVersionStrategy(int folderId)
        {
            _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            _instance.EDoc2FolderManagement.GetVersionStrategy(folder?.FolderPath ?? folderId.ToString(), out IVersionStrategy versionStrategy);
            return versionStrategy;
        }

        /// <summary>
        /// Checks the file in now.
        /// </summary>
        public int CheckInFileVersion(string token, string remark, int fileId)
        {
            return CheckInFileVersion(token, remark, fileId, DateTime.Now);
        }
    }
}
