using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The managements of the log archives and the plug-in installation log, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private IArchiveRecordManagement archiveRecordManagement;
        private IPluginInstallLogManagement pluginInstallLogManagement;

        public IArchiveRecordManagement ArchiveRecordManagement
        {
            get { return archiveRecordManagement ?? (archiveRecordManagement = Create<ArchiveRecordManagement>()); }
        }

        public IPluginInstallLogManagement PluginInstallLogManagement
        {
            get { return pluginInstallLogManagement ?? (pluginInstallLogManagement = Create<PluginInstallLogManagement>()); }
        }
    }
}
