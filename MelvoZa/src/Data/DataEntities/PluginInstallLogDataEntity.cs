using MelvoZa.PluginInstall;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The client plug-in installation log (table PluginInstallLog).
    /// </summary>
    public class PluginInstallLogDataEntity : PluginInstallLog
    {
    }
}
