using System.Collections.Generic;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;

namespace MelvoZa.Services
{
    /// <summary>
    /// The stored files (file entities) of the versions: a file entity's id is its path inside the storages.
    /// </summary>
    public partial interface IFDFSManagement
    {
        int CreateFileStorageInfo(EDoc2FileStorageInfo fileStorageInfo);

        int CreateFileStorageInfo(IList<EDoc2FileStorageInfo> fileStorageInfos);

        int DeleteFileStorageInfo(int fileVerId, int regionId);

        int UpdateFileStorageRegionId(int fileVerId, int oldRegionId, int newRegionId);

        int UpdateFileEntityStoragePath(string fileEntityId, string storagePath);

        int GetFileEntityInfo(string fileEntityId, out EDoc2FileEntityInfo fileEntityInfo);

        int DeleteFileEntityInfoAndEntity(string token, List<string> fileEntityIds);

        FileAgentAuthData GetFileAgentOperateData(FileAgentOperateParameter parameter);

        FileAgentAuthData GetFileAgentOperateData_FA(FileAgentOperateParameter parameter);

        int GetFileStorageByRegionId(int planId, int sourceRegionId, int targetRegionId, int pageSize, int pageNumber, int beginFileVerId, out bool isLast, out List<EDoc2FileStorageInfo> fileList);

        int GetFileStorageByRegionId_new(int planId, int sourceRegionId, int targetRegionId, int pageSize, int pageNumber, int beginFileVerId, out bool isLast, out List<EDoc2FileStorageInfo> fileList);

        int GetFileEntityInfoByFileMd5AndAreaId(string fileMd5, int regionId, out List<EDoc2FileEntityInfo> fileEntityInfos);

        int UpdateFileStorageInfoEntityId(int fileVerId, int regionId, string fileEntityId);

        int UpdateFileEntityMd5(string fileEntityId, string fileMd5, bool finished);
    }
}
