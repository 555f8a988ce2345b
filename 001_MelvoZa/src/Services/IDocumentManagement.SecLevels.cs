using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetSecLevelList(ref List<SecLevel> secLevels);
    }
}
