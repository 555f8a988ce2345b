using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        IArchiveRecordManagement ArchiveRecordManagement { get; }

        IPluginInstallLogManagement PluginInstallLogManagement { get; }
    }
}
