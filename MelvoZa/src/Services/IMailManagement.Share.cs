using MelvoZa.Share;

namespace MelvoZa.Services
{
    public partial interface IMailManagement
    {
        int SendShareMail(EDoc2Share share);
    }
}
