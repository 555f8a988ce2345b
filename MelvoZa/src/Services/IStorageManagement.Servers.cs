using System.Collections.Generic;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    /// <summary>
    /// Storage servers, areas and directories. The adds and updates answer 1 when they wrote, the deletes 0 when
    /// they deleted, the reads 0 when they found.
    /// </summary>
    public partial interface IStorageManagement
    {
        int GetStorageDirectory(int dirId, out IEDoc2StorageDirectory storageDirectory);

        int GetStorageDirectoryList(string token, int areaId, out List<IEDoc2StorageDirectory> storageDirectories);

        int GetStorageDirectoryByServerId(string token, int serverId, out IEDoc2StorageDirectory storageDirectory);

        int AddStorageDirectory(string token, int areaId, int serverId, string dirPath, int sortOrder, long maxSize, string userName, string password, int storageType, out IEDoc2StorageDirectory storageDirectory);

        int UpdateStorageDirectory(string token, int dirId, int areaId, int serverId, string dirPath, int sortOrder, long maxSize, string userName, string password, int storageType);

        int DeleteStorageDirectory(string token, int dirId);

        int GetStorageAreaList(string token, out List<IEDoc2StorageArea> storageAreas);

        int GetStorageAreaList(string token, int regionId, out List<IEDoc2StorageArea> storageAreas);

        int AddStorageArea(string token, int regionId, string areaName, int areaType, int areaAssignMode, out IEDoc2StorageArea storageArea);

        int UpdateStorageArea(string token, int areaId, string areaName, int areaType, int areaAssignMode);

        int DeleteStorageArea(string token, int areaId);

        int GetStorageServer(string token, int serverId, out IEDoc2StorageServer storageServer);

        int GetStorageServerList(string token, out List<IEDoc2StorageServer> storageServers);

        int GetStorageServerList(string token, int regionId, out List<IEDoc2StorageServer> storageServers);

        int GetStorageServerListAndCalcStorageSize(string token, int regionId, out List<IEDoc2StorageServer> storageServers);

        int AddStorageServer(string token, int regionId, string serverName, EDoc2StorageServerType serverType, string serverAddress, int serverPort, string userName, string password, int storageType, out IEDoc2StorageServer storageServer, bool isEnabled);

        int UpdateStorageServer(string token, int serverId, string serverName, EDoc2StorageServerType serverType, string serverAddress, int storageType, string userName, string password);

        int DeleteStorageServer(string token, int serverId);

        int AddNewStorageServer(string token, int regionId, string serverName, EDoc2StorageServerType serverType, string serverAddress, string userName, string password, string realAddress, int storageType, out IEDoc2StorageServer storageServer);

        int UpdateNewStorageServer(string token, int serverId, int dirId, string serverName, EDoc2StorageServerType serverType, string serverAddress, string userName, string password, string realAddress, int storageType);

        int UpdateNewStorageServerEnabled(string token, int serverId, bool isEnabled);

        int DeleteNewStorageServer(string token, int serverId, int dirId);

        int GetUsedNewStorageServer(out List<IEDoc2StorageServer> storageServers);

        int GetUsedHistoryImportServer(out List<IEDoc2StorageServer> storageServers);

        int GetUsedStorageRootPath(int regionId, out string storageRootPath);

        bool CheckStorageServerIsEnabled(string token, int dirId);

        /// <summary>
        /// The region's directory of the kind (0 documents, 1 converted files, 2 imported history data) in use.
        /// </summary>
        IEDoc2StorageDirectory FindDirectory(int regionId, int storageType);

        string GetAbsolutePathInternal(string extension, int regionId, string storageName);

        string GetConversionFileAbsolutePath(string guidKey);

        string SaveConversionFile(int regionId, int fileVerId, string extension, out string guidKey, out IEDoc2StorageDirectory storageDirectory);
    }
}
