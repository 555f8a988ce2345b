/*
 * Tracks the decryption state of each file version in the DmsFileDecrypt table and starts or
 * checks decryption through a gRPC decryption service. Reads and writes go through the data
 * provider. Entities are cached in an in-process cache under the key "{fileVerId}_decrypt".
 * GetDecryptFile fills that cache for 180 seconds on a miss; UpdateDecryptStatus overwrites the
 * entry; the update and delete methods remove it so the next read goes back to the database.
 * Remote calls go either to one static client or to a client built per call for a given region and
 * region type, and each call blocks until the reply arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Decryption.IShared;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Encryption;
using MelvoZa.FileAgent;
using static MelvoZa.FileAgent.FA;
using MelvoZa.Region;
using Newtonsoft.Json;
using MagicOnion;

namespace MelvoZa.Services
{
    /// <summary>
    ///  提供文件解密管理服务类，实现IFileDecryptManagement功能接口及IBaseManagement基本接口
    /// </summary>
	public class FileDecryptManagement : EDoc2ServiceBase, IFileDecryptManagement, IBaseManagement
    {
        /// <summary>
        /// 解密缓存
        /// </summary>
        EDoc2CacheManager fileDecryptCache = new EDoc2CacheManager("fileDecryptCache", false);
        /// <summary>
        /// 加密文件解密请求的引擎端服务客户端proxy
        /// </summary>
        private static IDecryptionServicesGrpc decryptionServicesGrpc
            = GrpcClient.CreateClient<IDecryptionServicesGrpc>();

        /// <summary>
        /// Gets MELVOZA.是否启用加密存储
        /// </summary>
        /// <returns></returns>
        public bool IsEnableDecryption()
        {
            //首先查询是否开启加密存储功能
            bool isEnableDecryption = false;
            //首先查询是否开启加密存储功能
            string isEncrypt = _instance.EDoc2Managers.EDoc2InstanceConfigurationManager.GetdmsInstanceCfgDataEntities().FirstOrDefault(x => x.CfgName == "EncryptPolicy")?.CfgValue;
            // Only the exact value "1" of the EncryptPolicy configuration entry turns the feature
            // on; a missing entry yields null through the ?. operator, so the method returns
            // false.
            if (!string.IsNullOrEmpty(isEncrypt) && isEncrypt == "1")
                isEnableDecryption = true;
            return isEnableDecryption;
        }

        /// <summary>
        /// 插入文件解密数据
        /// </summary>
        /// <param name="FileVerId">文件版本ID</param>
        /// <param name="RegionId">区域ID</param>
        /// <param name="FileName">文件名称</param>
        /// <returns>操作结果</returns>
        public int Insert(int FileVerId, int RegionId, string FileName)
        {
            int result = 0;

            // A row that already exists for this version is left untouched, so calling Insert
            // twice for the same FileVerId writes one row only.
            DmsFileDecryptDataEntity dmsFileDecryptDataEntity = _instance.DataProviderManager.DmsFileDecryptDataProvider.Query(
                p => p.FileVerId == FileVerId).FirstOrDefault();
            if (dmsFileDecryptDataEntity != null)
            { return 0; }

            // A new row starts in state 5100 with the start time set to now; the end time, IP,
            // path and error stay unset until UpdateDecryptStatus fills them.
            var fileDecrypt = new FileDecryptInfo
            {
                DecryptState = 5100,
                DecStartTime = DateTime.Now,
                FileVerId = FileVerId,
                RegionId = RegionId,
                FileName = FileName
            };
            _instance.DataProviderManager.DmsFileDecryptDataProvider.Insert(MapToDmsFileDecryptDataEntity(fileDecrypt));
            return result;
        }

        /// <summary>
        /// 更新文件解密数据
        /// </summary>
        /// <param name="info">解密文件对象数据</param>
        /// <returns>操作结果</returns>
        public int UpdateDecryptFile(FileDecryptInfo info)
        {
            int result = 0;
            // A null info does nothing and returns 0.
            if (info != null)
            {
                // The provider's UpdateDecryptState writes only the IP, state and storage path;
                // the error text and the end time are not changed by this path.
                if (_instance.DataProviderManager.DmsFileDecryptDataProvider.UpdateDecryptState(info.FileVerId, info.DecryptIP,
                  info.DecryptState, info.StoragePath) > 0)
                {
                    result = 0;
                }
                //清除解密缓存
                string key = string.Format("{0}_decrypt", info.FileVerId);
                // The cache entry is dropped, not refreshed, so the next GetDecryptFile reloads
                // the row from the database.
                fileDecryptCache.Remove(key);
            }
            return result;
        }
        /// <summary>
        /// 删除解密文件
        /// </summary>
        /// <param name="FileVerId"></param>
        /// <returns></returns>
        public int DeleteDecryptFile(int FileVerId)
        {
            int result = 0;
            // Any exception from the delete or from the cache removal is caught and turned into a
            // return value of 1 instead of being thrown to the caller.
            try
            {
                _instance.DataProviderManager.DmsFileDecryptDataProvider.DeleteByPrimaryKeys(FileVerId);
                //清除解密缓存
                fileDecryptCache.Remove(string.Format("{0}_decrypt", FileVerId));
                result = 0;
            }
            catch (Exception)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// 批量删除解密文件
        /// </summary>
        /// <param name="fileVerIds"></param>
        /// <returns></returns>
        public int DeleteDecryptFiles(List<int> fileVerIds)
        {
            int result = 0;
            try
            {
                // The map goes from an entity column name to the list of ids for an IN-style
                // delete; taking the name from a lambda keeps it matched to the entity's FileVerId
                // property.
                Dictionary<string, List<int>> dic = new Dictionary<string, List<int>>();
                string propName = EDoc2Utility.GetPropertyName<DmsFileDecryptDataEntity>(p => p.FileVerId);
                dic.Add(propName, fileVerIds);

                _instance.DataProviderManager.DmsFileDecryptDataProvider.DeleteByHQLInWhere(dic);
                //清除解密缓存
                if (fileVerIds != null)
                {
                    foreach (int fileVerId in fileVerIds)
                    {
                        fileDecryptCache.Remove(string.Format("{0}_decrypt", fileVerId));
                    }
                }
                result = 0;
            }
            catch (Exception)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// 更新解密状态
        /// </summary>
        /// <param name="fileVerId">保存文件最新版本ID</param>
        /// <param name="status">解密状态</param>
        /// <returns></returns>
        public int UpdateDecryptStatus(int fileVerId, string decryptIP, int status, string storagePath, string decError)
        {
            // Returns 1 when no row exists for the version and 0 after a successful update.
            int result = 1;
            var entity = _instance.DataProviderManager.DmsFileDecryptDataProvider.Query(f => f.FileVerId == fileVerId).FirstOrDefault();
            if (entity != null)
            {
                entity.DecryptState = status;
                entity.DecryptIP = decryptIP;
                entity.DecryptError = decError;
                entity.StoragePath = storagePath;
                // The end time is stamped on every status update, not only when decryption
                // finishes.
                entity.DecEndTime = DateTime.Now;
                _instance.DataProviderManager.DmsFileDecryptDataProvider.UpdateByPrimaryKeys(entity);
                result = 0;
                //更新缓存
                string key = string.Format("{0}_decrypt", fileVerId);
                // The cache entry is replaced with the updated entity, so readers see the new
                // state without a database query; unlike GetDecryptFile, no expiration dependency
                // is attached here.
                fileDecryptCache[key] = entity;
            }
            return result;
        }

        /// <summary>
        /// 获取解密文件对象
        /// </summary>
        /// <param name="fileVerId">FileVerId</param>
        /// <returns>返回解密文件对象</returns>
        public FileDecryptInfo GetDecryptFile(int fileVerId)
        {
            FileDecryptInfo result = null;
            string key = string.Format("{0}_decrypt", fileVerId);
            // The cast expects the cache to hold the data entity type; both writers in this class
            // store DmsFileDecryptDataEntity.
            DmsFileDecryptDataEntity entity = (DmsFileDecryptDataEntity)fileDecryptCache[key];
            if (entity == null)
            {
                // On a cache miss the row is loaded and cached for 180 seconds. A version with no
                // row is not cached, so every call for it queries the database again and returns
                // null.
                entity = _instance.DataProviderManager.DmsFileDecryptDataProvider.Query(
                 f => f.FileVerId == fileVerId).FirstOrDefault();
                if (entity != null)
                {
                    fileDecryptCache[key, new ExpirationCacheDependency(DateTime.Now.AddSeconds(180))] = entity;
                }
            }
            if (entity != null)
            {
                result = EntityToInfo(entity);
            }
            return result;
        }

        /// <summary>
        /// 获取解密文件列表
        /// </summary>
        /// <param name="fileVerId">文件版本IDs</param>
        /// <returns>返回文件解密对象数组</returns>
        public List<FileDecryptInfo> GetDecryptFileList(List<int> fileVerId)
        {
            List<FileDecryptInfo> result = new List<FileDecryptInfo>();
            // The provider takes the whole id list in one query; a null result from it gives an
            // empty list, never null.
            List<DmsFileDecryptDataEntity> list = _instance.DataProviderManager.DmsFileDecryptDataProvider.GetFileDecryptList(fileVerId);
            if (list != null)
            {
                foreach (DmsFileDecryptDataEntity item in list)
                {
                    result.Add(EntityToInfo(item));
                }
            }
            return result;
        }
        /// <summary>
        /// 获取文件解密状态
        /// </summary>
        /// <param name="fileVerId"></param>
        /// <returns></returns>
        public virtual int GetDecryptStatus(int fileVerId)
        {
            // Ids of zero or less return the initial state 5100 without touching the database.
            int result = 5100;
            if (fileVerId > 0)
            {
                result = _instance.EDoc2Managers.DataProviderManager.DmsFileDecryptDataProvider.GetDecryptStatus(fileVerId);

            }
            return result;
        }

        /// <summary>
        /// 验证文件是否有解密的可能
        /// </summary>
        /// <param name="fileVerId">文件版本ID</param>
        /// <param name="fileId">文件ID</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="regionId">区域ID</param>
        /// <param name="type">区域类型</param>
        /// <returns>原文件是否可解密</returns>
        public bool VerifyFileEncrypted(int fileVerId, int fileId, string fileName, int regionId, RegionTypes type)
        {
            bool result = false;

            CheckEncryptRequest request = new CheckEncryptRequest()
            {
                FileId = fileId,//文件Id
                FileVerId = fileVerId,//文件版本
                FileName = fileName//文件名称
            };
            // A new region client is built on every call from regionId and type, and the call
            // blocks on the asynchronous reply.
            UnaryResult<MelvoZa.Encryption.DecryptResponse> task = new GrpcRegionClient(regionId, type).CreateClient<IDecryptionServicesGrpc>().IsEncryptedFileById(request);
            DecryptResponse response = task.GetAwaiter().GetResult();
            // True only when the reply exists, reports success and carries code 500001; a
            // successful reply with any other code gives false.
            if (response != null && response.IsSuccess && (int)response.Code == 500001)
            {
                result = true;
            }

            return result;
        }
        /// <summary>
        /// 直接调用磁盘存储端的方法不查询分支DB
        /// </summary>
        /// <param name="fileVerId"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool VerifyFileEncrypted(int fileVerId, int fileId, string fileName)
        {
            bool result = false;
            CheckEncryptRequest request = new CheckEncryptRequest()
            {
                FileId = fileId,//文件Id
                FileVerId = fileVerId,//文件版本
                FileName = fileName//文件名称
            };
            // Same check as the region overload, but it goes through the shared static client
            // instead of building a region-specific one.
            UnaryResult<MelvoZa.Encryption.DecryptResponse> task = decryptionServicesGrpc.IsEncryptedFileById(request);
            DecryptResponse response = task.GetAwaiter().GetResult();
            if (response != null && response.IsSuccess && (int)response.Code == 500001)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 类似于VerifyFileEncrypted 但是常见DB端
        /// </summary>
        /// <param name="fileVerId"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool VerifyFileEncryptedDBGRPC(int fileVerId, int fileId, string fileName)
        {
            bool result = false;

            CheckEncryptRequest request = new CheckEncryptRequest()
            {
                FileId = fileId,//文件Id
                FileVerId = fileVerId,//文件版本
                FileName = fileName//文件名称
            };
            // The request and result handling match the overload above and use the same static
            // client, so both methods give the same answer for the same input.
            UnaryResult<MelvoZa.Encryption.DecryptResponse> task = decryptionServicesGrpc.IsEncryptedFileById(request);
            DecryptResponse response = task.GetAwaiter().GetResult();
            if (response != null && response.IsSuccess && (int)response.Code == 500001)
            {
                result = true;
            }
            return result;
        }




        /// <summary>
        /// 开始文件解密
        /// </summary>
        /// <param name="fileVerId">文件版本ID</param>
        /// <param name="fileId">文件ID</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="redisKey">解密完成后的Redisk</param>
        /// <returns>全局错误代码</returns>
        public int StartDecryption(int fileVerId, int fileId, string fileName, string redisKey)
        {
            int result = 0;

            //实例化解密请求
            var decryptRequest = new DecryptFileRequest()
            {
                FileId = fileId,//文件Id
                FileVerId = fileVerId,//文件版本
                FileName = fileName,//文件名称
                RedisKey = redisKey,//Redis的Key
            };
            // The redis key travels with the request to the decryption service; this method only
            // reports whether the service accepted the request.
            UnaryResult<MelvoZa.Encryption.DecryptResponse> task = decryptionServicesGrpc.DecryptFile(decryptRequest);
            DecryptResponse response = task.GetAwaiter().GetResult();
            // Returns 1 when there is no reply or it is not successful, otherwise 0.
            if (response == null || !response.IsSuccess)
            {
                result = 1;
            }

            return result;
        }
        /// <summary>
        /// 指定区域进行解密
        /// </summary>
        /// <param name="fileVerId"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <param name="redisKey"></param>
        /// <param name="regionId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int StartDecryption(int fileVerId, int fileId, string fileName, string redisKey, int regionId, RegionTypes type)
        {
            int result = 0;

            //实例化解密请求
            var decryptRequest = new DecryptFileRequest()
            {
                FileId = fileId,//文件Id
                FileVerId = fileVerId,//文件版本
                FileName = fileName,//文件名称
                RedisKey = redisKey,//Redis的Key
            };
            // Same as the overload above, but the request goes to the client for the given region
            // and type, built on every call.
            UnaryResult<MelvoZa.Encryption.DecryptResponse> task = new GrpcRegionClient(regionId, type).CreateClient<IDecryptionServicesGrpc>().DecryptFile(decryptRequest);
            DecryptResponse response = task.GetAwaiter().GetResult();
            if (response == null || !response.IsSuccess)
            {
                result = 1;
            }
            return result;
        }
        /// <summary>
        ///  转换为实体
        /// </summary>
        /// <param name="fileDecrypt"></param>
        /// <returns></returns>
        private DmsFileDecryptDataEntity MapToDmsFileDecryptDataEntity(FileDecryptInfo fileDecrypt)
        {
            DmsFileDecryptDataEntity entity = new DmsFileDecryptDataEntity();
            // The overload below fills the new entity field by field.
            MapToDmsFileDecryptDataEntity(fileDecrypt, entity);
            return entity;
        }

        /// <summary>
        /// 转换为实体
        /// </summary>
        /// <param name="fileDecrypt"></param>
        /// <param name="entity"></param>
        private void MapToDmsFileDecryptDataEntity(FileDecryptInfo fileDecrypt, DmsFileDecryptDataEntity entity)
        {
            // All ten fields are copied directly, including the nullable start and end times.
            entity.FileVerId = fileDecrypt.FileVerId;
            entity.RegionId = fileDecrypt.RegionId;
            entity.StorageId = fileDecrypt.StorageId;
            entity.StoragePath = fileDecrypt.StoragePath;
            entity.DecryptState = fileDecrypt.DecryptState;
            entity.DecryptIP = fileDecrypt.DecryptIP;
            entity.DecryptError = fileDecrypt.DecryptError;
            entity.DecStartTime = fileDecrypt.DecStartTime;
            entity.DecEndTime = fileDecrypt.DecEndTime;
            entity.FileName = fileDecrypt.FileName;

            // The times were already copied above; these checks assign .Value again only when the
            // source time is set and not equal to DateTime.MinValue's date.
            if (fileDecrypt.DecEndTime != null && fileDecrypt.DecEndTime != DateTime.MinValue.Date)
                entity.DecEndTime = fileDecrypt.DecEndTime.Value;

            if (fileDecrypt.DecStartTime != null && fileDecrypt.DecStartTime != DateTime.MinValue.Date)
                entity.DecStartTime = fileDecrypt.DecStartTime.Value;
        }

        /// <summary>
        /// 转换为实体
        /// </summary>
        private DmsFileDecryptDataEntity Mapping(FileDecryptInfo dec)
        {
            // The start and end times are not copied from dec; the checks below set the new
            // entity's times to null if they equal DateTime.MinValue's date.
            var entity = new DmsFileDecryptDataEntity
            {
                DecryptIP = dec.DecryptIP,
                DecryptError = dec.DecryptError,
                DecryptState = dec.DecryptState,
                StorageId = dec.StorageId,
                StoragePath = dec.StoragePath,
                FileVerId = dec.FileVerId,
                RegionId = dec.RegionId,
                FileName = dec.FileName
            };

            if (entity.DecStartTime == DateTime.MinValue.Date)
                entity.DecStartTime = null;

            if (entity.DecEndTime == DateTime.MinValue.Date)
                entity.DecEndTime = null;

            return entity;
        }

        /// <summary>
        /// 解密实体转换为解密文件对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private FileDecryptInfo EntityToInfo(DmsFileDecryptDataEntity entity)
        {
            // A field-by-field copy of all ten columns, used by both read paths.
            return new FileDecryptInfo
            {
                DecEndTime = entity.DecEndTime,
                DecryptError = entity.DecryptError,
                DecryptIP = entity.DecryptIP,
                DecryptState = entity.DecryptState,
                DecStartTime = entity.DecStartTime,
                FileVerId = entity.FileVerId,
                RegionId = entity.RegionId,
                StorageId = entity.StorageId,
                StoragePath = entity.StoragePath,
                FileName = entity.FileName
            };
        }

        /// <summary>
        /// 删除共享文件方法（此删除为内部调用）
        /// </summary>
        /// <param name="StorageId">StorageId</param>
        /// <param name="StorageKey">StorageKey</param>
        /// <returns>全局错误代码</returns>
        public static int DeleteSharedStorageFile(int StorageId, string StorageKey)
        {
            //删除加密后的文件
            var region = RegionConfig.CurrentRegion;
            // The file agent is built for the current region with that region's TSAP setting.
            var fileAgent = FAInstance.Create(region, region.TSAP);
            // The existence check blocks on .Result before deciding whether to delete.
            var result = fileAgent.ExistsFileAsync(StorageId, StorageKey).Result;
            if (result)
            {
                // The delete is requested only when the file exists; the method returns 0 whether
                // or not a file was found.
                fileAgent.DeleteFileAsync(StorageId, StorageKey);
            }
            return 0;
        }

        public static bool isOpenRedisThread = false;


        /// <summary>
        /// The Redis connection settings are read once from environment variables when the type is
        /// initialized, and the fallback after ?? applies when a variable is unset.
        /// </summary>
        private static string HostID = Environment.GetEnvironmentVariable("RedisHostID") ?? "";
        private static string HostName = Environment.GetEnvironmentVariable("RedisHostName") ?? "redis";

        private static string Password = Environment.GetEnvironmentVariable("RedisPassword") ?? "";
        /// <summary>
        /// The port stays a string here and is turned into a number lazily by Port.
        /// </summary>
        private static string PortStr = Environment.GetEnvironmentVariable("RedisPort") ?? "6379";
        /// <summary>
        /// Zero means the port has not been parsed yet.
        /// </summary>
        private static int _port = 0;

        /// <summary>
        /// On first read PortStr is parsed into _port. A value that does not parse, such as "abc",
        /// makes TryParse return false and the port falls back to 6379. A value of "0" parses to 0,
        /// which still counts as not parsed, so it is parsed again on every read.
        /// </summary>
        private static int Port
        {
            get
            {
                if (_port == 0)
                    if (!int.TryParse(PortStr, out _port))
                        _port = 6379;

                return _port;
            }
        }
    }
}
