using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    public partial interface IShareManagement
    {
        int AddShare(string token, EDoc2Share share, ref int shareId, string messageContext, ref string ids, ref int num);

        int ChangeShare(string token, EDoc2Share share, string messageContext);

        int GetShareToMyList(string token, int pageIndex, int pageSize, out List<EDoc2Share> shares, out int count);

        int GetFolderChildren(string token, int folderId, int pageIndex, ref int pageSize, out int itemCount, out List<IEDoc2Folder> folderList, out List<IEDoc2File> fileList);
    }
}
