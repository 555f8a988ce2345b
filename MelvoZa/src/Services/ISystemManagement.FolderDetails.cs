using System;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int CreatePlan(string token, DateTime execTime, string planName, int planPeriods, ref int planId);

        int ChangePlan(string token, int planId, DateTime execTime, string planName, int planPeriods);

        int UndoTaskByTaskName(string token, string taskName);

        int GetMapNodeById(string token, int mnId, out IMapNodeEntity map);
    }
}
