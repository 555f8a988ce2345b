using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The files of a publication as its visitors see them.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetFilePublisInfoByCode(string token, string code, string argsXml, out IEDoc2FilePublish publish, out IDocListInfo docListInfo);

    }
}
