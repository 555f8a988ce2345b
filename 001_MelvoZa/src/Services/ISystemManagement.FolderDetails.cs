using MelvoZa.KnowledgeMap;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int UndoTaskByTaskName(string token, string taskName);

        int GetMapNodeById(string token, int mnId, out IMapNodeEntity map);
    }
}
