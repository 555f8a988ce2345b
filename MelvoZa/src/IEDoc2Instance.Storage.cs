using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        ISingleInstanceFileStatisticsManagement SingleInstanceFileStatisticsManagement { get; }

        IUnionSyncManagement UnionSyncManagement { get; }
    }
}
