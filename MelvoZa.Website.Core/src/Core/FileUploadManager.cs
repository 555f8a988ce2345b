/*
 * Turns posted JSON into upload or update request objects and tracks per-upload progress in a
 * shared cache. FileUploadJsonConverter is built with the raw JSON text. It deserializes that text
 * into a FileUploadInfo or FileUpdateInfo, then rebuilds the FAInput member so its FileMd5 and
 * HeadMd5 come from the token being read. UploadProgress instances share one static cache keyed by
 * UploadId. Push stores the current instance, Fetch reads it back (or falls back to the caller),
 * and RemoveFromCache deletes the entry.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Common.Cache;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;
using MelvoZa.Region;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelvoZa.Package.Log;

namespace MelvoZa.Website.Core
{
    /// <summary>
    /// 对分片上传文件的JsonConverter转换方式进行设置
    /// </summary>
    public class FileUploadJsonConverter : JsonConverter
    {
        /// <summary>
        /// Raw JSON supplied at construction. Create and CreateUpdate build their base objects from
        /// this string, not from the token the reader is positioned on, so each converter instance
        /// is tied to the JSON it was built with.
        /// </summary>
        private string JsonStr { get; set; }

        public FileUploadJsonConverter(string json)
        {
            JsonStr = json;
        }
        /// <summary>
        /// A type named exactly FileUpdateInfo is checked for assignability to FileUpdateInfo.
        /// Every other type is checked against FileUploadInfo.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType.Name == "FileUpdateInfo")
            {
                return typeof(FileUpdateInfo).IsAssignableFrom(objectType);
            }

            return typeof(FileUploadInfo).IsAssignableFrom(objectType);

        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {

            // Loads the whole current token so it can be read twice: once for the hash values in
            // Create or CreateUpdate, and once by Populate.
            JObject jsonObject = JObject.Load(reader);
            // The choice is by simple type name. Only a type named "FileUploadInfo" takes this
            // branch; every other type, including FileUpdateInfo, goes to CreateUpdate and is cast
            // to FileUpdateInfo.
            if (objectType.Name == "FileUploadInfo")
            {
                var target = (FileUploadInfo)Create(reader, objectType, jsonObject, existingValue, serializer);
                // Populate then copies the loaded token's members onto the object that Create
                // returned, using a fresh reader over the buffered JObject.
                serializer.Populate(jsonObject.CreateReader(), target);
                return target;
            }

            var targetUpdate = (FileUpdateInfo)CreateUpdate(reader, objectType, jsonObject, existingValue, serializer);
            serializer.Populate(jsonObject.CreateReader(), targetUpdate);
            return targetUpdate;


        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The converter only reads; serializing a value through it throws.
            throw new NotSupportedException();
        }

        protected FileUploadInfo Create(JsonReader reader, Type objectType, JObject jsonObject, object existingValue,
                                JsonSerializer serializer)
        {
            // The base object comes from the stored JsonStr. Its FAInput supplies the version id,
            // storage type, rule result and file name kept below.
            var target = JsonConvert.DeserializeObject<FileUploadInfo>(JsonStr);
            var faInput = target.FAInput;
            var fileMd5 = string.Empty;
            var headMd5 = string.Empty;
            // A missing FileMd5 or HeadMd5 leaves the empty string. If the token has no FAInput
            // member at all, the first index yields null and the second index throws.
            if (jsonObject["FAInput"]["FileMd5"] != null)
            {
                fileMd5 = jsonObject["FAInput"]["FileMd5"].ToString();
            }
            if (jsonObject["FAInput"]["HeadMd5"] != null)
            {
                headMd5 = jsonObject["FAInput"]["HeadMd5"].ToString();
            }
            // FAInput is replaced with a new FAWriteFileInput whose last argument is 0. Fields of
            // the old input other than the four passed here are not carried over.
            target.FAInput = new FAWriteFileInput(faInput.FileVerId, faInput.FileStorageType,
            faInput.RuleStorageResult, faInput.FileName, fileMd5, headMd5, 0);
            return target;
        }

        protected FileUpdateInfo CreateUpdate(JsonReader reader, Type objectType, JObject jsonObject, object existingValue,
                        JsonSerializer serializer)
        {
            // Same steps as Create, but the base object is deserialized as FileUpdateInfo.
            var target = JsonConvert.DeserializeObject<FileUpdateInfo>(JsonStr);
            var faInput = target.FAInput;
            var fileMd5 = string.Empty;
            var headMd5 = string.Empty;
            if (jsonObject["FAInput"]["FileMd5"] != null)
            {
                fileMd5 = jsonObject["FAInput"]["FileMd5"].ToString();
            }
            if (jsonObject["FAInput"]["HeadMd5"] != null)
            {
                headMd5 = jsonObject["FAInput"]["HeadMd5"].ToString();
            }
            // Rebuilds FAInput from the deserialized input plus the hashes read from the token, as
            // in Create.
            target.FAInput = new FAWriteFileInput(faInput.FileVerId, faInput.FileStorageType,
            faInput.RuleStorageResult, faInput.FileName, fileMd5, headMd5, 0);
            return target;
        }
    }

    /// <summary>
    /// 表示上传进度
    /// </summary>
    [Serializable]
    public sealed class UploadProgress
    {
        /// <summary>
        /// One static cache shared by every UploadProgress instance in the process. Entries are
        /// keyed by UploadId, so all requests for the same upload see the same entry.
        /// </summary>
        private static EDoc2CacheManager uploadCache = new EDoc2CacheManager(new CacheConfig
        {
            CacheName = "uploadCache",
            Appendonly = true,
        });

        public UploadProgress(string uploadId = "")
        {
            // With no id given, the id is taken from the "upload" query-string value, defaulting
            // to the empty string. An empty id makes Fetch, Push and RemoveFromCache do nothing.
            if (string.IsNullOrEmpty(uploadId))
            {
                UploadId = PageHelper.GetQueryStringValue("upload", "");
            }
            else
            {
                UploadId = uploadId;
            }
        }

        /// <summary>
        /// 获取或设置文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 获取或设置上传进度的消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 获取或设置上传进度的状态
        /// </summary>
        public UploadStatus Status { get; set; }

        /// <summary>
        /// 获取或设置附加的标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 获取或设置当文件的上传位置。单位为字节。
        /// </summary>
        public long Position { get; set; }

        /// <summary>
        /// 获取或设置当前上传的百分比位置。值为0到100之间的数。
        /// </summary>
        public long Percent { get; set; }

        /// <summary>
        /// 上传的唯一ID
        /// </summary>
        public string UploadId { get; set; }

        /// <summary>
        /// 错误代号
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 返回当前JSON格式的字符串形式。
        /// </summary>
        /// <returns>当前字符串的JSON格式的字符串形式。</returns>
        public override string ToString()
        {
            // Position is not included. Status is written as its enum name rather than its number.
            return JsonConvert.SerializeObject(new { UploadId, FileName, Status = Status.ToString(), Message, Percent, ErrorCode, Tag });
        }

        /// <summary>
        /// 更新上传进度
        /// </summary>
        public UploadProgress Fetch()
        {
            // Returns the cached entry for this UploadId when one exists; otherwise returns this
            // instance unchanged. The caller therefore never gets null.
            if (string.IsNullOrEmpty(UploadId))
            {
                return this;
            }
            UploadProgress result = (UploadProgress)uploadCache.Get(UploadId);

            if (result == null)
            {
                return this;
            }
            return result;
        }
        /// <summary>
        /// 更新上传进度
        /// </summary>
        /// <param name="uploadId"></param>
        /// <returns></returns>
        public UploadProgress Fetch(string uploadId)
        {
            // Looks up the given id instead of this instance's UploadId; an empty id or a cache
            // miss returns this instance.
            if (string.IsNullOrEmpty(uploadId))
            {
                return this;
            }
            UploadProgress result = (UploadProgress)uploadCache.Get(uploadId);

            if (result == null)
            {
                return this;
            }
            return result;
        }

        /// <summary>
        /// 推送上传进度
        /// </summary>
        public void Push()
        {
            if (string.IsNullOrEmpty(UploadId))
            {
                return;
            }
            // Stores this instance under its UploadId, replacing any earlier entry. A later Fetch
            // with the same id returns what the cache holds for this key.
            uploadCache[UploadId] = this;
        }

        /// <summary>
        /// 从上传缓存中移除
        /// </summary>
        public void RemoveFromCache()
        {
            if (string.IsNullOrEmpty(UploadId))
            {
                return;
            }
            // Deletes the entry for this UploadId; the overload below does the same for an
            // explicit id.
            uploadCache.Remove(UploadId);
        }
        public void RemoveFromCache(string uploadId)
        {
            if (string.IsNullOrEmpty(uploadId))
            {
                return;
            }
            uploadCache.Remove(uploadId);
        }
    }
}
