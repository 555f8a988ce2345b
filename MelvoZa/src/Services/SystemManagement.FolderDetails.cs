using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        /// <summary>
        /// A plan that runs by its periods from the time given, with no end.
        /// </summary>
        public int CreatePlan(string token, DateTime execTime, string planName, int planPeriods, ref int planId)
        {
            int result = CreatePlan(token, execTime, planName, planPeriods, 0, string.Empty, execTime, DateTime.MaxValue.Date, out int id);
            planId = id;
            return result;
        }

        /// <summary>
        /// Changes the time, name and periods of the plan; it keeps its interval, configuration and dates.
        /// </summary>
        public int ChangePlan(string token, int planId, DateTime execTime, string planName, int planPeriods)
        {
            DmsPlanDataEntity plan = _instance.DataProviderManager.DmsPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            return ChangePlan(token, planId, execTime, planName, planPeriods, plan.PlanSpace, plan.PlanConfig, plan.StartDate, plan.EndDate);
        }

        /// <summary>
        /// Deletes the tasks of that name.
        /// </summary>
        public int UndoTaskByTaskName(string token, string taskName)
        {
            var provider = _instance.DataProviderManager.DmsTaskDataProvider;
            foreach (DmsTaskDataEntity task in provider.Query(t => t.TaskName == taskName))
            {
                provider.Delete(task);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The node of the knowledge map, with the token's user's permission on it as GetMapChildNodes works it out;
        /// Unsuccessful when there is none.
        /// </summary>
        public int GetMapNodeById(string token, int mnId, out IMapNodeEntity map)
        {
            DmsMapNodeDataEntity e = _instance.DataProviderManager.DmsMapNodeDataProvider.SelectByPrimaryKeys(mnId);
            map = null;
            if (e == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            GetMapChildNodes(token, e.MnParentId, 0, out List<IMapNodeEntity> siblings);
            map = siblings.First(n => n.MnId == mnId);
            return (int)EDocErrorCode.Success;
        }
    }
}
