using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The management of file conflicts, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private IEDoc2FileConflictManagement eDoc2FileConflictManagement;

        public IEDoc2FileConflictManagement EDoc2FileConflictManagement
        {
            get { return eDoc2FileConflictManagement ?? (eDoc2FileConflictManagement = Create<EDoc2FileConflictManagement>()); }
        }
    }
}
