using System.Collections.Generic;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int GetServerNodes(ref List<Api.Docker.ServerNode> serverNodes);
    }
}
