using System;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// The version of the file that an editor on the client opens (its last one), the file's state and who has it
        /// checked out, and the checked-out version (0 when it is not checked out).
        /// </summary>
        public int GetExtEditFileVer(string token, int fileId, ref int checkOutVerId, ref int fileState, ref string currentOperator, ref IEDoc2FileVer fileVer)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            fileState = file.FileState;
            currentOperator = file.FileCurrentOperatorName;
            checkOutVerId = file.FileState == (int)EDoc2FileStatus.CheckedOut ? file.FileLastVerId : 0;
            return GetFileVerById(file.FileLastVerId, out fileVer);
        }

        /// <summary>
        /// The current version of the file.
        /// </summary>
        public int GetFileVerByFileId(int fileId, ref IEDoc2FileVer fileVer)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            return GetFileVerById(file.FileCurVerId, out fileVer);
        }

        /// <summary>
        /// Renames the file and sets its remark as RenameFile does, then its security level, code and dates.
        /// </summary>
        public int UpdateFileInfo(string token, int fileId, string fileName, string fileCode, string remark, int securityLevelId, DateTime effectiveTime, DateTime expirationTime)
        {
            int result = RenameFile(token, fileId, fileName, remark);
            if (result == (int)EDocErrorCode.Success)
            {
                DmsFileDataEntity file = GetFileEntity(fileId);
                file.SecurityLevelId = securityLevelId;
                file.FileCode = fileCode;
                file.FileEffectiveTime = effectiveTime;
                file.FileExpirationTime = expirationTime;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            return result;
        }

        /// <summary>
        /// The progress of an operation in percent: the operations of this build run to their end before they answer,
        /// so every one is at 100.
        /// </summary>
        public int GetProgress(string token, string taskId, out string progress)
        {
            progress = "100";
            return CheckToken(token);
        }

    }
}
