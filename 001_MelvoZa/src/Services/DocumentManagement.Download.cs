using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// What a download reads: the version whose content is sent and the files it names.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The version a download of the file sends, for a signed-in user: the version asked for (it must be
        /// one of the file's when a file is named), else the file's current version.
        /// </summary>
        public int GetPhysicalFileVer(string token, int fileId, int fileVerId, int requiredPermission, out IEDoc2FileVer fileVer)
        {
            fileVer = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            if (fileVerId <= 0)
            {
                DmsFileDataEntity file = GetFileEntity(fileId);
                if (file == null)
                {
                    return EDoc2WebCode.DS_FileNotFound;
                }
                fileVerId = file.FileCurVerId;
            }
            result = GetFileVerById(fileVerId, out fileVer);
            if (result == (int)EDocErrorCode.Success && fileId > 0 && fileVer.File_Id != fileId)
            {
                fileVer = null;
                result = EDoc2WebCode.DS_FileVersionNotFoundById;
            }
            return result;
        }

        /// <summary>
        /// The files of a list of ids ("3,5,8") that exist, in the list's order (none for no list).
        /// </summary>
        public int GetFileByFileIds(string token, string fileIds, out List<IEDoc2File> fileList)
        {
            fileList = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                fileList = (fileIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => ToFile(GetFileEntity(Convert.ToInt32(id))))
                    .Where(file => file != null)
                    .ToList();
            }
            return result;
        }
    }
}
