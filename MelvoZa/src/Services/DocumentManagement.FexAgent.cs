using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Services
{
    /// <summary>
    /// The file-exchange agent's packages: the folder the agent takes them from (setting FexAgentFilePath, else
    /// "fex" under the storage root), and the zip packages of files and folders put there for it.
    /// </summary>
    public partial class DocumentManagement
    {
        private const string FexAgentFilePathSetting = "FexAgentFilePath";

        /// <summary>
        /// Packs the files and the folders (with all below them but their shortcuts, which hold no content, each folder a
        /// folder of the zip) into the zip package ZipName (a new name when none is given) in the agent's folder.
        /// </summary>
        public int ZipFileOrFolder(string token, string strJson, FexAgentInfo fexAgentInfo)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            _instance.SystemManagement.GetConfigValue(token, FexAgentFilePathSetting, out string folder);
            folder = string.IsNullOrEmpty(folder) ? Path.Combine(RegionConfig.GetLocalRootPath(), "fex") : folder;
            string zipName = string.IsNullOrEmpty(fexAgentInfo.ZipName) ? Guid.NewGuid().ToString("N") + ".zip" : Path.GetFileName(fexAgentInfo.ZipName);
            Directory.CreateDirectory(folder);
            string zipPath = Path.Combine(folder, zipName);
            using (var zip = new ZipArchive(File.Create(zipPath), ZipArchiveMode.Create))
            {
                result = ZipEntries(token, zip, fexAgentInfo);
            }
            if (result != (int)EDocErrorCode.Success)
            {
                File.Delete(zipPath);
            }
            return result;
        }

        /// <summary>
        /// Sets the folder the agent takes the zip packages from (the default one for an empty path).
        /// </summary>
        public int FexAgentFileSave(string path)
        {
            return _instance.SystemManagement.SetConfigValue(null, FexAgentFilePathSetting, path);
        }

        private int ZipEntries(string token, ZipArchive zip, FexAgentInfo fexAgentInfo)
        {
            foreach (int fileId in fexAgentInfo.FileIds)
            {
                int result = GetFileById(token, fileId, out IEDoc2File file);
                result = result == (int)EDocErrorCode.Success ? ZipFile(token, zip, file, string.Empty) : result;
                if (result != (int)EDocErrorCode.Success)
                {
                    return result;
                }
            }
            foreach (int folderId in fexAgentInfo.FolderIds)
            {
                int result = GetFolderById(token, folderId, out IEDoc2Folder folder);
                result = result == (int)EDocErrorCode.Success ? ZipFolder(token, zip, folder, string.Empty) : result;
                if (result != (int)EDocErrorCode.Success)
                {
                    return result;
                }
            }
            return (int)EDocErrorCode.Success;
        }

        private int ZipFolder(string token, ZipArchive zip, IEDoc2Folder folder, string zipFolder)
        {
            string path = zipFolder + folder.FolderName + "/";
            zip.CreateEntry(path);
            GetChildFileList(token, folder.FolderId, out List<IEDoc2File> files);
            foreach (IEDoc2File file in files.Where(f => f.FileType != (int)EDoc2File.FileTypeEnum.ShortCut))
            {
                int result = ZipFile(token, zip, file, path);
                if (result != (int)EDocErrorCode.Success)
                {
                    return result;
                }
            }
            GetChildFolderList(token, folder.FolderId, out List<IEDoc2Folder> folders);
            foreach (IEDoc2Folder child in folders)
            {
                int result = ZipFolder(token, zip, child, path);
                if (result != (int)EDocErrorCode.Success)
                {
                    return result;
                }
            }
            return (int)EDocErrorCode.Success;
        }

        private int ZipFile(string token, ZipArchive zip, IEDoc2File file, string zipFolder)
        {
            int result = _instance.RuleStorageManagement.GetDownloadRuleResult(token, file.FileCurVerId, out RuleStorageResult rule);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            using (Stream entry = zip.CreateEntry(zipFolder + file.FileName).Open())
            {
                FADownloadResult read = FileAgentBase.Create(FA.FAInstance, _instance)
                    .DownloadFileAsync(token, rule.RegionId, new FAInput(file.FileCurVerId, FileStorageType.FILE_DATA, rule, file.FileName), entry).Result;
                return read.IsSuccess ? (int)EDocErrorCode.Success : read.EDoc2ErrorCode;
            }
        }
    }
}
