using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        IEDoc2FileConflictManagement EDoc2FileConflictManagement { get; }
    }
}
