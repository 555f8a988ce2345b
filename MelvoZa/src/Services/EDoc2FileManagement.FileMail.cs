using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// The version of the id (a file's current version); null when there is none.
        /// </summary>
        public IEDoc2FileVer GetCurrentVersion(int fileVerId, int fileType)
        {
            _instance.DocumentManagement.GetFileVerById(fileVerId, out IEDoc2FileVer fileVer);
            return fileVer;
        }
    }
}
