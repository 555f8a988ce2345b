using System;
using System.Collections.Generic;
using MelvoZa.PluginInstall;

namespace MelvoZa.Services
{
    /// <summary>
    /// The client plug-in installation log.
    /// </summary>
    public interface IPluginInstallLogManagement
    {
        int GetEntitiesInPages(int pageNum, int pageSize, string installAddress, string targetVersion, string[] pluginTypes, string[] status, DateTime start, DateTime end, string sortOrder, out int total, out IList<PluginInstallLog> logs);
    }
}
