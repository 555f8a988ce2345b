using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// Released versions of the client packages and their upgrading strategies.
    /// </summary>
    public partial interface ISystemManagement
    {
        int GetUpdatedVersion(string token, int clientType, int platform, out EDoc2UpdatedVersion version);

        int GetUpdatedVersion(string token, int clientType, out EDoc2UpdatedVersion version);

        int AddUpdatedVersion(string token, int clientType, string versionNumber, DateTime releaseTime, string remarks, string fileName);

        int UpdateUpdatedVersion(string token, string versionId, string remarks);

        int GetUpgradingStrategyByType(string token, int clientType, out List<EDoc2UpgradingStrategy> strategies);
    }
}
