/*
 * Manages the temporary files that editors save for a file version, and turns the newest one into
 * a new document version. Temp files sit in a root directory chosen per edit type by
 * EDoc2Utility.GetTempFileRootPath and match the pattern "{fileVerId}-temp*". A copy named
 * "{fileVerId}{extension}" may sit beside them. UpdateFileVersionByTempFile runs four steps in
 * order. GetTempInfoAndCheckTempFile finds and measures the file. StartUpdateFileVersionByTempFile
 * checks permission and storage rules and creates the version record. UpdateFileBlockByTempFile
 * writes the bytes through the file agent. EndUpdateFileByTempFile completes the version and
 * removes the old version's temp files. On a region server the start and end steps run locally;
 * elsewhere they are posted to the primary region.
 */
using MelvoZa.Api.Region;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;
using MelvoZa.Package.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Services;
using MelvoZa.Region;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MelvoZa.Common.HttpRequest;

namespace MelvoZa.Website.Core
{
    public class TempFileUtils
    {
        /// <summary>
        /// Per-thread; every method below reassigns it from the edit type before use, so
        /// concurrent requests on other threads do not see each other's directory.
        /// </summary>
        [ThreadStatic]
        private static string FileVerTempDirPath = Path.Combine(AppContext.BaseDirectory, "wwwroot", "external", "edit");

        #region 工具方法（判断临时文件之前验证）

        /// <summary>
        /// 根据文件版本Id判断是否存在该版本的临时文件  支持Word、Excel、Pdf等
        /// </summary>
        public static bool IsExitsTempFileByVerId(string token, EDoc2EditType edoc2EditType, int fileVerId)
        {
            // Unlike the methods below, which return an error code, a missing file version here
            // throws an exception whose message is the code's text.
            FileVerTempDirPath = EDoc2Utility.GetTempFileRootPath(edoc2EditType);
            //文件不存在时，返回文件不存在错误  
            var fileVer = RegionApi.GetFileVerById(fileVerId);
            if (fileVer == null)
            {
                throw new Exception(EDoc2WebCode.DS_FileVersionNotFoundById.ToString());
            }

            // The search pattern must match from the start of the name. For fileVerId 42,
            // "42-temp*" matches "42-temp.docx" but not "142-temp.docx".
            var fileName = $"{fileVerId}-temp*";
            if (!Directory.Exists(FileVerTempDirPath))
                return false;

            var fileVerTempFileList = Directory.GetFiles(FileVerTempDirPath, fileName, SearchOption.TopDirectoryOnly);
            if (fileVerTempFileList.Count() == 0)
                return false;

            return true;

        }

        /// <summary>
        /// 根据文件版本Id删除所有该文件版本的临时文件。适用于第三方控件直接保存的文件  支持Word、Excel、Pdf等
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileVerId"></param>
        /// <returns></returns>
        public static int DeteleTempFileByVerId(string token, EDoc2EditType edoc2EditType, int fileVerId)
        {

            // Returns 0 after deleting, or an error code when the version, the directory or any
            // matching temp file is missing. Deleting is best effort: a temp file that cannot be
            // deleted is skipped silently.
            FileVerTempDirPath = EDoc2Utility.GetTempFileRootPath(edoc2EditType);

            int result = 0;
            //文件不存在时，返回文件不存在错误  
            var fileVer = RegionApi.GetFileVerById(fileVerId);
            if (fileVer == null)
            {
                return result = EDoc2WebCode.DS_FileVersionNotFoundById;
            }

            var fileName = $"{fileVerId}-temp*";
            if (!Directory.Exists(FileVerTempDirPath))
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;

            var fileVerTempFileList = Directory.GetFiles(FileVerTempDirPath, fileName, SearchOption.TopDirectoryOnly);
            if (fileVerTempFileList.Count() == 0)
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;

            foreach (var i in fileVerTempFileList)
            {
                try
                {
                    File.Delete(i);
                }
                catch
                {

                }
            }
            //如果转换过源文件，原文件也一并删除
            var fileVerExtNameTransSrcFile = Path.Combine(FileVerTempDirPath, $"{fileVerId}{fileVer.File_VerExtName}"); // 备份文件名 
            if (File.Exists(fileVerExtNameTransSrcFile))
                File.Delete(fileVerExtNameTransSrcFile);

            return result;
        }

        // 获取最新的临时文件路径
        public static int GetTempFilePathByVerId(string token, EDoc2EditType edoc2EditType, int fileVerId, out string tempfilePath, out bool isDiffTempFile)
        {
            // Both out values are assigned before any return, so callers can read them on every
            // error path.
            isDiffTempFile = false;
            FileVerTempDirPath = EDoc2Utility.GetTempFileRootPath(edoc2EditType);
            tempfilePath = "";
            int result = 0;
            //文件不存在时，返回文件不存在错误  
            var fileVer = RegionApi.GetFileVerById(fileVerId);
            if (fileVer == null)
            {
                return result = EDoc2WebCode.DS_FileVersionNotFoundById;
            }

            var fileName = $"{fileVerId}-temp*";
            if (!Directory.Exists(FileVerTempDirPath))
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;

            var fileVerTempFileList = Directory.GetFiles(FileVerTempDirPath, fileName, SearchOption.TopDirectoryOnly);
            if (fileVerTempFileList.Count() == 0)
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;

            //根据时间戳排序，取最新的那个  
            tempfilePath = fileVerTempFileList.ToList().OrderByDescending(d => d).FirstOrDefault();

            if (string.IsNullOrEmpty(tempfilePath))//未获取到任何临时文件  
            {
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;
            }

            // A ".patch" extension, compared case-insensitively, marks the file as a diff rather
            // than a full document.
            if (Path.GetExtension(tempfilePath).ToLower() == ".patch")
            {
                isDiffTempFile = true;
            }

            // For Excel edits the chosen temp file is also copied over "{fileVerId}{extension}",
            // the same name DeteleTempFileByVerId removes. If the copy fails, DS_Unknown is
            // returned even though tempfilePath has already been set.
            if (edoc2EditType == EDoc2EditType.Excel)
            {
                //如果文件的修改类型是Excel模式，将临时文件复制为备份文件
                try
                {
                    var fileVerExtNameTransSrcFile = System.IO.Path.Combine(FileVerTempDirPath, $"{fileVerId}{fileVer.File_VerExtName}"); // 备份文件名 
                    System.IO.File.Copy(tempfilePath, fileVerExtNameTransSrcFile, true);
                }
                catch
                {
                    return EDoc2WebCode.DS_Unknown;
                }
            }

            return result;

        }

        /// <summary>
        /// 获取最新的临时文件内容
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileVerId"></param>
        /// <returns>0：成功，701文件版本不存在，4401临时文件不存在，9未知异常</returns>
        public static int GetTempFileBytes(string token, EDoc2EditType edoc2EditType, int fileVerId, out byte[] blockData)
        {
            // Path selection, including the Excel backup copy, is delegated to
            // GetTempFilePathByVerId. On any non-OK code blockData is an empty array, never null.
            var result = GetTempFilePathByVerId(token, edoc2EditType, fileVerId, out string tempfilePath, out bool isDiffTempFile);
            if (result != EDoc2WebCode.OK)
            {
                blockData = new byte[0];
                return result;
            }
            // Reads the whole file into memory in one call.
            blockData = File.ReadAllBytes(tempfilePath);
            return result;
        }

        /// <summary>
        /// 根据文件版本Id获取所有该文件版本临时目录中所有的文件名
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileVerId"></param>
        /// <returns></returns>
        public static int GetAllTempFileNameByVerId(string token, EDoc2EditType edoc2EditType, int fileVerId, out List<string> fileNameList)
        {

            // Same checks as the other lookups. On success the list holds bare file names without
            // the directory; on an error it is empty.
            FileVerTempDirPath = EDoc2Utility.GetTempFileRootPath(edoc2EditType);

            int result = 0;
            fileNameList = new List<string>();
            //文件不存在时，返回文件不存在错误  
            var fileVer = RegionApi.GetFileVerById(fileVerId);
            if (fileVer == null)
            {
                return result = EDoc2WebCode.DS_FileVersionNotFoundById;
            }

            var fileName = $"{fileVerId}-temp*";
            if (!Directory.Exists(FileVerTempDirPath))
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;

            var fileVerTempFileList = Directory.GetFiles(FileVerTempDirPath, fileName, SearchOption.TopDirectoryOnly);
            if (fileVerTempFileList.Count() == 0)
                return result = EDoc2WebCode.DS_FileNameNotFoundByDir;

            fileNameList = fileVerTempFileList.ToList().Select(d => Path.GetFileName(d)).ToList();

            return result;
        }

        /// <summary>
        /// 保存临时文件流信息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="stream">文件内容信息</param>
        /// <returns></returns>
        public static int SaveTempFileStreamByVerId(string token, Stream stream, int fileVerId)
        {
            // Always writes under the Word edit-type root, whatever the document type, and creates
            // that directory if it is missing.
            FileVerTempDirPath = EDoc2Utility.GetTempFileRootPath(EDoc2EditType.Word);

            FileStream tempFileStream;
            bool isDiffTempFile = false;
            string tempFileName = "";


            if (!Directory.Exists(FileVerTempDirPath))
            {
                Directory.CreateDirectory(FileVerTempDirPath);
            }

            //文件不存在时，返回文件不存在错误  
            var fileVer = RegionApi.GetFileVerById(fileVerId);
            if (fileVer == null)
            {
                return EDoc2WebCode.DS_FileVersionNotFoundById;
            }

            var fileName = $"{fileVerId}-temp*";
            var fileVerTempFileList = Directory.GetFiles(FileVerTempDirPath, fileName, SearchOption.TopDirectoryOnly);
            // Name choice: when more than one temp file already exists for this version, a
            // timestamped name is built. Otherwise the plain temp name from BuildTempFileName is
            // used. FileMode.Create below truncates any existing file with the chosen name.
            if (isDiffTempFile)
            {
                tempFileName = EDoc2Utility.BuildTempFileNameIncludeTimeStamp(fileVerId, fileVer.File_VerExtName + ".patch");
            }
            else if (fileVerTempFileList.Length > 1)
            {
                tempFileName = EDoc2Utility.BuildTempFileNameIncludeTimeStamp(fileVerId, fileVer.File_VerExtName);
            }
            else
            {
                tempFileName = EDoc2Utility.BuildTempFileName(fileVerId, fileVer.File_VerExtName);
            }

            var fileLocalPathName = Path.Combine(FileVerTempDirPath, tempFileName);
            try
            {
                tempFileStream = new FileStream(fileLocalPathName, FileMode.Create, FileAccess.Write, FileShare.Write);
            }
            catch (IOException)
            {
                tempFileName = EDoc2Utility.BuildTempFileNameIncludeTimeStamp(fileVerId, fileVer.File_VerExtName);
                fileLocalPathName = Path.Combine(FileVerTempDirPath, tempFileName);

                tempFileStream = new FileStream(fileLocalPathName, FileMode.Create, FileAccess.Write, FileShare.Write);
            }

            // Copies from the stream's current position to its end; the caller's stream is not
            // closed here.
            stream.CopyTo(tempFileStream);
            tempFileStream.Flush();
            tempFileStream.Close();

            return EDoc2WebCode.OK;
        }

        #endregion


        #region 通过临时文件更新文档

        /// <summary>
        /// 通过临时文件更新文档
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileVerId"></param>
        /// <param name="strategy"></param>
        /// <param name="tempFileName"></param>
        /// <returns>0：成功，其他为错误码</returns>
        public static int UpdateFileVersionByTempFile(string token, int fileVerId, string strategy, string fileRemark, string tempFileName = "")
        {
            Stream stream = null;
            // Convenience overload that discards the out stream.
            return UpdateFileVersionByTempFile(token, fileVerId, strategy, fileRemark, out stream, tempFileName);
        }

        /// <summary>
        /// 通过临时文件更新文档
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileVerId"></param>
        /// <param name="strategy"></param>
        /// <param name="stream">文件内容信息</param>
        /// <param name="tempFileName"></param>
        /// <returns>0：成功，其他为错误码</returns>
        public static int UpdateFileVersionByTempFile(string token, int fileVerId, string strategy, string fileRemark, out Stream stream, string tempFileName = "")
        {
            stream = null;
            // The temp file is always looked up under the Word edit-type root, matching where
            // SaveTempFileStreamByVerId writes.
            var edoc2EditType = EDoc2EditType.Word;
            //获取临时文件信息并验证权限及临时文件合法性  
            int iResCode = GetTempInfoAndCheckTempFile(token, fileVerId, tempFileName, edoc2EditType, out long length, out string tempFilePath);
            if (iResCode != EDoc2WebCode.OK)
            {
                return iResCode;
            }

            int fileId = 0;
            int fileVerCreateId = 0;

            //开始更新文档（修改数据库）  
            RuleStorageResult ruleStorageResult = null;
            FileVerValueInfo fileVerCreated = null;
            string resultStrategy = "";
            //直读模式流程
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.RegionServer)
            {
                iResCode = StartUpdateFileVersionByTempFile(token, fileVerId, length, strategy, fileRemark, out fileId
                    , out ruleStorageResult, out fileVerCreated, out resultStrategy);
            }
            else
            {
                IDictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("module", "FileManager");
                dict.Add("fun", "StartUpdateFileVersionByTempFile");
                dict.Add("token", token);
                dict.Add("fileVerId", fileVerId.ToString());
                dict.Add("length", length.ToString());
                dict.Add("strategy", strategy);
                dict.Add("fileRemark", fileRemark);
                var rsobj = Common.HttpRequest.ApiRequest.Post(RegionConfig.PrimaryUrl, "WebCore", dict, true);
                // Each out value is read from the response dictionary only if its key is present.
                // Missing keys leave the defaults set above. ruleStorageResult and fileVerCreated
                // arrive as JSON text and are deserialized.
                if (rsobj.Dict.TryGetValue("result", out object tmpv))
                {
                    iResCode = int.Parse(tmpv.ToString());

                    if (rsobj.Dict.TryGetValue("ruleStorageResult", out object dtmpv1))
                    {
                        ruleStorageResult = JsonConvert.DeserializeObject<RuleStorageResult>(dtmpv1.ToString());
                    }

                    if (rsobj.Dict.TryGetValue("fileId", out object dtmpv2))
                    {
                        int.TryParse(dtmpv2.ToString(), out fileId);
                    }

                    if (rsobj.Dict.TryGetValue("fileVerCreated", out object dtmpv3))
                    {
                        fileVerCreated = JsonConvert.DeserializeObject<FileVerValueInfo>(dtmpv3.ToString());
                    }

                    if (rsobj.Dict.TryGetValue("resultStrategy", out object dtmpv4))
                    {
                        resultStrategy = Convert.ToString(dtmpv4);
                    }
                }
            }
            if (iResCode != EDoc2WebCode.OK)
            {
                return iResCode;
            }
            // The id of the newly created version is used to write the file blocks and to complete
            // the update.
            fileVerCreateId = fileVerCreated.FileVerId;

            //更新文件块  
            iResCode = UpdateFileBlockByTempFile(token, fileId, fileVerCreateId,
                tempFilePath, ruleStorageResult, out stream);
            if (iResCode != EDoc2WebCode.OK)
            {
                return iResCode;
            }

            //完成更新文件版本（若旧版文件以无任何引用则删除旧的文件块）  
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.RegionServer)
            {
                iResCode = EndUpdateFileByTempFile(token, fileVerId, fileVerCreateId, fileId, length,
                                fileRemark, resultStrategy, edoc2EditType);
            }
            else
            {
                IDictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("module", "FileManager");
                dict.Add("fun", "EndUpdateFileByTempFile");
                dict.Add("token", token);
                dict.Add("fileVerId", fileVerId.ToString());
                dict.Add("fileVerCreateId", fileVerCreateId.ToString());
                dict.Add("fileId", fileId.ToString());
                dict.Add("length", length.ToString());
                dict.Add("fileRemark", fileRemark);
                dict.Add("strategy", resultStrategy);
                dict.Add("edoc2EditType", ((int)edoc2EditType).ToString());
                var rsobj = Common.HttpRequest.ApiRequest.Post(RegionConfig.PrimaryUrl, "WebCore", dict, true);
                if (rsobj.Dict.TryGetValue("result", out object tmpv))
                {
                    // An unparseable result value makes TryParse set iResCode to 0.
                    int.TryParse(tmpv.ToString(), out iResCode);
                }
            }


            return iResCode;
        }

        /// <summary>
        /// Returns DS_FileNameNotFoundByDir when the file is missing or a given name resolves
        /// outside the root directory. It throws if reading the file size fails. The
        /// fileVerTempDirPath parameter is not read; the root always comes from the edit type.
        /// </summary>
        public static int GetTempInfoAndCheckTempFile(string token, int fileVerId, string tempFileName, EDoc2EditType edoc2EditType, out long length, out string tempFilePath, string fileVerTempDirPath = "")
        {
            length = 0;
            tempFilePath = "";
            FileVerTempDirPath = EDoc2Utility.GetTempFileRootPath(edoc2EditType);
            int result = 0;

            if (string.IsNullOrEmpty(tempFileName))
            {
                // With no name given, the newest temp file for the version is used; for Excel this
                // also refreshes the backup copy.
                result = GetTempFilePathByVerId(token, edoc2EditType, fileVerId, out string tempfilePath, out bool isDiffTempFile);
                if (result != 0)
                    return result;

                tempFilePath = tempfilePath;
            }
            else
            {
                // A caller-supplied name is combined with the root and must still resolve inside
                // it. For example, "../x.docx" under root "/data/edit" becomes "/data/x.docx" and
                // is rejected.
                tempFilePath = Path.Combine(FileVerTempDirPath, tempFileName);
                if (!IsPathInDirectory(tempFilePath, FileVerTempDirPath))
                {
                    return EDoc2WebCode.DS_FileNameNotFoundByDir;
                }
            }
            if (!File.Exists(tempFilePath))
            {
                return EDoc2WebCode.DS_FileNameNotFoundByDir;
            }
            try
            {
                var file = new System.IO.FileInfo(tempFilePath);
                length = file.Length;
            }
            catch (Exception ex)
            {
                throw new Exception("获取临时文件大小时出错！ex:" + ex);
            }
            return result;
        }

        /// <summary>
        /// All out values are reset first so callers see defaults on every early return. A local
        /// agent gets WebNeedProxy and must forward the call to a region server.
        /// </summary>
        public static int StartUpdateFileVersionByTempFile(string token, int fileVerId, long length, string strategy, string fileRemark,
            out int fileId, out RuleStorageResult ruleStorageResult, out FileVerValueInfo fileVerCreated, out string resultStrategy)
        {
            fileId = 0;
            fileVerCreated = null;
            ruleStorageResult = null;
            resultStrategy = "";

            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.LocalAgent)
            {
                return EDoc2WebCode.WebNeedProxy;
            }

            //取得源文件信息  
            IEDoc2FileVer fileVer;
            int result = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, out fileVer);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }


            string fileName = fileVer.File_VerName;
            fileId = fileVer.File_Id;

            // A version whose file id is 0 throws instead of returning a code.
            if (fileId == 0)
            {
                throw new Exception("FileId不能为空！");

            }
            IEDoc2File file;
            result = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }

            string fileExt = Path.GetExtension(fileName);


            //文件是否已签出，是否可更新检查
            int permission;
            result = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out permission);
            // Check-in permission is a bit flag. The call fails unless that bit is set in the
            // computed permission mask.
            if ((permission & FilePermission.FilePermission_CheckIn) != FilePermission.FilePermission_CheckIn)
            {
                return EDoc2WebCode.DS_AccessDenyed;
            }
            int regionId;

            //取得当前文件夹的版本策略  
            IVersionStrategy verStrategy;
            int strategyType;
            // An empty strategy is filled from the folder's version strategy: 0 overlays the
            // latest version, 1 is a major upgrade and 2 is a minor upgrade. Any other type leaves
            // the strategy empty.
            if (String.IsNullOrEmpty(strategy))
            {

                result = WebsiteUtility.Instance.EDoc2FolderManagement
                    .GetVersionStrategy(file.FilePath, out verStrategy);
                strategyType = verStrategy.VersionType;

                switch (strategyType)
                {
                    case 0:
                        strategy = "overlayLatestVersion";
                        break;
                    case 1:
                        strategy = "majorUpgrade";
                        break;
                    case 2:
                        strategy = "minorUpgrade";
                        break;
                }
            }
            resultStrategy = strategy;
            //弹性存储检查
            result = WebsiteUtility.Instance.RuleStorageManagement
                .GetUploadRuleResult(token, file.ParentFolderId, file.FileId, length, true, 0, out ruleStorageResult);
            // Any storage rule outcome other than Pass throws. A DmsError throws its DMS error
            // code; other outcomes throw the rule code's name.
            if (result != EDoc2WebCode.OK || ruleStorageResult.RuleStorageCode != RuleStorageCode.Pass)
            {
                if (ruleStorageResult.RuleStorageCode == RuleStorageCode.DmsError)
                    throw new Exception(ruleStorageResult.DmsErrorCode.ToString());
                throw new Exception(ruleStorageResult.RuleStorageCode.ToString());
            }
            regionId = ruleStorageResult.RegionId;

            //创建新的版本  
            if (strategy == "minorUpgrade")
            {
                result = WebsiteUtility.Instance.DocumentManagement.CreateFileSubVersion(regionId, token, fileId,
                    length, fileName, fileExt, 0, out fileVerCreated);
            }
            else
            {
                result = WebsiteUtility.Instance.DocumentManagement.CreateFileVersion(regionId, token, fileId,
                    length, fileName, fileExt, 0, out fileVerCreated, strategy: strategy);
            }

            // When a version name clash is reported, the file's checkout is undone and creation is
            // retried once with the same arguments. If the undo itself fails, its code replaces
            // the clash code and goes to the switch below.
            if (result == EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder)
            {
                //取消签出
                result = WebsiteUtility.Instance.EDoc2FileManagement.AdminUndoCheckedOutFileVersion(token, fileId);
                if (result == EDoc2WebCode.OK)
                {
                    //重新创建版本

                    if (strategy == "minorUpgrade")
                    {
                        result = WebsiteUtility.Instance.DocumentManagement.CreateFileSubVersion(regionId, token, fileId,
                            length, fileName, fileExt, 0, out fileVerCreated);
                    }
                    else
                    {
                        result = WebsiteUtility.Instance.DocumentManagement.CreateFileVersion(regionId, token, fileId,
                            length, fileName, fileExt, 0, out fileVerCreated, strategy: strategy);
                    }
                }
            }
            // OK, 709 and a remaining name clash all continue to the null check. Every other code
            // is returned to the caller.
            switch (result)
            {
                case EDoc2WebCode.OK: //正常更新版本
                    break;
                case 709:
                    break;
                case EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder:
                    break;
                default:
                    return result;
            }

            if (fileVerCreated == null)
            {
                throw new Exception(SR.GetString("Error_FileLastVersionNotFound"));
            }
            // Records storage and entity information for the new version, taking region, storage
            // id and platform from the rule result.
            CreateFileStorageAndEntityInfo(new IEDoc2FileVer
            {
                File_Size = fileVerCreated.FileSize,
                File_VerId = fileVerCreated.FileVerId,
                File_VerName = fileVerCreated.FileName,
            }, ruleStorageResult);
            return EDoc2WebCode.OK;
        }

        public static int UpdateFileBlockByTempFile(string token, int fileId, int fileVerCreateId, string tempFilePath, RuleStorageResult ruleStorageResult, out Stream stream)
        {
            stream = null;
            //FileAgent
            IFileAgent fileAgent = RegionApi.CreateFileAgent();

            // The write targets the new version id as a normal file with empty name and hashes,
            // and FileId set explicitly.
            FAInput fileINput = new FAWriteFileInput(fileVerCreateId, FileStorageType.NormalFile, ruleStorageResult, "", "", 0)
            {
                FileId = fileId
            };
            using (Stream tempFileStream = File.OpenRead(tempFilePath))
            {
                // Blocks on the asynchronous write while the temp file stream is open. A failed
                // write is logged with the path and reported as DS_Unknown.
                var result = fileAgent.WriteFileAsync(token, RegionConfig.CurrentRegion.RegionId, fileINput, tempFileStream).Result;
                if (!result.IsSuccess)
                {
                    LogManager.Info($"UpdateFileBlockByTempFile error tempFilePath={tempFilePath}");
                    return EDoc2WebCode.DS_Unknown;
                }
            }

            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// A local agent gets WebNeedProxy. Otherwise the strategy string is mapped to the update
        /// enum, with any unrecognised value, including empty, mapping to None.
        /// </summary>
        public static int EndUpdateFileByTempFile(string token, int oldFileVerId, int createFileVerId, int fileId, long length,
            string fileRemark, string strategy, EDoc2EditType edoc2EditType)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.LocalAgent)
            {
                return EDoc2WebCode.WebNeedProxy;
            }
            //完成文件版本的更新  
            EdocFileVerUpdateStrategy edocFileVerUpdateStrategy;
            switch (strategy)
            {
                case "publishMajorVersion":
                    edocFileVerUpdateStrategy = EdocFileVerUpdateStrategy.PublishMajorVersion;
                    break;
                case "overlayLatestVersion":
                    edocFileVerUpdateStrategy = EdocFileVerUpdateStrategy.OverlayCurrentVersion;
                    break;
                case "minorUpgrade":
                    edocFileVerUpdateStrategy = EdocFileVerUpdateStrategy.MinorUpgrade;
                    break;
                case "majorUpgrade":
                    edocFileVerUpdateStrategy = EdocFileVerUpdateStrategy.MajorUpgrade;
                    break;
                default:
                    edocFileVerUpdateStrategy = EdocFileVerUpdateStrategy.None;
                    break;
            }

            // The completion time is set to the current local time, and the caller's remark
            // becomes the version remark.
            int result = WebsiteUtility.Instance.DocumentManagement.CompleteFileverForStrategyUpdate(token, fileId, createFileVerId, length,
                 edocFileVerUpdateStrategy, remark: fileRemark, verTime: DateTime.Now);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }


            // Temp files are removed for the old version id, the one the editor saved against.
            // Errors here are only logged, so a completed version still returns OK.
            try
            {
                DeteleTempFileByVerId(token, edoc2EditType, oldFileVerId);
            }
            catch (Exception ex)
            {
                LogManager.Error("UpdateFileVersionByTempFile:", ex.ToString());
            }
            return EDoc2WebCode.OK;

        }

        /// <summary>
        /// Both paths are made absolute before comparing. A trailing separator is appended so that
        /// "/data/edit" does not accept "/data/edit2/x". An empty directory means the current
        /// directory. The comparison ignores case.
        /// </summary>
        private static bool IsPathInDirectory(string path, string directory)
        {
            var fullDir = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!fullDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullDir += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds the storage record from the new version's id, name and size plus the rule result.
        /// The record is passed by ref, so the callee may update it.
        /// </summary>
        private static void CreateFileStorageAndEntityInfo(IEDoc2FileVer fileVer, RuleStorageResult result)
        {
            var storage = new EDoc2FileStorageInfo
            {
                FileVerId = fileVer.File_VerId,
                RegionId = result.RegionId,
                FileStorageType = FileStorageType.NormalFile,
                FileName = fileVer.File_VerName,
                FileSize = fileVer.File_Size,
                StorageId = result.StorageId,
                StoragePlatform = result.StoragePlatform,
            };
            WebsiteUtility.Instance.FDFSManagement.CreateFileStorageAndEntityInfo(ref storage);
        }

        #endregion
    }
}
