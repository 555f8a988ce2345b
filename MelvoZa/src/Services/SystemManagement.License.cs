using MelvoZa.Common;
using MelvoZa.Dto;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        /// <summary>
        /// Takes a signed licence from the activation server. No licence key exists for this installation, so no
        /// signature can be verified: the licence stays unverified and the answer is Unsuccessful.
        /// </summary>
        public int UpdateLicense(string token, string signature, ref LicenseInfo licenseInfo)
        {
            licenseInfo = _instance.License;
            return (int)EDocErrorCode.Unsuccessful;
        }
    }
}
