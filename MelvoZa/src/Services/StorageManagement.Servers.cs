using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Region;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public partial class StorageManagement
    {
        /// <summary>
        /// Kinds of directory (DirStorageType): documents, converted files, imported history data.
        /// </summary>
        private const int DocumentDirectory = 0;
        private const int ConversionDirectory = 1;
        private const int HistoryImportDirectory = 2;

        private Data.DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        public int GetStorageDirectory(int dirId, out IEDoc2StorageDirectory storageDirectory)
        {
            storageDirectory = ToDirectory(Data.StorageDirDataProvider.SelectByPrimaryKeys(dirId));
            return storageDirectory == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetStorageDirectoryList(string token, int areaId, out List<IEDoc2StorageDirectory> storageDirectories)
        {
            storageDirectories = Data.StorageDirDataProvider.Query(d => d.AreaId == areaId).OrderBy(d => d.DirSortOrder).Select(ToDirectory).ToList();
            return (int)EDocErrorCode.Success;
        }

        public List<IEDoc2StorageDirectory> GetStorageDirectoryList(int serverId)
        {
            return Data.StorageDirDataProvider.Query(d => d.ServerId == serverId).OrderBy(d => d.DirId).Select(ToDirectory).ToList();
        }

        public int GetStorageDirectoryByServerId(string token, int serverId, out IEDoc2StorageDirectory storageDirectory)
        {
            storageDirectory = GetStorageDirectoryList(serverId).FirstOrDefault();
            return storageDirectory == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int AddStorageDirectory(string token, int areaId, int serverId, string dirPath, int sortOrder, long maxSize, string userName, string password, int storageType, out IEDoc2StorageDirectory storageDirectory)
        {
            var entity = new DmsStorageDirDataEntity();
            WriteDirectory(entity, areaId, serverId, dirPath, sortOrder, maxSize, userName, password, storageType);
            Data.StorageDirDataProvider.Insert(entity);
            storageDirectory = ToDirectory(entity);
            return 1;
        }

        public int UpdateStorageDirectory(string token, int dirId, int areaId, int serverId, string dirPath, int sortOrder, long maxSize, string userName, string password, int storageType)
        {
            DmsStorageDirDataEntity entity = Data.StorageDirDataProvider.SelectByPrimaryKeys(dirId);
            if (entity == null)
            {
                return 0;
            }
            WriteDirectory(entity, areaId, serverId, dirPath, sortOrder, maxSize, userName, password, storageType);
            return Data.StorageDirDataProvider.Update(entity);
        }

        public int DeleteStorageDirectory(string token, int dirId)
        {
            return Data.StorageDirDataProvider.DeleteByPrimaryKeys(dirId) == 0 ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetStorageAreaList(string token, out List<IEDoc2StorageArea> storageAreas)
        {
            storageAreas = Data.StorageAreaDataProvider.Select().OrderBy(a => a.AreaId).Select(ToArea).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetStorageAreaList(string token, int regionId, out List<IEDoc2StorageArea> storageAreas)
        {
            storageAreas = Data.StorageAreaDataProvider.Query(a => a.RegionId == regionId).OrderBy(a => a.AreaId).Select(ToArea).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int AddStorageArea(string token, int regionId, string areaName, int areaType, int areaAssignMode, out IEDoc2StorageArea storageArea)
        {
            var entity = new DmsStorageAreaDataEntity { RegionId = regionId, AreaName = areaName, AreaType = areaType, AreaAssignMode = areaAssignMode };
            Data.StorageAreaDataProvider.Insert(entity);
            storageArea = ToArea(entity);
            return 1;
        }

        public int UpdateStorageArea(string token, int areaId, string areaName, int areaType, int areaAssignMode)
        {
            DmsStorageAreaDataEntity entity = Data.StorageAreaDataProvider.SelectByPrimaryKeys(areaId);
            if (entity == null)
            {
                return 0;
            }
            entity.AreaName = areaName;
            entity.AreaType = areaType;
            entity.AreaAssignMode = areaAssignMode;
            return Data.StorageAreaDataProvider.Update(entity);
        }

        /// <summary>
        /// Deletes the area; its directories stay, outside any area.
        /// </summary>
        public int DeleteStorageArea(string token, int areaId)
        {
            if (Data.StorageAreaDataProvider.DeleteByPrimaryKeys(areaId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsStorageDirDataEntity dir in Data.StorageDirDataProvider.Query(d => d.AreaId == areaId))
            {
                dir.AreaId = 0;
                Data.StorageDirDataProvider.Update(dir);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetStorageServer(string token, int serverId, out IEDoc2StorageServer storageServer)
        {
            storageServer = ToServer(Data.StorageServerDataProvider.SelectByPrimaryKeys(serverId));
            return storageServer == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetStorageServerList(string token, out List<IEDoc2StorageServer> storageServers)
        {
            storageServers = Data.StorageServerDataProvider.Select().OrderBy(s => s.ServerId).Select(ToServer).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetStorageServerList(string token, int regionId, out List<IEDoc2StorageServer> storageServers)
        {
            storageServers = Data.StorageServerDataProvider.Query(s => s.RegionId == regionId).OrderBy(s => s.ServerId).Select(ToServer).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The servers of the region, each with its directory's size (the disk's), used space (the bytes of its
        /// files) and available space.
        /// </summary>
        public int GetStorageServerListAndCalcStorageSize(string token, int regionId, out List<IEDoc2StorageServer> storageServers)
        {
            GetStorageServerList(token, regionId, out storageServers);
            foreach (IEDoc2StorageServer server in storageServers.Where(s => !string.IsNullOrEmpty(s.RealAddress) && Directory.Exists(s.RealAddress)))
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(server.RealAddress)));
                server.DirMaxSize = drive.TotalSize;
                server.DirAvailableSize = drive.AvailableFreeSpace;
                server.DirUsedSize = new DirectoryInfo(server.RealAddress).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            }
            return (int)EDocErrorCode.Success;
        }

        public int AddStorageServer(string token, int regionId, string serverName, EDoc2StorageServerType serverType, string serverAddress, int serverPort, string userName, string password, int storageType, out IEDoc2StorageServer storageServer, bool isEnabled)
        {
            var entity = new DmsStorageServerDataEntity { RegionId = regionId, ServerPort = serverPort, IsEnabled = isEnabled };
            WriteServer(entity, serverName, serverType, serverAddress, userName, password);
            Data.StorageServerDataProvider.Insert(entity);
            storageServer = ToServer(entity);
            return 1;
        }

        public int UpdateStorageServer(string token, int serverId, string serverName, EDoc2StorageServerType serverType, string serverAddress, int storageType, string userName, string password)
        {
            DmsStorageServerDataEntity entity = Data.StorageServerDataProvider.SelectByPrimaryKeys(serverId);
            if (entity == null)
            {
                return 0;
            }
            WriteServer(entity, serverName, serverType, serverAddress, userName, password);
            return Data.StorageServerDataProvider.Update(entity);
        }

        /// <summary>
        /// Deletes the server with its directories.
        /// </summary>
        public int DeleteStorageServer(string token, int serverId)
        {
            if (Data.StorageServerDataProvider.DeleteByPrimaryKeys(serverId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsStorageDirDataEntity dir in Data.StorageDirDataProvider.Query(d => d.ServerId == serverId))
            {
                Data.StorageDirDataProvider.Delete(dir);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a new server (enabled) with its one directory, the real address (made on this disk for a local
        /// server), of the given kind.
        /// </summary>
        public int AddNewStorageServer(string token, int regionId, string serverName, EDoc2StorageServerType serverType, string serverAddress, string userName, string password, string realAddress, int storageType, out IEDoc2StorageServer storageServer)
        {
            storageServer = null;
            if (string.IsNullOrWhiteSpace(realAddress) || Data.RegionDataProvider.SelectByPrimaryKeys(regionId) == null)
            {
                return 0;
            }
            var entity = new DmsStorageServerDataEntity { RegionId = regionId, IsEnabled = true, ServerIsNew = true };
            WriteServer(entity, serverName, serverType, serverAddress, userName, password);
            Data.StorageServerDataProvider.Insert(entity);
            IEDoc2StorageDirectory dir;
            AddStorageDirectory(token, 0, entity.ServerId, realAddress, 0, 0, userName, password, storageType, out dir);
            if (serverType == EDoc2StorageServerType.Local)
            {
                Directory.CreateDirectory(realAddress);
            }
            storageServer = ToServer(entity);
            return 1;
        }

        public int UpdateNewStorageServer(string token, int serverId, int dirId, string serverName, EDoc2StorageServerType serverType, string serverAddress, string userName, string password, string realAddress, int storageType)
        {
            DmsStorageDirDataEntity dir = Data.StorageDirDataProvider.SelectByPrimaryKeys(dirId);
            if (dir == null || dir.ServerId != serverId || UpdateStorageServer(token, serverId, serverName, serverType, serverAddress, storageType, userName, password) == 0)
            {
                return 0;
            }
            return UpdateStorageDirectory(token, dirId, dir.AreaId, serverId, realAddress, dir.DirSortOrder, dir.DirMaxSize, userName, password, storageType);
        }

        public int UpdateNewStorageServerEnabled(string token, int serverId, bool isEnabled)
        {
            DmsStorageServerDataEntity entity = Data.StorageServerDataProvider.SelectByPrimaryKeys(serverId);
            if (entity == null)
            {
                return 0;
            }
            entity.IsEnabled = isEnabled;
            return Data.StorageServerDataProvider.Update(entity);
        }

        public int DeleteNewStorageServer(string token, int serverId, int dirId)
        {
            Data.StorageDirDataProvider.DeleteByPrimaryKeys(dirId);
            return DeleteStorageServer(token, serverId);
        }

        public int GetUsedNewStorageServer(out List<IEDoc2StorageServer> storageServers)
        {
            storageServers = GetUsedServers(DocumentDirectory);
            return (int)EDocErrorCode.Success;
        }

        public int GetUsedHistoryImportServer(out List<IEDoc2StorageServer> storageServers)
        {
            storageServers = GetUsedServers(HistoryImportDirectory);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The folder the region's documents directory is in (its storage root), else the local storage root.
        /// </summary>
        public int GetUsedStorageRootPath(int regionId, out string storageRootPath)
        {
            IEDoc2StorageDirectory dir = FindDirectory(regionId, DocumentDirectory);
            storageRootPath = dir == null ? RegionConfig.GetLocalRootPath() : Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(dir.DirPath));
            return (int)EDocErrorCode.Success;
        }

        public bool CheckStorageServerIsEnabled(string token, int dirId)
        {
            DmsStorageDirDataEntity dir = Data.StorageDirDataProvider.SelectByPrimaryKeys(dirId);
            DmsStorageServerDataEntity server = dir == null ? null : Data.StorageServerDataProvider.SelectByPrimaryKeys(dir.ServerId);
            return server != null && server.IsEnabled;
        }

        /// <summary>
        /// The path of a stored file (its storage name and extension) in the region's documents directory.
        /// </summary>
        public string GetAbsolutePathInternal(string extension, int regionId, string storageName)
        {
            return Path.Combine(GetDirectoryPath(regionId, DocumentDirectory), storageName + extension);
        }

        /// <summary>
        /// The path of a converted file (by its key) in this region's directory of converted files.
        /// </summary>
        public string GetConversionFileAbsolutePath(string guidKey)
        {
            return Path.Combine(GetDirectoryPath(RegionConfig.CurrentRegionId, ConversionDirectory), guidKey);
        }

        /// <summary>
        /// A new key and path for a file converted from the version, in the region's directory of converted files.
        /// </summary>
        public string SaveConversionFile(int regionId, int fileVerId, string extension, out string guidKey, out IEDoc2StorageDirectory storageDirectory)
        {
            guidKey = Guid.NewGuid().ToString("N") + extension;
            storageDirectory = FindDirectory(regionId, ConversionDirectory) ?? new IEDoc2StorageDirectory { DirPath = GetDirectoryPath(regionId, ConversionDirectory) };
            Directory.CreateDirectory(storageDirectory.DirPath);
            return Path.Combine(storageDirectory.DirPath, guidKey);
        }

        /// <summary>
        /// The directory of the kind of the region's first enabled new server.
        /// </summary>
        public IEDoc2StorageDirectory FindDirectory(int regionId, int storageType)
        {
            return Data.StorageServerDataProvider.Query(s => s.RegionId == regionId && s.IsEnabled && s.ServerIsNew)
                .OrderBy(s => s.ServerId)
                .SelectMany(s => GetStorageDirectoryList(s.ServerId))
                .FirstOrDefault(d => d.DirStorageType == storageType);
        }

        /// <summary>
        /// The path of the region's directory of the kind; without one, a folder of the kind under the region's
        /// first storage.
        /// </summary>
        private string GetDirectoryPath(int regionId, int storageType)
        {
            IEDoc2StorageDirectory dir = FindDirectory(regionId, storageType);
            if (dir != null)
            {
                return dir.DirPath;
            }
            RegionStorageDataEntity storage = Data.RegionStorageDataProvider.Query(s => s.RegionId == regionId).OrderBy(s => s.StorageId).FirstOrDefault();
            return Path.Combine(storage == null ? RegionConfig.GetLocalRootPath() : storage.StoragePath, storageType == ConversionDirectory ? "Conversion" : "Document");
        }

        private List<IEDoc2StorageServer> GetUsedServers(int storageType)
        {
            return Data.StorageServerDataProvider.Query(s => s.IsEnabled && s.ServerIsNew)
                .OrderBy(s => s.ServerId)
                .Select(ToServer)
                .Where(s => s.StorageType == storageType)
                .ToList();
        }

        private static void WriteServer(DmsStorageServerDataEntity entity, string serverName, EDoc2StorageServerType serverType, string serverAddress, string userName, string password)
        {
            entity.ServerName = serverName;
            entity.ServerType = (int)serverType;
            entity.ServerAddress = serverAddress;
            entity.ServerUserName = userName;
            entity.ServerPassword = password;
        }

        private static void WriteDirectory(DmsStorageDirDataEntity entity, int areaId, int serverId, string dirPath, int sortOrder, long maxSize, string userName, string password, int storageType)
        {
            entity.AreaId = areaId;
            entity.ServerId = serverId;
            entity.DirPath = dirPath;
            entity.DirSortOrder = sortOrder;
            entity.DirMaxSize = maxSize;
            entity.DirUserName = userName;
            entity.DirPassword = password;
            entity.DirStorageType = storageType;
            entity.DirModifyTime = DateTime.Now;
        }

        private IEDoc2StorageServer ToServer(DmsStorageServerDataEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            IEDoc2StorageDirectory dir = GetStorageDirectoryList(entity.ServerId).FirstOrDefault();
            return new IEDoc2StorageServer
            {
                ServerId = entity.ServerId,
                RegionId = entity.RegionId,
                ServerName = entity.ServerName,
                ServerType = (EDoc2StorageServerType)entity.ServerType,
                ServerAddress = entity.ServerAddress,
                ServerPort = entity.ServerPort,
                ServerUserName = entity.ServerUserName,
                ServerPassword = entity.ServerPassword,
                IsEnabled = entity.IsEnabled,
                ServerIsNew = entity.ServerIsNew,
                RealAddress = dir?.DirPath,
                DirId = dir?.DirId ?? 0,
                StorageType = dir?.DirStorageType ?? 0
            };
        }

        private static IEDoc2StorageArea ToArea(DmsStorageAreaDataEntity entity)
        {
            return new IEDoc2StorageArea
            {
                AreaId = entity.AreaId,
                RegionId = entity.RegionId,
                AreaName = entity.AreaName,
                AreaType = entity.AreaType,
                AreaAssignMode = entity.AreaAssignMode
            };
        }

        private static IEDoc2StorageDirectory ToDirectory(DmsStorageDirDataEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            return new IEDoc2StorageDirectory
            {
                DirId = entity.DirId,
                AreaId = entity.AreaId,
                ServerId = entity.ServerId,
                DirPath = entity.DirPath,
                DirSortOrder = entity.DirSortOrder,
                DirMaxSize = entity.DirMaxSize,
                DirUserName = entity.DirUserName,
                DirPassword = entity.DirPassword,
                DirStorageType = entity.DirStorageType,
                DirModifyTime = entity.DirModifyTime
            };
        }
    }
}
