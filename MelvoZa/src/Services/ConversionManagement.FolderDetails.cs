using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class ConversionManagement
    {
        /// <summary>
        /// The version of the file that its preview shows: the current version, or the last one while it has none.
        /// </summary>
        public int GetCurPreviewFileVer(string token, IEDoc2File file, out IEDoc2FileVer fileVer)
        {
            return _instance.DocumentManagement.GetFileVerById(file.FileCurVerId > 0 ? file.FileCurVerId : file.FileLastVerId, out fileVer);
        }
    }
}
