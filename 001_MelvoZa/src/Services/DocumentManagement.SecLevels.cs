using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// The security levels kept: none in this build (see GetSecurityLevel), so the list is emptied.
        /// </summary>
        public int GetSecLevelList(ref List<SecLevel> secLevels)
        {
            secLevels = new List<SecLevel>();
            return (int)Common.EDocErrorCode.Success;
        }
    }
}
