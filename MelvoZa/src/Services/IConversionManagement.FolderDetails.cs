using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IConversionManagement
    {
        int GetCurPreviewFileVer(string token, IEDoc2File file, out IEDoc2FileVer fileVer);
    }
}
