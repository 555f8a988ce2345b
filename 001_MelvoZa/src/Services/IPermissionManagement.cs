using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    /// <summary>
    /// The security categories and levels of folders and files.
    /// </summary>
    public partial interface IPermissionManagement
    {
        int SetSecEntry(string token, SecEntry entry);
    }
}
