using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int fileMetadataMaintenance(string token, int fileId, bool isNewVersion);

        int GetMetaTypesAndValues(int fileId, ref List<IEDoc2MetaObjType> metaObjTypes);

        int CreateSysMetaData(string token, List<IEDoc2MetaObjType> metaObjTypes, int fileId, ref int lastVerId);

        int UpdataFileMetaData(string token, List<IEDoc2MetaObjType> metaObjTypes, int fileId, ref int lastVerId);

        IVersionStrategy GetVersionStrategy(int folderId);

        int CheckInFileVersion(string token, string remark, int fileId);
    }
}
