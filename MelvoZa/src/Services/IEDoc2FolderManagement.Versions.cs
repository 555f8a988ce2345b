using System.Collections.Generic;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FolderManagement
    {
        int SetVersionStrategy(string token, int folderId, bool needApprove, int versionType, int mainVersionCount, int subVersionCount, bool strategyEnableMetaVer, bool checkOut, bool autoDelSubVer, bool autoDelVer, bool autoPubNewFile, bool autoDelOldVers, int overlayStrategy, bool enableSubVer);

        int AnewApplyFolderMetaData(string token, int folderId, List<IEDoc2MetaObjType> metaObjTypes, int docType, bool replace, bool allUpdate);

        int DeleteApplyFileMetaData(string token, int folderId, string[] typeIds);

        int GetDefFolderMetaTypesAndValues(string token, int folderId, int objType, out List<IEDoc2MetaObjType> metaObjTypes, bool onlySelf, out bool isPrevInherit);
    }
}
