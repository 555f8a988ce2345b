using System;

namespace MelvoZa.Services
{
    public partial class ShareManagement
    {
        /// <summary>
        /// Whether the share (its id as the share code) lets the user preview the file now.
        /// </summary>
        public bool IsMatchSharePermission(int fileId, string shareCode, string token)
        {
            int.TryParse(shareCode, out int shareId);
            HashSharePermission(token, shareId, 8, fileId, out bool result);
            return result;
        }

        public bool IsMatchSecStrategy(int securityLevelId, string token)
        {
            throw new NotImplementedException();
        }
    }
}
