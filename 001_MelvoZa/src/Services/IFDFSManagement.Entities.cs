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
    }
}
