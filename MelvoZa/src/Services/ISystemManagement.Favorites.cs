using System.Collections.Generic;
using MelvoZa.Favor;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int GetTopFavorites(string token, out List<Dictionary<string, object>> favorites);

        int GetFavoritesByParentId(string token, int fsId, int fvPermission, out List<IFavoriteEntity> favorites);

        bool ExistFileFavor(string token, string fileId);

        bool ExistFileFavor(string token, string fileId, int parentId);

        bool ExistFolderFavor(string token, string folderId, int parentId);

        bool ExistSearchFavorite(string token, string fvName);

        int AddFavorite(string token, string fvName, int fvType, string fvData, out int fvId, int parentId = 0);

        int EditFavorite(string token, int fvId, string fvName, int fvType, string fvData, int parentId);

        int DeleteFavorite(string token, int fvId);

        int DeleteFavoriteByUserId(string token, string fvId);

        int DeleteFavoriteByIdType(string token, string fvData, string fvType);

        bool ExistFavoriteClassify(string token, string fsName);

        int AddFavoriteClassify(string token, string fsName, int fsType, string fsData, out int fsId);

        int EditFavoriteClassify(string token, int fsId, string fsName, int fsType, string fsData);

        int DeleteFavoriteClassify(string token, int fsId);

        int GetFavoriteClassifysByUserId(string token, out List<IFavoriteClassifyEntity> classifies);
    }
}
