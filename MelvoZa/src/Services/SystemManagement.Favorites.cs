using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Favor;

namespace MelvoZa.Services
{
    /// <summary>
    /// The signed-in user's favorites (files, folders and searches, table DmsFavorite) and their categories (table
    /// DmsFavoriteClassify). A favorite's FsId is its category, 0 at the top.
    /// </summary>
    public partial class SystemManagement
    {
        private int FavoriteUserId(string token)
        {
            return _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
        }

        private bool ExistFavorite(string token, int fvType, string fvData, int? parentId)
        {
            int userId = FavoriteUserId(token);
            return _instance.DataProviderManager.DmsFavoriteDataProvider.QueryCount(f => f.UserId == userId && f.FvType == fvType && f.FvData == fvData && (parentId == null || f.FsId == parentId)) > 0;
        }

        /// <summary>
        /// The categories and the top favorites of the user, each as the name/value map the lists show: fvId, fvName,
        /// fvType, fvData, fvParentId, sortType (categories, then folders, then files and searches), isDeleted and the
        /// document's own columns (size, creator, editor, times, version, state, remark).
        /// </summary>
        public int GetTopFavorites(string token, out List<Dictionary<string, object>> favorites)
        {
            int userId = FavoriteUserId(token);
            favorites = new List<Dictionary<string, object>>();
            foreach (var classify in _instance.DataProviderManager.DmsFavoriteClassifyDataProvider.Query(c => c.UserId == userId))
            {
                favorites.Add(FavoriteMap(classify.FsId, classify.FsName, EDoc2FavorateType.Classify, classify.FsData, 0));
            }
            foreach (var favorite in _instance.DataProviderManager.DmsFavoriteDataProvider.Query(f => f.UserId == userId && f.FsId == 0))
            {
                favorites.Add(FavoriteMap(favorite.FvId, favorite.FvName, favorite.FvType, favorite.FvData, favorite.FsId));
            }
            return (int)EDocErrorCode.Success;
        }

        private Dictionary<string, object> FavoriteMap(int fvId, string fvName, int fvType, string fvData, int fvParentId)
        {
            var map = new Dictionary<string, object>
            {
                ["fvId"] = fvId, ["fvName"] = fvName, ["fvType"] = fvType, ["fvData"] = fvData, ["fvParentId"] = fvParentId,
                ["sortType"] = fvType == EDoc2FavorateType.Classify ? 0 : fvType == EDoc2FavorateType.OpenBox ? 1 : 2,
                ["isDeleted"] = false, ["size"] = 0L, ["creatorName"] = string.Empty, ["editorName"] = string.Empty,
                ["modifyTime"] = null, ["createTime"] = null, ["lastVerNumStr"] = string.Empty, ["state"] = 0,
                ["remark"] = string.Empty, ["securityLevelName"] = string.Empty, ["secLevelDegree"] = 0
            };
            int.TryParse(fvData, out int id);
            if (fvType == EDoc2FavorateType.OpenFile && _instance.DocumentManagement.GetFileById(id, out IEDoc2File file) == 0 && file != null)
            {
                map["isDeleted"] = file.IsDeleted; map["size"] = file.FileLastSize; map["creatorName"] = file.FileCreateOperatorName;
                map["editorName"] = file.FileModifyOperatorName; map["modifyTime"] = file.FileModifyTime; map["createTime"] = file.FileCreateTime;
                map["lastVerNumStr"] = file.FileLastVerNumStr; map["state"] = file.FileState; map["remark"] = file.FileRemark;
                map["securityLevelName"] = file.SecurityLevelName; map["secLevelDegree"] = file.SecurityLevelId;
            }
            else if (fvType == EDoc2FavorateType.OpenBox && _instance.DocumentManagement.GetFolderById(id, out IEDoc2Folder folder) == 0 && folder != null)
            {
                map["isDeleted"] = folder.IsDeleted; map["size"] = folder.FolderSize; map["creatorName"] = folder.FolderCreateOperatorName;
                map["editorName"] = folder.FolderModifyOperatorName; map["modifyTime"] = folder.FolderModifyTime; map["createTime"] = folder.FolderCreateTime;
                map["state"] = folder.FolderState; map["remark"] = folder.FolderRemark; map["secLevelDegree"] = folder.SecurityLevelId;
            }
            return map;
        }

        /// <summary>
        /// The user's favorites in category fsId (0: the top ones); fvPermission is not stored, so every favorite is listed.
        /// </summary>
        public int GetFavoritesByParentId(string token, int fsId, int fvPermission, out List<IFavoriteEntity> favorites)
        {
            int userId = FavoriteUserId(token);
            favorites = _instance.DataProviderManager.DmsFavoriteDataProvider.Query(f => f.UserId == userId && f.FsId == fsId).Cast<IFavoriteEntity>().ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether the user has the file or the folder among the favorites, in any category.
        /// </summary>
        public bool ExistFavor(string token, string fileId)
        {
            return ExistFavorite(token, EDoc2FavorateType.OpenFile, fileId, null) || ExistFavorite(token, EDoc2FavorateType.OpenBox, fileId, null);
        }

        public bool ExistFolderFavor(string token, string folderId)
        {
            return ExistFavorite(token, EDoc2FavorateType.OpenBox, folderId, null);
        }

        public bool ExistFileFavor(string token, string fileId)
        {
            return ExistFavorite(token, EDoc2FavorateType.OpenFile, fileId, null);
        }

        public bool ExistFileFavor(string token, string fileId, int parentId)
        {
            return ExistFavorite(token, EDoc2FavorateType.OpenFile, fileId, parentId);
        }

        public bool ExistFolderFavor(string token, string folderId, int parentId)
        {
            return ExistFavorite(token, EDoc2FavorateType.OpenBox, folderId, parentId);
        }

        public bool ExistSearchFavorite(string token, string fvName)
        {
            int userId = FavoriteUserId(token);
            return _instance.DataProviderManager.DmsFavoriteDataProvider.QueryCount(f => f.UserId == userId && f.FvType == EDoc2FavorateType.SearchIcon && f.FvName == fvName) > 0;
        }

        /// <summary>
        /// Adds a favorite of the user under category parentId; InvalidArgument for an empty name or a category that is
        /// not the user's.
        /// </summary>
        public int AddFavorite(string token, string fvName, int fvType, string fvData, out int fvId, int parentId = 0)
        {
            fvId = 0;
            int userId = FavoriteUserId(token);
            if (string.IsNullOrEmpty(fvName) || !IsOwnClassify(userId, parentId))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            fvId = (int)_instance.DataProviderManager.DmsFavoriteDataProvider.Insert(new DmsFavoriteDataEntity
            {
                FvName = fvName, FvType = fvType, FvData = fvData, FsId = parentId, UserId = userId
            });
            return (int)EDocErrorCode.Success;
        }

        private bool IsOwnClassify(int userId, int fsId)
        {
            return fsId == 0 || _instance.DataProviderManager.DmsFavoriteClassifyDataProvider.QueryCount(c => c.FsId == fsId && c.UserId == userId) > 0;
        }

        /// <summary>
        /// Changes the user's favorite fvId (its name, type, data and category).
        /// </summary>
        public int EditFavorite(string token, int fvId, string fvName, int fvType, string fvData, int parentId)
        {
            int userId = FavoriteUserId(token);
            var provider = _instance.DataProviderManager.DmsFavoriteDataProvider;
            DmsFavoriteDataEntity favorite = provider.SelectFirstOrDefault(f => f.FvId == fvId && f.UserId == userId);
            if (favorite == null || string.IsNullOrEmpty(fvName) || !IsOwnClassify(userId, parentId))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            favorite.FvName = fvName;
            favorite.FvType = fvType;
            favorite.FvData = fvData;
            favorite.FsId = parentId;
            provider.Update(favorite);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the user's favorite fvId; InvalidArgument when the user has none such.
        /// </summary>
        public int DeleteFavorite(string token, int fvId)
        {
            int userId = FavoriteUserId(token);
            var provider = _instance.DataProviderManager.DmsFavoriteDataProvider;
            DmsFavoriteDataEntity favorite = provider.SelectFirstOrDefault(f => f.FvId == fvId && f.UserId == userId);
            if (favorite == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            provider.Delete(favorite);
            return (int)EDocErrorCode.Success;
        }

        public int DeleteFavoriteByUserId(string token, string fvId)
        {
            return int.TryParse(fvId, out int id) ? DeleteFavorite(token, id) : (int)EDocErrorCode.InvalidArgument;
        }

        /// <summary>
        /// Deletes the user's favorites of the file or folder fvData (fvType: EDoc2FavorateType), in every category.
        /// </summary>
        public int DeleteFavoriteByIdType(string token, string fvData, string fvType)
        {
            int userId = FavoriteUserId(token);
            int.TryParse(fvType, out int type);
            var provider = _instance.DataProviderManager.DmsFavoriteDataProvider;
            foreach (var favorite in provider.Query(f => f.UserId == userId && f.FvType == type && f.FvData == fvData))
            {
                provider.Delete(favorite);
            }
            return (int)EDocErrorCode.Success;
        }

        public bool ExistFavoriteClassify(string token, string fsName)
        {
            int userId = FavoriteUserId(token);
            return _instance.DataProviderManager.DmsFavoriteClassifyDataProvider.QueryCount(c => c.UserId == userId && c.FsName == fsName) > 0;
        }

        public int AddFavoriteClassify(string token, string fsName, int fsType, string fsData, out int fsId)
        {
            fsId = 0;
            if (string.IsNullOrEmpty(fsName))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            fsId = (int)_instance.DataProviderManager.DmsFavoriteClassifyDataProvider.Insert(new DmsFavoriteClassifyDataEntity
            {
                FsName = fsName, FsType = fsType, FsData = fsData, UserId = FavoriteUserId(token)
            });
            return (int)EDocErrorCode.Success;
        }

        public int EditFavoriteClassify(string token, int fsId, string fsName, int fsType, string fsData)
        {
            int userId = FavoriteUserId(token);
            var provider = _instance.DataProviderManager.DmsFavoriteClassifyDataProvider;
            DmsFavoriteClassifyDataEntity classify = provider.SelectFirstOrDefault(c => c.FsId == fsId && c.UserId == userId);
            if (classify == null || string.IsNullOrEmpty(fsName))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            classify.FsName = fsName;
            classify.FsType = fsType;
            classify.FsData = fsData;
            provider.Update(classify);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the user's category fsId with the favorites in it.
        /// </summary>
        public int DeleteFavoriteClassify(string token, int fsId)
        {
            int userId = FavoriteUserId(token);
            var provider = _instance.DataProviderManager.DmsFavoriteClassifyDataProvider;
            DmsFavoriteClassifyDataEntity classify = provider.SelectFirstOrDefault(c => c.FsId == fsId && c.UserId == userId);
            if (classify == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            var favorites = _instance.DataProviderManager.DmsFavoriteDataProvider;
            foreach (var favorite in favorites.Query(f => f.UserId == userId && f.FsId == fsId))
            {
                favorites.Delete(favorite);
            }
            provider.Delete(classify);
            return (int)EDocErrorCode.Success;
        }

        public int GetFavoriteClassifysByUserId(string token, out List<IFavoriteClassifyEntity> classifies)
        {
            int userId = FavoriteUserId(token);
            classifies = _instance.DataProviderManager.DmsFavoriteClassifyDataProvider.Query(c => c.UserId == userId).Cast<IFavoriteClassifyEntity>().ToList();
            return (int)EDocErrorCode.Success;
        }
    }
}
