using System.Collections.Generic;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    /// <summary>
    /// Shares of files and folders.
    /// </summary>
    public partial interface IShareManagement
    {
        int GetShareById(string token, int shareId, out EDoc2Share share);

        int HashSharePermission(string token, int shareId, int permission, int fileId, out bool result);

        int GetShareToMyList(string token, out List<EDoc2Share> shares);

        int DeleteShare(string token, int shareId);
    }
}
