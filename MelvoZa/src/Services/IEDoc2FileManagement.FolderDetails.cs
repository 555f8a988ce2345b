using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int getAttachByAttachId(int attachId, out IEDoc2FileAttach attach);

        int DelTagByUserIdTagName(int userId, string tagName);
    }
}
