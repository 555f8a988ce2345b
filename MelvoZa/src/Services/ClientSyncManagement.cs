using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.SyncEntry;

namespace MelvoZa.Services
{
    public class ClientSyncManagement : EDoc2ServiceBase, IClientSyncManagement, IBaseManagement
    {
        /// <summary>
        /// Adds the strategy; it needs a name and an existing server folder.
        /// </summary>
        public int AddClientSyncStrategy(string token, string name, int userId, string includeMems, string refuseMems, int serverFolderId, string clientName, string clientPath,
            int direction, int mode, bool recursive, string includeFileType, string refuseFileType, string config, out IEDoc2ClientSyncStrategy strategy)
        {
            return Save(new DmsClientSyncStrategyDataEntity(), name, userId, includeMems, refuseMems, serverFolderId, clientName, clientPath, direction, mode, recursive, includeFileType, refuseFileType, config, out strategy);
        }

        public int UpdateClientSyncStrategy(string token, int id, int userId, string name, string includeMems, string refuseMems, int serverFolderId, string clientName, string clientPath,
            int direction, int mode, bool recursive, string includeFileType, string refuseFileType, string config, out IEDoc2ClientSyncStrategy strategy)
        {
            strategy = null;
            DmsClientSyncStrategyDataEntity entity = _instance.DataProviderManager.ClientSyncStrategyDataProvider.SelectByPrimaryKeys(id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            return Save(entity, name, userId, includeMems, refuseMems, serverFolderId, clientName, clientPath, direction, mode, recursive, includeFileType, refuseFileType, config, out strategy);
        }

        public int DeleteClientSyncStrategy(string token, int id)
        {
            return _instance.DataProviderManager.ClientSyncStrategyDataProvider.DeleteByPrimaryKeys(id) == 0 ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetAllSyncServerStrategy(string token, out List<IEDoc2ClientSyncStrategy> strategies)
        {
            strategies = _instance.DataProviderManager.ClientSyncStrategyDataProvider.Select().OrderBy(s => s.Id).Select(ToStrategy).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetUserClientList(string token, int userId, out List<IEDoc2UserClientInfo> userClients)
        {
            userClients = _instance.DataProviderManager.UserClientDataProvider.Query(c => c.UserId == userId)
                .OrderBy(c => c.Id)
                .Select(c => new IEDoc2UserClientInfo { UserId = c.UserId, ClientName = c.ClientName, ClientIp = c.ClientIp, ClientMacAddress = c.ClientMacAddress })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Records the user's computer (by its name), or its new address.
        /// </summary>
        public int SetUserClient(string token, int userId, string clientName, string clientIp, string macAddress)
        {
            if (userId == 0 || string.IsNullOrEmpty(clientName))
            {
                return (int)EDoc2ErrorCode.RequestParamsError;
            }
            var provider = _instance.DataProviderManager.UserClientDataProvider;
            DmsUserClientDataEntity entity = provider.SelectFirstOrDefault(c => c.UserId == userId && c.ClientName == clientName)
                ?? new DmsUserClientDataEntity { UserId = userId, ClientName = clientName };
            entity.ClientIp = clientIp;
            entity.ClientMacAddress = macAddress;
            if (entity.Id == 0)
            {
                provider.Insert(entity);
            }
            else
            {
                provider.Update(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        private int Save(DmsClientSyncStrategyDataEntity entity, string name, int userId, string includeMems, string refuseMems, int serverFolderId, string clientName, string clientPath,
            int direction, int mode, bool recursive, string includeFileType, string refuseFileType, string config, out IEDoc2ClientSyncStrategy strategy)
        {
            strategy = null;
            if (string.IsNullOrWhiteSpace(name) || _instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(serverFolderId) == null)
            {
                return (int)EDoc2ErrorCode.RequestParamsError;
            }
            entity.Name = name;
            entity.UserId = userId;
            entity.IncludeMems = includeMems;
            entity.RefuseMems = refuseMems;
            entity.ServerFolderId = serverFolderId;
            entity.ClientName = clientName;
            entity.ClientPath = clientPath;
            entity.Direction = direction;
            entity.Mode = mode;
            entity.SubFolders = recursive;
            entity.IncludeFileType = includeFileType;
            entity.RefuseFileType = refuseFileType;
            entity.Config = config;
            if (entity.Id == 0)
            {
                _instance.DataProviderManager.ClientSyncStrategyDataProvider.Insert(entity);
            }
            else
            {
                _instance.DataProviderManager.ClientSyncStrategyDataProvider.Update(entity);
            }
            strategy = ToStrategy(entity);
            return (int)EDocErrorCode.Success;
        }

        private static IEDoc2ClientSyncStrategy ToStrategy(DmsClientSyncStrategyDataEntity entity)
        {
            return new IEDoc2ClientSyncStrategy
            {
                Id = entity.Id,
                Name = entity.Name,
                UserId = entity.UserId,
                IncludeMems = entity.IncludeMems,
                RefuseMems = entity.RefuseMems,
                ServerFolderId = entity.ServerFolderId,
                ClientName = entity.ClientName,
                ClientPath = entity.ClientPath,
                Direction = entity.Direction,
                Mode = entity.Mode,
                Recursive = entity.SubFolders,
                IncludeFileType = entity.IncludeFileType,
                RefuseFileType = entity.RefuseFileType,
                Config = entity.Config
            };
        }
    }
}
