using System;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the encryption engine reports of a version whose content it encrypted or decrypted.
    /// </summary>
    public partial class EDoc2FileVerManagement
    {
        /// <summary>
        /// Marks the version's file as holding cipher text or not; a size (above 0) is the version's new size (and
        /// the file's, when it is its current version), an entity id the name its content is stored under.
        /// </summary>
        public int EncryptUpdateEntity(int fileVerId, bool fileCipherText, long fileSize, string fileEntityId)
        {
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            DmsFileDataEntity file = fileVer == null ? null : _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileVer.FileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            file.FileCipherText = fileCipherText;
            if (fileSize > 0)
            {
                fileVer.FileVerSize = fileSize;
                file.FileCurSize = file.FileCurVerId == fileVerId ? fileSize : file.FileCurSize;
            }
            fileVer.FilePhyStorageName = string.IsNullOrEmpty(fileEntityId) ? fileVer.FilePhyStorageName : fileEntityId;
            _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Records in the version's encryption record of the source region (made when there is none) the state the
        /// engine reports (0 done, 256 failed), which the engine's list of files to work on reads.
        /// </summary>
        public int EncryptedComplete(string token, int fileVerId, int status, int sourceRegionId, string address)
        {
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            DmsFileDataEntity file = fileVer == null ? null : _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileVer.FileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            var provider = _instance.DataProviderManager.DmsEncryptionDataProvider;
            DmsEncryptionDataEntity encryption = provider.SelectFirstOrDefault(e => e.FileVerId == fileVerId && e.RegionId == sourceRegionId)
                ?? new DmsEncryptionDataEntity { FileId = file.FileId, FileVerId = fileVerId, RegionId = sourceRegionId, CreateTime = DateTime.Now };
            encryption.FileState = file.FileState;
            encryption.EncryptState = status;
            if (encryption.Id == 0)
            {
                provider.Insert(encryption);
            }
            else
            {
                provider.Update(encryption);
            }
            return EDoc2WebCode.OK;
        }
    }
}
