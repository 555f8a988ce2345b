using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// The version strategies set on folders.
    /// </summary>
    public partial class EDoc2FolderManagement
    {
        /// <summary>
        /// The version strategy of the folder a path of folder ids ("1\5\9") ends with: its own, else that of the
        /// nearest folder above it that has one, else major upgrades that keep every version.
        /// </summary>
        public int GetVersionStrategy(string folderPath, out IVersionStrategy versionStrategy)
        {
            int[] folderIds = folderPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).Reverse().ToArray();
            DmsVersionStrategyDataEntity strategy = folderIds
                .Select(id => _instance.DataProviderManager.DmsVersionStrategyDataProvider.SelectFirstOrDefault(s => s.FolderId == id))
                .FirstOrDefault(s => s != null);
            versionStrategy = strategy == null
                ? new IVersionStrategy { VersionType = 1, MainVersionCount = -1, SubVersionCount = -1, OverlayStrategy = 1 }
                : new IVersionStrategy
                {
                    VersionType = strategy.VersionType,
                    MainVersionCount = strategy.MainVersionCount,
                    SubVersionCount = strategy.SubVersionCount,
                    NeedApprove = strategy.NeedApprove,
                    StrategyEnableMetaVer = strategy.StrategyEnableMetaVer,
                    VerStrategyCheckOut = strategy.VerStrategyCheckOut,
                    AutoDelOldVers = strategy.AutoDelOldVers,
                    OverlayStrategy = strategy.OverlayStrategy,
                    EnbleSubVer = strategy.EnbleSubVer
                };
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Sets the folder's own version strategy, for a signed-in user.
        /// </summary>
        public int SetVersionStrategy(string token, int folderId, bool needApprove, int versionType, int mainVersionCount, int subVersionCount, bool strategyEnableMetaVer, bool checkOut, bool autoDelSubVer, bool autoDelVer, bool autoPubNewFile, bool autoDelOldVers, int overlayStrategy, bool enableSubVer)
        {
            if (_instance.OrgnizationManagement.GetCurrentUserInfo(token, out Dto.Org.UserInfo user) != EDoc2WebCode.OK)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            if (_instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder) != EDoc2WebCode.OK)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            DmsVersionStrategyDataEntity strategy = _instance.DataProviderManager.DmsVersionStrategyDataProvider.SelectFirstOrDefault(s => s.FolderId == folderId)
                ?? new DmsVersionStrategyDataEntity { FolderId = folderId };
            strategy.NeedApprove = needApprove;
            strategy.VersionType = versionType;
            strategy.MainVersionCount = mainVersionCount;
            strategy.SubVersionCount = subVersionCount;
            strategy.StrategyEnableMetaVer = strategyEnableMetaVer;
            strategy.VerStrategyCheckOut = checkOut;
            strategy.AutoDelSubVer = autoDelSubVer;
            strategy.AutoDelVer = autoDelVer;
            strategy.AutoPubNewFile = autoPubNewFile;
            strategy.AutoDelOldVers = autoDelOldVers;
            strategy.OverlayStrategy = overlayStrategy;
            strategy.EnbleSubVer = enableSubVer;
            if (strategy.Id == 0)
            {
                _instance.DataProviderManager.DmsVersionStrategyDataProvider.Insert(strategy);
            }
            else
            {
                _instance.DataProviderManager.DmsVersionStrategyDataProvider.Update(strategy);
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Applies the folder's metadata types for its files anew to the files in it (allUpdate: in the folders below
        /// it too), bound to each file's latest version: a file keeps its other types, and the values it holds of
        /// these unless replace, which binds the types with the values given.
        /// </summary>
        public int AnewApplyFolderMetaData(string token, int folderId, List<IEDoc2MetaObjType> metaObjTypes, int docType, bool replace, bool allUpdate)
        {
            int result = _instance.DocumentManagement.GetChildFileList(token, folderId, int.MaxValue, null, false, allUpdate, out List<IEDoc2File> files);
            foreach (IEDoc2File file in result == EDoc2WebCode.OK ? files : new List<IEDoc2File>())
            {
                var types = new List<IEDoc2MetaObjType>();
                _instance.EDoc2MetaDataManagement.GetMetaObjTypes(EDoc2FileManagement.FileVersionObjType, file.FileLastVerId, ref types);
                types.RemoveAll(t => replace && metaObjTypes.Any(m => m.TypeId == t.TypeId));
                types.AddRange(metaObjTypes.Where(m => types.All(t => t.TypeId != m.TypeId)));
                result = _instance.EDoc2MetaDataManagement.SetMetaObjTypes(EDoc2FileManagement.FileVersionObjType, file.FileLastVerId, types);
                if (result != EDoc2WebCode.OK)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the metadata types (null entries aside) off the files in the folder, with their values.
        /// </summary>
        public int DeleteApplyFileMetaData(string token, int folderId, string[] typeIds)
        {
            int result = _instance.DocumentManagement.GetChildFileList(token, folderId, out List<IEDoc2File> files);
            foreach (IEDoc2File file in result == EDoc2WebCode.OK ? files : new List<IEDoc2File>())
            {
                foreach (string typeId in typeIds.Where(id => id != null))
                {
                    _instance.EDoc2MetaDataManagement.DeleteMetadata(token, EDoc2FileManagement.FileVersionObjType, file.FileLastVerId, typeId, default(MetaRange));
                }
            }
            return result;
        }

        /// <summary>
        /// The metadata types of objType of the folder (and, unless onlySelf, those its parents pass on), for a
        /// signed-in user.
        /// </summary>
        public int GetDefFolderMetaTypesAndValues(string token, int folderId, int objType, out List<IEDoc2MetaObjType> metaObjTypes, bool onlySelf, out bool isPrevInherit)
        {
            metaObjTypes = new List<IEDoc2MetaObjType>();
            isPrevInherit = false;
            int result = _instance.DocumentManagement.GetFolderById(token, folderId, out IEDoc2Folder folder);
            return result == EDoc2WebCode.OK ? GetFolderMetaTypesAndValues(folderId, objType, ref metaObjTypes, onlySelf, ref isPrevInherit) : result;
        }
    }
}
