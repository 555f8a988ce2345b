using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Team
{
    /// <summary>
    /// The teams a user owns.
    /// </summary>
    public class EDoc2TeamManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2TeamManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public void GetTeamCountByOwnerId(int userId, ref int count)
        {
            instance.TeamManagement.GetTeamCountByOwnerId(userId, out count);
        }

        public void GetTeamListByOwnerId(int userId, out List<DmsTeamDataEntity> teams)
        {
            teams = instance.DataProviderManager.DmsTeamDataProvider.Query(t => t.TeamOwner == userId).ToList();
        }
    }
}
