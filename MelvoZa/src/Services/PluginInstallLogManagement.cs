using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.PluginInstall;
using NHibernate;

namespace MelvoZa.Services
{
    /// <summary>
    /// The client plug-in installation log, kept in table PluginInstallLog.
    /// </summary>
    public class PluginInstallLogManagement : EDoc2ServiceBase, IPluginInstallLogManagement, IBaseManagement
    {
        /// <summary>
        /// A page (from 1) of the installations whose address and version contain the texts given, of the plug-in
        /// types and states listed, in the time span (DateTime.MinValue leaves a bound out); empty texts and null lists
        /// leave a condition out. Newest first, oldest first when sortOrder is "asc".
        /// </summary>
        public int GetEntitiesInPages(int pageNum, int pageSize, string installAddress, string targetVersion, string[] pluginTypes, string[] status, DateTime start, DateTime end, string sortOrder, out int total, out IList<PluginInstallLog> logs)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<PluginInstallLogDataEntity> query = session.Query<PluginInstallLogDataEntity>();
                if (!string.IsNullOrEmpty(installAddress)) query = query.Where(l => l.InstallAddress.Contains(installAddress));
                if (!string.IsNullOrEmpty(targetVersion)) query = query.Where(l => l.TargetVersion.Contains(targetVersion));
                if (pluginTypes != null) query = query.Where(l => pluginTypes.Contains(l.PluginType));
                if (status != null) query = query.Where(l => status.Contains(l.Statu));
                if (start != DateTime.MinValue) query = query.Where(l => l.InstallTime >= start);
                if (end != DateTime.MinValue) query = query.Where(l => l.InstallTime <= end);
                total = query.Count();
                query = sortOrder == "asc" ? query.OrderBy(l => l.InstallTime) : query.OrderByDescending(l => l.InstallTime);
                logs = query.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList<PluginInstallLog>();
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
