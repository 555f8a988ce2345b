using System.Collections.Generic;
using MelvoZa.SyncEntry;

namespace MelvoZa.Services
{
    /// <summary>
    /// The strategies of the sync client and the computers users run it on.
    /// </summary>
    public interface IClientSyncManagement
    {
        int AddClientSyncStrategy(string token, string name, int userId, string includeMems, string refuseMems, int serverFolderId, string clientName, string clientPath,
            int direction, int mode, bool recursive, string includeFileType, string refuseFileType, string config, out IEDoc2ClientSyncStrategy strategy);

        int UpdateClientSyncStrategy(string token, int id, int userId, string name, string includeMems, string refuseMems, int serverFolderId, string clientName, string clientPath,
            int direction, int mode, bool recursive, string includeFileType, string refuseFileType, string config, out IEDoc2ClientSyncStrategy strategy);

        int DeleteClientSyncStrategy(string token, int id);

        int GetAllSyncServerStrategy(string token, out List<IEDoc2ClientSyncStrategy> strategies);

        int GetUserClientList(string token, int userId, out List<IEDoc2UserClientInfo> userClients);

        int SetUserClient(string token, int userId, string clientName, string clientIp, string macAddress);
    }
}
