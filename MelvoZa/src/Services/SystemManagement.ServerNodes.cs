using System.Collections.Generic;
using MelvoZa.Api.Configuration;
using MelvoZa.Common;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        /// <summary>
        /// The servers of the cluster: this one, at setting "Region:ServerAddress".
        /// </summary>
        public int GetServerNodes(ref List<Api.Docker.ServerNode> serverNodes)
        {
            serverNodes = new List<Api.Docker.ServerNode> { new Api.Docker.ServerNode { Address = ConfigManager.Get("Region:ServerAddress", "http://127.0.0.1") } };
            return (int)EDocErrorCode.Success;
        }
    }
}
