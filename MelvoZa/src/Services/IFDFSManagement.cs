using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// Where each file version is stored.
    /// </summary>
    public partial interface IFDFSManagement
    {
        int GetFileStorageInfo(int fileVerId, int regionId, out EDoc2FileStorageInfo fileStorageInfo);

        int GetFileStorageInfo(int fileVerId, out System.Collections.Generic.IList<EDoc2FileStorageInfo> fileStorageInfos);

        int CreateFileStorageAndEntityInfo(ref EDoc2FileStorageInfo fileStorageInfo);

        int GetConversionFileStorageInfo(int fileVerId, int regionId, string convFileName, out EDoc2FileStorageInfo fileStorageInfo);
    }
}
