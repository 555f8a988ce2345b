using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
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
        /// The node of the knowledge map (table DmsMapNode); Unsuccessful when there is none.
        /// </summary>
        public int GetMapNodeById(string token, int mnId, out IMapNodeEntity map)
        {
            DmsMapNodeDataEntity e = _instance.DataProviderManager.DmsMapNodeDataProvider.SelectByPrimaryKeys(mnId);
            map = e == null ? null : new IMapNodeEntity { MnId = e.MnId, MnName = e.MnName, MnType = e.MnType, MnData = e.MnData, MnParentId = e.MnParentId, UserId = e.UserId };
            return e == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }
    }
}
