/*
 * Resolves which workflow strategies apply to a folder and carries out the file-level steps of a
 * workflow: moving a file into an archive folder, and pushing one file's content into another file
 * as a new version. Strategy lookups walk the backslash-separated id chain in a folder's path,
 * nearest folder first, and share the static cache with the write path, which evicts entries on
 * every change. The file operations run in a fixed order: create the file or sub-version, copy the
 * stored content, check in or publish under the versioning rules, complete the upload, then fix up
 * attributes. A final method lists the active process definitions for the publish-registration
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelvoZa;
using MelvoZa.WorkFlow;
using MelvoZa.Document;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.FileAgent;
using MelvoZa.FDFS;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using MelvoZa.MetaData;
using System.IO;
using MelvoZa.MetaData.EFormModule;
using MelvoZa.InBizGrpcClient;
using MelvoZa.InBiz.Grpc;
using MelvoZa.ICore.Service;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    /// <summary>
    /// 微模块管理类
    /// </summary>
    public class WorkFlowManagement : EDoc2ServiceBase, IWorkFlowManagement, IBaseManagement
    {
        /// <summary>
        /// Static cache shared by every instance. It holds two kinds of entry: the full strategy
        /// table under "procStgEntity", with the 30-second default lifetime, and per-folder result
        /// lists under "folderId:type", which are added with their own 180-second expiry.
        /// SetProcessStrategy evicts both kinds so that readers see the change.
        /// </summary>
        protected static readonly EDoc2CacheManager workflowinfoCache = new EDoc2CacheManager(new CacheConfig() { CacheName = "workflowinfoCache", EnableCSC = true, ExpiredSeconds = 30 });
       
        /// <summary>
        /// gRPC client for the e-form service, created once per instance; CopyFileMetadata uses it
        /// to duplicate metadata form records.
        /// </summary>
        private IEFormServiceGrpc _eformAppService = InBizGrpcServerFactory.Create<IEFormServiceGrpc>();

        #region IWorkFlowManagement 成员
        /// <summary>
        /// Returns the strategies of the nearest entry that has any, checking the entry itself
        /// first and then its ancestors from the closest upward. It stops at the first level with
        /// at least one row, so strategies are never merged across levels. Returns 0 on a hit;
        /// otherwise it returns the folder lookup error or the result of the last query, which can
        /// be 0 with an empty list.
        /// </summary>
        public virtual int GetProcessFolderStrategy(string token, int entryId, int entryType, out List<IMWProcessStrategy> listProcStg)
        {
            List<MwProcessStrategyDataEntity> ListMwprocStg = new List<MwProcessStrategyDataEntity>();
            listProcStg = new List<IMWProcessStrategy>();
            IMWProcessStrategy procStg;

            // First query uses the entry's own id, so the entry's own configuration always takes
            // precedence over anything inherited.
            int result = _instance.EDoc2Managers.MwProcessStrategyManager.GetProcessStrategyByKey(entryId, entryType, out ListMwprocStg);
            //文件文件夹本身存在微模式配置
            if (result == 0 && ListMwprocStg.Count != 0)
            {
                foreach (MwProcessStrategyDataEntity item in ListMwprocStg)
                {
                    procStg = new MWProcessStrategy(item);
                    procStg.Enabled = item.StgEnabled;
                    procStg.EntryId = item.StgEntryId;
                    procStg.EntryType = item.StgEntryType;
                    procStg.ProcId = item.StgProcId;
                    procStg.StgProcAddress = item.StgProcAddress;
                    procStg.ProcType = item.StgProcType;
                    procStg.ProcEntryPath = item.StgProcEntryPath;
                    listProcStg.Add(procStg);
                }
                return 0;
            }
            //文件文件夹本身没有存在微模式配置
            IEDoc2Folder folder;
            // Only reached when the entry has no strategies of its own. entryId is then resolved
            // as a folder to get the path of ids to climb.
            result = _instance.DocumentManagement.GetFolderById(entryId, out folder);
            if (result != 0)
            {
                return result;
            }

            // Drops the last path segment before climbing. For path "1\5\9" this leaves "1\5" with
            // ix at 1, so the loop first queries folder 5.
            string path = folder.FolderPath;
            int ix = path.LastIndexOf('\\');
            if (ix != -1)
            {
                path = path.Substring(0, ix);
                ix = path.LastIndexOf('\\');
            }
            // Each pass queries the segment after the last backslash and then trims it. For "1\5"
            // it queries 5, trims to "1", and ix becomes -1, which ends the loop with the top id
            // still unqueried.
            while (ix != -1)
            {
                string newId = path.Substring(ix + 1);
                // Each segment must parse as an int; a non-numeric segment makes int.Parse throw
                // rather than return a code.
                result = _instance.EDoc2Managers.MwProcessStrategyManager.GetProcessStrategyByKey(int.Parse(newId), entryType, out ListMwprocStg);
                if (result == 0 && ListMwprocStg.Count != 0)
                {
                    foreach (MwProcessStrategyDataEntity item in ListMwprocStg)
                    {
                        procStg = new MWProcessStrategy(item);
                        procStg.Enabled = item.StgEnabled;
                        procStg.EntryId = item.StgEntryId;
                        procStg.EntryType = item.StgEntryType;
                        procStg.ProcId = item.StgProcId;
                        procStg.StgProcAddress = item.StgProcAddress;
                        procStg.ProcType = item.StgProcType;
                        procStg.ProcEntryPath = item.StgProcEntryPath;
                        listProcStg.Add(procStg);
                    }
                    return 0;
                }
                else
                {
                    path = path.Substring(0, ix);
                    ix = path.LastIndexOf('\\');
                }
            }
            // The remaining text is the topmost id. If the path had no backslash at all, this is
            // the whole path and the loop never ran.
            string fid = path;
            result = _instance.EDoc2Managers.MwProcessStrategyManager.GetProcessStrategyByKey(int.Parse(fid), entryType, out ListMwprocStg);
            if (result == 0 && ListMwprocStg.Count != 0)
            {
                foreach (MwProcessStrategyDataEntity item in ListMwprocStg)
                {
                    procStg = new MWProcessStrategy(item);
                    procStg.Enabled = item.StgEnabled;
                    procStg.EntryId = item.StgEntryId;
                    procStg.EntryType = item.StgEntryType;
                    procStg.ProcId = item.StgProcId;
                    procStg.StgProcAddress = item.StgProcAddress;
                    procStg.ProcType = item.StgProcType;
                    procStg.ProcEntryPath = item.StgProcEntryPath;
                    listProcStg.Add(procStg);
                }
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Builds the effective strategy set for a folder from the cached table of all strategies.
        /// It walks the path from the deepest id to the root and keeps only the first strategy
        /// found for each process type, so a nearer folder overrides an ancestor per type rather
        /// than wholesale. For example, if folder 9 defines type 2 and folder 1 defines types 2 and
        /// 3, path "1\5\9" yields type 2 from 9 and type 3 from 1. It always returns 0; a missing
        /// folder gives an empty list.
        /// </summary>
        public virtual int GetNewProcessFolderStrategy(string token, int entryId, int entryType, out List<IMWProcessStrategy> ListProcStg)
        {

            List<MwProcessStrategyDataEntity> ListMwprocStg = new List<MwProcessStrategyDataEntity>();
            ListProcStg = new List<IMWProcessStrategy>();
            IMWProcessStrategy procStg;
            int Result = 0;
            // The folder lookup result is not checked; a null folder simply skips the walk below.
            _instance.DocumentManagement.GetFolderById(entryId, out IEDoc2Folder folder);

            // Uses the whole strategy table rather than per-folder queries. It is loaded on a
            // cache miss and kept until expiry or until SetProcessStrategy removes it.
            ListMwprocStg = (List<MwProcessStrategyDataEntity>)workflowinfoCache.Get("procStgEntity");
            if (ListMwprocStg == null)
            {
                _instance.EDoc2Managers.MwProcessStrategyManager.GetAllProcessStrategy(out ListMwprocStg);
                workflowinfoCache.Add("procStgEntity", ListMwprocStg);
            }


            //文件文件夹本身没有存在微模式配置
            if (folder != null && folder.FolderPath != null)
            {
                string[] folderIds = folder.FolderPath.Split('\\');

                // Process types already taken by a deeper folder. It makes the filter below skip
                // the same type at shallower levels.
                List<int> procType = new List<int>();
                // Iterating from the last index means the folder's own id, which ends the path, is
                // considered before its parents.
                for (int i = folderIds.Length - 1; i >= 0; i--)
                {
                    int parentId = int.Parse(folderIds[i]);
                    {
                        // ToList materialises the filtered rows before the loop body adds to
                        // procType. The Contains filter therefore only excludes types seen at
                        // deeper levels; several rows of the same type on one folder are all kept.
                        foreach (var item in ListMwprocStg.Where(a => a.StgEntryId == parentId).Where(a => !procType.Contains(a.StgProcType)).ToList())
                        {
                            procStg = new MWProcessStrategy(item);
                            procStg.Enabled = item.StgEnabled;
                            procStg.EntryId = item.StgEntryId;
                            procStg.EntryType = item.StgEntryType;
                            procStg.ProcId = item.StgProcId;
                            procStg.StgProcAddress = item.StgProcAddress;
                            procStg.ProcType = item.StgProcType;
                            procStg.ProcEntryPath = item.StgProcEntryPath;
                            procType.Add(item.StgProcType);
                            ListProcStg.Add(procStg);
                        }
                    }
                }
            }

            return Result;
        }


        /// <summary>
        /// Variant that takes the folder object and queries the strategies of every id in its path
        /// in one call. Unlike the int overload, it does no per-type filtering: each returned row
        /// is added in the order the manager returns it. A successful result, even an empty one, is
        /// cached under "folderId:folderType" for 180 seconds.
        /// </summary>
        public virtual int GetNewProcessFolderStrategy(string token, IEDoc2Folder folder, out List<IMWProcessStrategy> ListProcStg)
        {
	        var ListMwprocStg = new List<IMWProcessStrategy>();
	        ListProcStg = new List<IMWProcessStrategy>();
	        IMWProcessStrategy procStg;
	        var Result = 0;
	        // The key always uses the Folder type. SetProcessStrategy removes "entryId:entryType",
	        // so it only evicts this entry when called with that same type.
	        var cacheKey = $"{folder.FolderId}:{(int)FolderType.Folder}";
	        ListMwprocStg = (List<IMWProcessStrategy>)workflowinfoCache.Get(cacheKey);
	        // A cache hit hands back the stored list object directly, so it skips any query and
	        // always returns 0.
	        if (ListMwprocStg != null) {
		        ListProcStg = ListMwprocStg;
		        return Result;
	        }
	        //文件文件夹本身没有存在微模式配置
	        if (folder != null && folder.FolderPath != null) {
		        // RemoveEmptyEntries drops empty segments, for example from a leading or trailing
		        // backslash, that would otherwise fail Convert.ToInt32.
		        string[] folderIds = folder.FolderPath.Split('\\',StringSplitOptions.RemoveEmptyEntries);
	            if(folderIds!=null){
		            List<int> folderIdList = folderIds.Select(x => Convert.ToInt32(x)).ToList();
		            List<MwProcessStrategyDataEntity> listMwProcStg;
                    Result = _instance.EDoc2Managers.MwProcessStrategyManager.GetProcessStrategyByKeys(folderIdList,(int)FolderType.Folder,
			            out listMwProcStg);
		            // Only a successful query is cached. On an error the code is returned and the
		            // next call queries again.
		            if (Result == 0) {
			            if (listMwProcStg != null && listMwProcStg.Count > 0) {
                            foreach (var item in listMwProcStg)
				            {
					            procStg = new MWProcessStrategy(item);
					            procStg.Enabled = item.StgEnabled;
					            procStg.EntryId = item.StgEntryId;
					            procStg.EntryType = item.StgEntryType;
					            procStg.ProcId = item.StgProcId;
					            procStg.StgProcAddress = item.StgProcAddress;
					            procStg.ProcType = item.StgProcType;
					            procStg.ProcEntryPath = item.StgProcEntryPath;
					            ListProcStg.Add(procStg);
				            }
			            }
			            workflowinfoCache.Add(cacheKey,ListProcStg,
				            new MelvoZa.Common.Cache.CacheDependency.ExpirationCacheDependency(DateTime.Now.AddSeconds(180)));
                    }
                }
            }

	        return Result;
        }

        /// <summary>
        /// Stores one strategy row for an entry and invalidates the cached data that depends on it.
        /// The whole-table entry is removed first so the int-based lookup reloads on its next call.
        /// The entry's own "entryId:entryType" list is removed after the write. Cached lists of
        /// descendant folders are not removed here, so they last until their 180-second expiry.
        /// </summary>
        public virtual int SetProcessStrategy(string token, int entryId, int entryType,
            bool enabled, int procType, string procId, string setProcessStrategy)
        {
            if (workflowinfoCache.ContainsKey("procStgEntity"))
            {
                workflowinfoCache.Remove("procStgEntity");
            }
            MwProcessStrategyDataEntity processStrategyDataEntity = new MwProcessStrategyDataEntity();

            // entryId is treated as a folder here, and its path is stored with the row as
            // StgProcEntryPath.
            _instance.DocumentManagement.GetFolderById(entryId, out IEDoc2Folder folder);
            processStrategyDataEntity.StgEntryId = entryId;
            processStrategyDataEntity.StgEntryType = entryType;
            processStrategyDataEntity.StgEnabled = enabled;
            processStrategyDataEntity.StgProcType = procType;
            processStrategyDataEntity.StgProcId = procId;
            processStrategyDataEntity.StgProcAddress = setProcessStrategy;
            processStrategyDataEntity.StgProcEntryPath = folder.FolderPath;
            var result = _instance.EDoc2Managers.MwProcessStrategyManager.SetProcessStrategy(processStrategyDataEntity);
            workflowinfoCache.Remove($"{entryId}:{entryType}");
            return result;
        }

        /// <summary>
        /// 归档，固化文件同步
        /// </summary>
        /// <param name="token"></param>
        /// <param name="mwProcessDocuments"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public virtual int IsoToReleaseWorkFlow(string token, MWProcessDocuments mwProcessDocuments, out IEDoc2File file)
        {
            IEDoc2File f = null;
            _instance.DocumentManagement.GetFileById(mwProcessDocuments.NewFileID, out f);
            int result = 0;
            using (var ctx = new ImpersonationContext(_instance,f.FileCreateOperator))
            {
                result = IsoToReleaseWorkFlow_Override(ctx.Token, mwProcessDocuments, out file);
            }
            return result;
        }

        /// <summary>
        /// 归档，固化文件同步
        /// </summary>
        /// <param name="token"></param>
        /// <param name="mwProcessDocuments"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public int IsoToReleaseWorkFlow_Override(string token, MWProcessDocuments mwProcessDocuments, out IEDoc2File file)
        {
            int result = 1;
            file = null;
            if (mwProcessDocuments.ProcessType == (int)EDOC2FILE_MWPROCESS.ISO_TO_RELEASE)
            {
                IEDoc2File rfile = null;
                _instance.DocumentManagement.GetFileById(mwProcessDocuments.NewFileID, out rfile);
                if (rfile == null)
                {
                    return -1;
                }
                string fileExt = rfile.FileLastVerExtName;
                RuleStorageResult fromLoc;
                // The download location is resolved against the current region. The upload
                // location comes from the target folder's rules and fixes the region the new file
                // is created in.
                result = _instance.RuleStorageManagement.GetDownloadRuleResult(token, rfile.FileLastVerId,
                    RegionConfig.CurrentRegion.RegionId, out fromLoc);
                RuleStorageResult loc;
                result = _instance.RuleStorageManagement.GetUploadRuleResult(token, mwProcessDocuments.FolderID, 0, rfile.FileLastSize,false,0, out loc);

                int regionId = loc.RegionId;
                IEDoc2File newFile = null;
                result = _instance.DocumentManagement.CreateFile(regionId, token, mwProcessDocuments.FolderID,
                    rfile.FileLastVerName, rfile.FileRemark,
                    rfile.FileCurCode, fileExt, MelvoZa.EDoc2Util.GetContentType(fileExt),
                    rfile.SecurityLevelId, rfile.FileLastSize, false, rfile.FileEffectiveTime,
                    rfile.FileExpirationTime, out newFile, rfile.FileCipherText);
                int number = 0;
                // While CreateFile keeps returning 610, a counter is appended to the base name.
                // For "plan.docx" the attempts are baseName "plan" plus "(1)", then "(2)" and so
                // on, each followed by the extension value, until a different code comes back.
                while (result == 610)
                {
                    number++;
                    int dotIndex = rfile.FileLastVerName.LastIndexOf('.');
                    // The base name is cut at the last dot. A name without a dot is used whole.
                    string baseName = dotIndex < 0 ? rfile.FileLastVerName : rfile.FileLastVerName.Substring(0, dotIndex);
                    string fileNewName = string.Format(baseName + "({0})" + fileExt, number.ToString());
                    result = _instance.DocumentManagement.CreateFile(regionId, token, mwProcessDocuments.FolderID,
                        fileNewName,
                        rfile.FileRemark,
                        rfile.FileCurCode, fileExt, MelvoZa.EDoc2Util.GetContentType(fileExt), rfile.SecurityLevelId,
                        rfile.FileLastSize, false, rfile.FileEffectiveTime,
                        rfile.FileExpirationTime, out newFile, rfile.FileCipherText);
                }

                if (result == Instance.Success)
                {
                    try
                    {
                        IEDoc2FileVer fromVer;
                        Instance.DocumentManagement.GetFileVerById(rfile.FileLastVerId, out fromVer);
                        IEDoc2FileVer toVer;
                        Instance.DocumentManagement.GetFileVerById(newFile.FileLastVerId, out toVer);
                        IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, Instance);
                        IVersionStrategy strategy;
                        // When both locations are in the same region, storage copies the bytes
                        // directly from the source version to the new version.
                        if (fromLoc.RegionId == regionId)
                        {
                            FAInput copyInput = new FACopyFileInput(fromVer.File_VerId, toVer.File_VerId,
                                (FileStorageType)FileStorageType.WshSmartFtpSDK, fromLoc);
                            var copyReseult = fileAgent.CopyFileAsync(copyInput).Result;
                        }
                        else
                        {
                            // Across regions the content goes through a local temp file under
                            // wwwroot/external/workflow_temp, named after the new file. It is
                            // downloaded from the source region and then written to the target
                            // location. The finally block deletes the temp file whether or not the
                            // transfer succeeded.
                            char separater = Path.DirectorySeparatorChar;
                            string temppath =
                                $"{AppDomain.CurrentDomain.BaseDirectory}wwwroot{separater}external{separater}workflow_temp";
                            if (!Directory.Exists(temppath))
                            {
                                Directory.CreateDirectory(temppath);
                            }

                            string tempfile = string.Format("{0}{1}{2}", temppath, separater, newFile.FileName);

                            try
                            {
                                using (Stream toStream = new FileStream(tempfile, FileMode.OpenOrCreate))
                                {
                                    FAInput readInpt = new FAInput(fromVer.File_VerId,
                                        (FileStorageType)FileStorageType.WshSmartFtpSDK, fromLoc, rfile.FileName);
                                    if (fileAgent
                                        .DownloadFileAsync(token, RegionConfig.CurrentRegion.RegionId, readInpt,
                                            toStream).Result.IsSuccess)
                                    {
                                        FAWriteFileInput writeInput = new FAWriteFileInput(newFile.FileLastVerId,
                                            (FileStorageType)FileStorageType.WshSmartFtpSDK, loc, "", "",
                                            toVer.File_Size);
                                        var writeResult = fileAgent.WriteFileAsync(token,
                                            RegionConfig.CurrentRegion.RegionId, writeInput, toStream).Result;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.Error("WorkFlowManagement.IsoToReleaseWorkFlow_Override", ex.Message + "\n" + ex.StackTrace);
                                // Rethrowing sends the error to the outer catch, which undoes the
                                // created file.
                                throw;
                            }
                            finally
                            {
                                if (File.Exists(tempfile))
                                {
                                    File.Delete(tempfile);
                                }
                            }
                        }

                        // Versioning rules come from the new file's parent folder. Check-in is
                        // only done when that folder uses major versions; AutoPubNewFile chooses
                        // CheckInFileVersion, and otherwise CheckInAndPublishVersion is used.
                        strategy =
                            _instance.EDoc2FileManagement.GetVersionStrategy(newFile.ParentFolderId);
                        if (strategy.VersionType == (int)MELVOZA_VERSIONTYPE.MAJORVERSION)
                        {
                            if (strategy.AutoPubNewFile)
                            {
                                result = Instance.EDoc2FileManagement.CheckInFileVersion(token, "",
                                    newFile.FileId);
                            }
                            else
                            {
                                result = Instance.EDoc2FileManagement.CheckInAndPublishVersion(
                                    token, "", newFile.FileId);
                            }

                            if (result != Instance.Success)
                            {
                                return result;
                            }
                        }

                        //完成新上传文件
                        result = Instance.EDoc2FileVerManagement.Complete(
                            token, true, newFile.FileLastSize, toVer.File_VerId, regionId);
                        if (result != Instance.Success)
                        {
                            return result;
                        }

                        // Carries the source's cipher-text flag over to the new file. The metadata
                        // copy runs even though its own result is not used, and the source file is
                        // deleted only after the cipher step reports success.
                        result = UpdateFileFieldInfoToNewIsoFile(newFile, rfile.FileCipherText);
                        CopyFileMetadata(token, rfile.FileId, rfile.FileLastVerId, newFile.FileId,newFile.FileLastVerId);
                        if (result != Instance.Success)
                        {
                            return result;
                        }
                        Instance.DocumentManagement.DeleteFile(token, rfile.FileId, false);
                        file = newFile;
                        mwProcessDocuments.OldFileID = file.FileId;
                    }
                    catch (Exception ex)
                    {
                        // Any exception after creation, including a rethrown transfer error,
                        // removes the partially built file so that no half-copied file is left in
                        // the target folder.
                        _instance.DocumentManagement.UndoCreateFile(token, newFile.FileId);
                        result = -1;
                        LogManager.Error("WorkFlowManagement.IsoToReleaseWorkFlow_Override", ex.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Duplicates every metadata form record bound to the source file version and binds each
        /// copy to the new file version. Entity type "2" and version oldVerId select the source
        /// maps. Each record is copied through the e-form service and waited on synchronously, then
        /// a map with a fresh GUID is inserted for newFileId and newVerId. The returned code
        /// reflects the last insert; an exception returns ErrorCode.Exception after logging.
        /// </summary>
        private int CopyFileMetadata(string token, int fileId, int oldVerId, int newFileId, int newVerId)
        {
            int err = ErrorCode.Success;
            List<EDoc2Entitymetamap> entitymetamaps = new List<EDoc2Entitymetamap>();
            try
            {
                err = _instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(fileId.ToString(), "2", 0, oldVerId, out entitymetamaps);
                if (err == ErrorCode.Success)
                {
                    foreach (EDoc2Entitymetamap entitymetamap in entitymetamaps)
                    {
                        var  metaFormRecordId = _eformAppService.CopyMetaTypeRecordDataAsync(entitymetamap.metaTypeId, entitymetamap.metaRecordId, "", "", token).GetAwaiter().GetResult();
                        // An empty record id from the copy means no map is inserted for that
                        // record, and the loop continues with the next one.
                        if (!string.IsNullOrEmpty(metaFormRecordId))
                        {
                            err = _instance.MetaDataManagement.InsertEntityMetaMap(token,
                                Guid.NewGuid().ToString(), (int)BindEntityType.DmsFile, newFileId,
                                entitymetamap.metaTypeId, metaFormRecordId, 0, newVerId);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                err = ErrorCode.Exception;
                LogManager.Error("", "复制文件元数据错误:" + ex.ToString());
            }
            return err;

        }

        /// <summary>
        /// Drops the cached file entry first so that the reload reflects the state after creation,
        /// then persists the cipher-text flag. It always returns NoError, whatever the database
        /// update returns.
        /// </summary>
        private int UpdateFileFieldInfoToNewIsoFile(IEDoc2File newFile, bool fileCipherText)
        {
            _instance.DocumentManagement.RemoveFileCache(newFile.FileId);
            _instance.DocumentManagement.GetFileById(newFile.FileId, out IEDoc2File file);
            file.FileCipherText = fileCipherText;
            UpdateFileCipherText(file.FileCipherText, file.FileId);
            return ExceptionCode.NoError;
        }

        /// <summary>
        /// Updates the cipher-text flag of one file row by id through an HQL statement. Column
        /// names come from the data provider's property expressions and double as the parameter
        /// names. For names X and Y the statement reads "update DmsFileDataEntity set X =:X where Y
        /// = :Y", with both values bound from the dictionary.
        /// </summary>
        private int UpdateFileCipherText(Boolean fileCipherText, int fileId)
        {
            string fFileCipherText = _instance.DataProviderManager.DmsFileDataProvider.P((p) => p.FileCipherText);
            string fFileId = _instance.DataProviderManager.DmsFileDataProvider.P((p) => p.FileId);
            //根据id更新
            string hql = " update " + typeof(DmsFileDataEntity).Name + " set " +
                         fFileCipherText + " =:" + fFileCipherText + " where " + fFileId + " = :" + fFileId + " ";
            IDictionary htPARAMS = new Dictionary<string, object>();
            htPARAMS.Add(fFileCipherText, fileCipherText);
            htPARAMS.Add(fFileId, fileId);
            return _instance.DataProviderManager.DmsFileDataProvider.UpdateBYHQL(hql, htPARAMS);
        }

        /// <summary>
        /// Replaces toFile's content with fromFile's latest version by adding a sub-version to
        /// toFile, copying the bytes into it and finishing it according to strategy. Afterwards it
        /// renames the file and applies the given security level and dates. It returns the first
        /// failing code, 680 for an over-long name, or -1 when an exception is caught. fromFile is
        /// left untouched.
        /// </summary>
        public int UpdateFileInfoWorkFlow(int fromFileId, int toFileId, string strategy, string token, string fileName, string fileCode,
            string remark, int securityLevelId, DateTime effectiveTime, DateTime expirationTime, string fileTag)
        {
            IEDoc2File fromFile = null;
            _instance.DocumentManagement.GetFileById(fromFileId, out fromFile);

            int err;
            RuleStorageResult fromLoc;
            err = _instance.RuleStorageManagement.GetDownloadRuleResult(token, fromFile.FileLastVerId,
                RegionConfig.CurrentRegion.RegionId, out fromLoc);

            IEDoc2File toFile = null;
            // The cache is cleared so that the code and remarks saved below are read fresh. They
            // are restored after the version steps, which may change them.
            _instance.DocumentManagement.RemoveFileCache(toFileId);
            _instance.DocumentManagement.GetFileById(toFileId, out toFile);
            string curCode = toFile.FileCurCode;
            string curRemark = toFile.FileCurRemark;
            string fileRemakr = toFile.FileRemark;
            RuleStorageResult loc;
            // The upload rule is resolved for the existing file (its id is passed, with true), and
            // its region is where the sub-version is created and written.
            err = _instance.RuleStorageManagement.GetUploadRuleResult(token, toFile.ParentFolderId,
                toFile.FileId, toFile.FileLastSize, true, 0, out loc);
            int regionId = loc.RegionId;
            err = _instance.EDoc2FileManagement.CreateFileSubVersion(
                regionId, token, fromFile.FileLastSize, toFile.FileId);
            if (err != 0)
            {
                return err;
            }
            try
            {
                IEDoc2FileVer toVer = Instance.EDoc2FileManagement.GetLastVersion(toFile.FileId,
                    toFile.FileType);
                IEDoc2FileVer fromVer = _instance.EDoc2FileManagement.GetLastVersion(fromFile.FileId,
                    fromFile.FileType);
                IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, Instance);


                // The content transfer mirrors the archive path: a direct storage copy inside one
                // region, and otherwise a download into a temp file named after the source file
                // followed by a write to the new version.
                if (fromLoc.RegionId == regionId)
                {
                    FAInput copyInput = new FACopyFileInput(fromVer.File_VerId, toVer.File_VerId,
                        (FileStorageType)FileStorageType.WshSmartFtpSDK, fromLoc);
                    var copyReseult = fileAgent.CopyFileAsync(copyInput).Result;
                }
                else
                {
                    char separater = Path.DirectorySeparatorChar;
                    string temppath =
                        $"{AppDomain.CurrentDomain.BaseDirectory}wwwroot{separater}external{separater}workflow_temp";
                    if (!Directory.Exists(temppath))
                    {
                        Directory.CreateDirectory(temppath);
                    }

                    string tempfile = string.Format("{0}{1}{2}", temppath, separater, fromFile.FileName);

                    try
                    {
                        using (Stream toStream = new FileStream(tempfile, FileMode.OpenOrCreate))
                        {
                            FAInput readInpt = new FAInput(fromVer.File_VerId,
                                (FileStorageType)FileStorageType.WshSmartFtpSDK, fromLoc, fromFile.FileName);
                            if (fileAgent
                                .DownloadFileAsync(token, RegionConfig.CurrentRegion.RegionId, readInpt,
                                    toStream).Result.IsSuccess)
                            {
                                FAWriteFileInput writeInput = new FAWriteFileInput(toVer.File_VerId,
                                    (FileStorageType)FileStorageType.WshSmartFtpSDK, loc, "", "",
                                    toVer.File_Size);
                                var writeResult = fileAgent.WriteFileAsync(token,
                                    RegionConfig.CurrentRegion.RegionId, writeInput, toStream).Result;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("WorkFlowManagement.UpdateFileInfoWorkFlow", ex.Message + "\n" + ex.StackTrace);
                        throw;
                    }
                    finally
                    {
                        if (File.Exists(tempfile))
                        {
                            File.Delete(tempfile);
                        }
                    }
                }


                // "overlayLatestVersion" completes the upload, folds the new version over the
                // previous one and then checks in. Only the overlay and check-in results stop the
                // method; the Complete result is overwritten.
                if (strategy == "overlayLatestVersion")
                {
                    //完成新版本上传
                    err = Instance.EDoc2FileVerManagement.Complete(token,
                        false, toVer.File_Size, toVer.File_VerId, regionId);
                    //覆盖最新版本
                    err = Instance.EDoc2FileManagement.OverlayPrevVersion(token, toFile.FileId);
                    if (err != Instance.Success)
                    {
                        return err;
                    }

                    //发布 Publish
                    err = Instance.EDoc2FileManagement.CheckInFileVersion(token, null, toFile.FileId);
                    if (err != Instance.Success)
                    {
                        return err;
                    }
                }
                else if (strategy == "publishSubVersion")
                {
                    //发布 Publish
                    err = Instance.EDoc2FileManagement.CheckInFileVersion(token, null, toFile.FileId);
                    if (err != Instance.Success)
                    {
                        return err;
                    }

                    //完成新版本上传
                    err = Instance.EDoc2FileVerManagement.Complete(token,
                        false, toVer.File_Size, toVer.File_VerId, regionId);
                }
                else
                {
                    // Any other strategy value tries check-in with publish. If that returns 713 it
                    // falls back to a plain check-in, then completes the upload.
                    err = Instance.EDoc2FileManagement.CheckInAndPublishVersion(token, null, toFile.FileId);
                    if (err == 713)
                    {
                        err = Instance.EDoc2FileManagement.CheckInFileVersion(token, null, toFile.FileId);
                    }

                    if (err != Instance.Success)
                    {
                        return err;
                    }

                    err = Instance.EDoc2FileVerManagement.Complete(token,
                        false, toVer.File_Size, toVer.File_VerId, regionId);
                }

                // The result is added to err, so the check below passes only when the combined
                // value equals Success.
                err += Instance.EDoc2FileManagement.SetCurrentFileVersion(token, toVer.File_VerId,
                    toFile.FileId);
                if (err != Instance.Success)
                {
                    return err;
                }

                // Reloads the file so that the name and attribute edits apply to the state left by
                // the version steps, not to the copy read at the start.
                _instance.DocumentManagement.RemoveFileCache(toFileId);
                _instance.DocumentManagement.GetFileById(toFileId, out toFile);
                toFile.FileName = fileName + toFile.FileExtName;
                // The 240-character limit applies only to files that are not deleted; a deleted
                // file skips it and is renamed regardless.
                if (!toFile.IsDeleted && toFile.FileName.Length > 240)
                    //240是数据库字段FileName长度256减去文件扩展名长度的剩余长度
                {
                    return 680;
                }

                toFile.FileCurCode = curCode;
                toFile.FileCurRemark = curRemark;
                toFile.FileRemark = fileRemakr;
                toFile.SecurityLevelId = securityLevelId;

                toFile.FileEffectiveTime = effectiveTime;
                toFile.FileExpirationTime = expirationTime;
                // The cipher-text flag follows the source file. The update is submitted as the
                // system user, not the caller, and the version is renamed to match the new file
                // name.
                toFile.FileCipherText = fromFile.FileCipherText;
                Instance.EDoc2FileManagement.SubmitUpdate(Instance.SystemUserId, toFile);
                Instance.EDoc2FileVerManagement.ReName(toFile.FileName, toVer.File_VerId);
            }
            catch (Exception ex)
            {
                err = -1;
                LogManager.Error("WorkFlowManagement.UpdateFileInfoWorkFlow", ex.Message);
            }
            return err;
        }

        /// <summary>
        /// 发布登记
        /// </summary>
        /// <param name="processCategory">发布类型</param>
        /// <param name="processName">发起工作事宜名</param>
        /// <param name="acts">返回绑定上的工作事宜</param>
        /// <returns></returns>
        public int GetApplyRecord(string processCategory, string processName, out List<ActReProcdef> acts)
        {
            AccessBase<Dictionary<string, object>> access = new AccessBase<Dictionary<string, object>>();
            DatabaseType sqlType = EDoc2Utility.DatabaseType;

            string sql = @"SELECT
	                            epm.ACT_RE_PROCDEF_ID_ AS Process_ID,
	                            epg.group_name AS Process_Category,
	                            epm.ACT_RE_PROCDEF_REV_ AS Process_Version,
	                            epm.NAME_ AS Process_Name,
	                            epm.KEY_ AS Process_Key,
	                            epm.STATE_ AS Process_State 
                            FROM
	                            ext_processmanage_main epm
	                            LEFT JOIN ext_process_group epg ON epg.id = epm.groupId 
                            WHERE ( epm.STATE_= 1 or epm.STATE_ IS NULL ) and epm.ACT_RE_PROCDEF_REV_ IS NOT NULL ";
            if (!string.IsNullOrEmpty(processCategory))
            {
                // Single quotes in the filter values are doubled before they are placed into the
                // SQL text. The name filter wraps the value in % on both sides, so "Plan" matches
                // any name containing it.
                sql = sql + " AND epg.group_name='" + processCategory.Replace("'", "''") + "' ";
            }

            if (!string.IsNullOrEmpty(processName))
            {
                sql = sql + " AND epm.NAME_ LIKE '%" + processName.Replace("'", "''") + "%' ";
            }
            sql += " AND epg.is_show=0 ";
            sql += " ORDER BY epg.SORT_,epm.SORT_ ASC ";
            List<object> list = access.SelectAllResultBySql<object>(sql);
            List<ActReProcdef> acts0 = new List<ActReProcdef>();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    ActReProcdef act = new ActReProcdef();
                    // Each row is an object array in SELECT column order: id, category, version,
                    // name, key, state. A null category, name or key becomes an empty string, and
                    // a null state becomes 0.
                    object[] ji = (object[])list[i];
                    act.Process_ID = ji[0].ToString();
                    act.Process_Category = ji[1] == null ? "" : ji[1].ToString();
                    act.Process_Version = Convert.ToInt32(ji[2] == null ? "" : ji[2].ToString());
                    act.Process_Name = ji[3] == null ? "" : ji[3].ToString();
                    act.Process_Key = ji[4] == null ? "" : ji[4].ToString();
                    act.Process_State = Convert.ToInt32(ji[5] == null ? "0" : ji[5].ToString());
                    acts0.Add(act);
                }
            }
            acts = acts0;
            return 0;
        }

        #endregion
    }
}
