using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetSecLevelList(ref List<SecLevel> secLevels);

        int GetSecLevelList(string token, out List<SecLevel> secLevels);

        int CreateSecLevel(string token, SecLevel level, out int secLevelId);

        int ModifySecLevel(string token, SecLevel level);

        int DeleteSecLevel(string token, int secLevelId);
    }
}
