using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.RuleStorageService;
using MelvoZa.S3.Model;
using MelvoZa.Services;
using Microsoft.AspNetCore.StaticFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace MelvoZa.S3
{
    /// <summary>
    /// The S3 API over the documents: the buckets are the company folder (PublicRoot) and the user's personal folder
    /// (PersonalRoot); an object key is the path of folder names from the bucket down to a file ("a/b/c.txt"), or to
    /// a folder when it ends with '/'. Parts of a multipart upload wait in wwwroot/external/S3Upload until completed.
    /// </summary>
    public class S3Service
    {
        public const string PublicRoot = "PublicRoot";
        public const string PersonalRoot = "PersonalRoot";

        private readonly IEDoc2Instance instance;

        private S3Service(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public static S3Service S3ServiceInstance(IEDoc2Instance instance)
        {
            return new S3Service(instance);
        }

        private static string PartsFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "S3Upload"); }
        }

        public Task<S3ListAllMyBucketsResult> GetService()
        {
            var buckets = new[] { PublicRoot, PersonalRoot }.Select(name => new S3Bucket { Name = name, CreationDate = instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(name == PublicRoot ? DocumentManagement.TopPublicFolderId : DocumentManagement.TopPersonalFolderId).FolderCreateTime }).ToList();
            return Task.FromResult(new S3ListAllMyBucketsResult { Buckets = buckets });
        }

        /// <summary>
        /// The owner of the bucket's objects, the user, holds full control of the object.
        /// </summary>
        public Task<S3ACLResult> GetACL(S3GetACLRequest request)
        {
            if (!string.IsNullOrEmpty(request.ObjectKey))
            {
                FindObject(request.Token, request.BucketName, request.ObjectKey);
            }
            S3Owner owner = Owner(request.Token);
            return Task.FromResult(new S3ACLResult { Owner = owner, AccessControlList = new List<S3Grant> { new S3Grant { Grantee = new S3Grantee { ID = owner.ID, DisplayName = owner.DisplayName }, Permission = "FULL_CONTROL" } } });
        }

        public Task<S3ObjectResult> GetObject(S3GetObjectRequest request)
        {
            IEDoc2File file = FindObject(request.Token, request.BucketName, request.ObjectKey) as IEDoc2File ?? throw NoSuchKey(request.ObjectKey);
            byte[] content = ReadContent(request.Token, file);
            var result = ObjectResult(file, content.Length);
            result.Content = content;
            if (!string.IsNullOrEmpty(request.Range) && request.Range.StartsWith("bytes=") && content.Length > 0)
            {
                string[] range = request.Range.Substring(6).Split(',')[0].Split('-');
                long first, last;
                if (range[0] == "")
                {
                    first = Math.Max(0, content.Length - long.Parse(range[1]));
                    last = content.Length - 1;
                }
                else
                {
                    first = long.Parse(range[0]);
                    last = range[1] == "" ? content.Length - 1 : Math.Min(long.Parse(range[1]), content.Length - 1);
                }
                if (first > last)
                {
                    throw new EDoc2S3Exception(S3ErrorCode.InvalidArgument, HttpStatusCode.RequestedRangeNotSatisfiable, "The requested range is not satisfiable");
                }
                result.Content = content.Skip((int)first).Take((int)(last - first + 1)).ToArray();
                result.ContentRange = $"bytes {first}-{last}/{content.Length}";
            }
            result.ContentLength = result.Content.Length;
            return Task.FromResult(result);
        }

        public Task<S3ObjectResult> HeadObject(S3HeadObjectRequest request)
        {
            IEDoc2File file = FindObject(request.Token, request.BucketName, request.ObjectKey) as IEDoc2File ?? throw NoSuchKey(request.ObjectKey);
            return Task.FromResult(ObjectResult(file, file.FileCurSize));
        }

        /// <summary>
        /// The objects whose keys begin with the prefix, after the marker, in key order: the folders' keys end with
        /// '/'; with a delimiter, what lies deeper than the prefix's next delimiter is one common prefix.
        /// </summary>
        public Task<S3ListObjectResult> ListObjects(S3ListObjectRequest request)
        {
            int folderId = BucketFolderId(request.Token, request.BucketName);
            var objects = new List<S3Contents>();
            AddObjects(request.Token, folderId, "", objects);
            var result = new S3ListObjectResult { Name = request.BucketName, Prefix = request.Prefix, Marker = request.Marker, MaxKeys = request.MaxKeys, Delimiter = request.Delimiter, Contents = new List<S3Contents>(), CommonPrefixes = new List<S3CommonPrefix>() };
            string prefix = request.Prefix ?? "";
            foreach (S3Contents item in objects.Where(o => o.Key.StartsWith(prefix) && string.CompareOrdinal(o.Key, request.Marker ?? "") > 0).OrderBy(o => o.Key, StringComparer.Ordinal))
            {
                int cut = string.IsNullOrEmpty(request.Delimiter) ? -1 : item.Key.IndexOf(request.Delimiter, prefix.Length, StringComparison.Ordinal);
                string commonPrefix = cut < 0 ? null : item.Key.Substring(0, cut + request.Delimiter.Length);
                if (commonPrefix != null && result.CommonPrefixes.Any(p => p.Prefix == commonPrefix))
                {
                    continue;
                }
                if (result.Contents.Count + result.CommonPrefixes.Count == request.MaxKeys)
                {
                    result.IsTruncated = true;
                    break;
                }
                if (commonPrefix != null)
                {
                    result.CommonPrefixes.Add(new S3CommonPrefix { Prefix = commonPrefix });
                }
                else
                {
                    result.Contents.Add(item);
                }
                result.NextMarker = commonPrefix ?? item.Key;
            }
            if (!result.IsTruncated)
            {
                result.NextMarker = null;
            }
            return Task.FromResult(result);
        }

        public Task CreateFolder(S3PutObjectRequest request)
        {
            FolderOf(request.Token, request.BucketName, request.ObjectKey.TrimEnd('/') + "/x", true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Puts the body as the object: a new file, its folders made as needed, or a new version of the file there.
        /// </summary>
        public async Task PutObject(S3PutObjectRequest request, Func<Action<byte[]>, Task> uploadData)
        {
            byte[] content = null;
            await uploadData(data => content = data);
            if (content == null)
            {
                throw new EDoc2S3Exception(S3ErrorCode.InvalidArgument, HttpStatusCode.BadRequest, "The body is longer than its Content-Length.");
            }
            if (!string.IsNullOrEmpty(request.ContentMD5) && Convert.ToBase64String(MD5.HashData(content)) != request.ContentMD5)
            {
                throw new EDoc2S3Exception(S3ErrorCode.InvalidArgument, HttpStatusCode.BadRequest, "The Content-MD5 you specified did not match what we received.");
            }
            WriteObject(request.Token, request.BucketName, request.ObjectKey, content);
        }

        public Task<S3CopyObjectResult> CopyObject(S3CopyObjectRequest request)
        {
            IEDoc2File source = FindObject(request.Token, request.SourceBucketName, request.SourceObjectKey) as IEDoc2File ?? throw NoSuchKey(request.SourceObjectKey);
            IEDoc2File file = WriteObject(request.Token, request.DestBucketName, request.DestObjectKey, ReadContent(request.Token, source));
            return Task.FromResult(new S3CopyObjectResult { LastModified = file.FileModifyTime, ETag = ETag(file) });
        }

        public Task<S3InitiateMultipartUploadResult> InitiatedMultipartUpload(S3PutObjectRequest request)
        {
            FolderOf(request.Token, request.BucketName, request.ObjectKey, false);
            Directory.CreateDirectory(PartsFolder);
            return Task.FromResult(new S3InitiateMultipartUploadResult { Bucket = request.BucketName, Key = request.ObjectKey, UploadId = Guid.NewGuid().ToString("N") });
        }

        public async Task<string> UploadPart(S3UploadPartRequest request, Func<Action<byte[]>, Task> uploadData)
        {
            string etag = null;
            await uploadData(data =>
            {
                File.WriteAllBytes(PartPath(request.UploadId, request.PartNumber), data);
                etag = ETag(MD5.HashData(data));
            });
            return etag;
        }

        public Task<S3ListPartsResult> ListParts(S3ListPartsRequest request)
        {
            List<S3Part> parts = Parts(request.UploadId).Where(p => p.PartNumber > request.PartNumberMarker).ToList();
            var result = new S3ListPartsResult { Bucket = request.BucketName, Key = request.ObjectKey, UploadId = request.UploadId, PartNumberMarker = request.PartNumberMarker, MaxParts = request.MaxParts, IsTruncated = parts.Count > request.MaxParts, Parts = parts.Take(request.MaxParts).ToList() };
            result.NextPartNumberMarker = result.Parts.Count == 0 ? 0 : result.Parts.Last().PartNumber;
            return Task.FromResult(result);
        }

        /// <summary>
        /// Joins the parts in their numbers' order into the object, and drops them.
        /// </summary>
        public Task<S3CompleteMultipartUploadResult> CompleteMultipartUpload(S3CompleteMultipartUploadRequest request)
        {
            List<S3Part> parts = Parts(request.UploadId);
            if (parts.Count == 0)
            {
                throw NoSuchUpload();
            }
            var content = new MemoryStream();
            foreach (S3Part part in parts)
            {
                byte[] data = File.ReadAllBytes(PartPath(request.UploadId, part.PartNumber));
                content.Write(data, 0, data.Length);
            }
            IEDoc2File file = WriteObject(request.Token, request.BucketName, request.ObjectKey, content.ToArray());
            AbortMultipartUpload(request.Token, request.UploadId);
            return Task.FromResult(new S3CompleteMultipartUploadResult { Bucket = request.BucketName, Key = request.ObjectKey, Location = "/" + request.BucketName + "/" + request.ObjectKey, ETag = ETag(file) });
        }

        public Task AbortMultipartUpload(string token, string uploadId)
        {
            List<S3Part> parts = Parts(uploadId);
            foreach (S3Part part in parts)
            {
                File.Delete(PartPath(uploadId, part.PartNumber));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes the file or folder of the key into the recycle bin; a key that names nothing is deleted already.
        /// </summary>
        public Task DeleteObject(string token, string bucketName, string objectKey)
        {
            object item = FindObject(token, bucketName, objectKey);
            int result = item == null ? (int)EDocErrorCode.Success
                : instance.DocumentManagement.Delete(token, item is IEDoc2Folder folder ? new[] { folder.FolderId } : null, item is IEDoc2File file ? new[] { file.FileId } : null, true, false, false, null);
            Check(result);
            return Task.CompletedTask;
        }

        public async Task<S3DeleteObjectsResult> DeleteMultipleObjects(S3DeleteObjectsRequest request)
        {
            var result = new S3DeleteObjectsResult { Deleted = new List<S3DeletedObject>(), Errors = new List<S3DeleteError>() };
            foreach (string key in request.Keys)
            {
                try
                {
                    await DeleteObject(request.Token, request.BucketName, key);
                    if (!request.Quiet)
                    {
                        result.Deleted.Add(new S3DeletedObject { Key = key });
                    }
                }
                catch (EDoc2S3Exception ex)
                {
                    result.Errors.Add(new S3DeleteError { Key = key, Code = ex.ErrorCode.ToString(), Message = ex.Message });
                }
            }
            return result;
        }

        private IEDoc2File WriteObject(string token, string bucketName, string objectKey, byte[] content)
        {
            int folderId = FolderOf(token, bucketName, objectKey, true);
            string name = objectKey.Substring(objectKey.LastIndexOf('/') + 1);
            IEDoc2File file = Child(token, folderId, name) as IEDoc2File;
            if (file == null)
            {
                int fileId = instance.ImportSyncManagement.ImportFile(token, folderId, name, content.Length, new MemoryStream(content), out string error);
                if (fileId == 0)
                {
                    throw new EDoc2S3Exception(S3ErrorCode.AccessDenied, HttpStatusCode.Forbidden, error);
                }
                instance.DocumentManagement.GetFileById(token, fileId, out file);
                return file;
            }
            instance.RuleStorageManagement.GetUploadRuleResult(token, folderId, file.FileId, content.Length, true, 0, out RuleStorageResult rule);
            Check(instance.DocumentManagement.CreateFileVersion(rule.RegionId, token, file.FileId, content.Length, name, Path.GetExtension(name), 0, out FileVerValueInfo version));
            FileAgentBase.Create(FA.FAInstance, instance).WriteFileAsync(token, rule.RegionId, new FAInput(version.FileVerId, FileStorageType.FILE_DATA, rule, name), new MemoryStream(content)).Wait();
            Check(instance.DocumentManagement.CompleteFileverForStrategyUpdate(token, file.FileId, version.FileVerId, content.Length, EdocFileVerUpdateStrategy.None, null, null, null, DateTime.Now));
            instance.DocumentManagement.GetFileById(token, file.FileId, out file);
            return file;
        }

        private byte[] ReadContent(string token, IEDoc2File file)
        {
            Check(instance.RuleStorageManagement.GetDownloadRuleResult(token, file.FileCurVerId, out RuleStorageResult rule));
            var content = new MemoryStream();
            FADownloadResult read = FileAgentBase.Create(FA.FAInstance, instance).DownloadFileAsync(token, rule.RegionId, new FAInput(file.FileCurVerId, FileStorageType.FILE_DATA, rule, file.FileName), content).Result;
            if (!read.IsSuccess)
            {
                throw new EDoc2S3Exception(S3ErrorCode.InternalError, HttpStatusCode.InternalServerError, read.Reason);
            }
            return content.ToArray();
        }

        private void AddObjects(string token, int folderId, string path, List<S3Contents> objects)
        {
            Check(instance.DocumentManagement.GetChildFolderList(token, folderId, out List<IEDoc2Folder> folders));
            foreach (IEDoc2Folder folder in folders)
            {
                objects.Add(new S3Contents { Key = path + folder.FolderName + "/", LastModified = folder.FolderModifyTime, ETag = "\"\"" });
                AddObjects(token, folder.FolderId, path + folder.FolderName + "/", objects);
            }
            Check(instance.DocumentManagement.GetChildFileList(token, folderId, out List<IEDoc2File> files));
            objects.AddRange(files.Select(f => new S3Contents { Key = path + f.FileName, LastModified = f.FileModifyTime, ETag = ETag(f), Size = f.FileCurSize }));
        }

        /// <summary>
        /// The file (IEDoc2File) or folder (IEDoc2Folder, for a key ending with '/') of the key, or null.
        /// </summary>
        private object FindObject(string token, string bucketName, string objectKey)
        {
            int folderId = FolderOf(token, bucketName, objectKey, false);
            if (folderId == 0)
            {
                return null;
            }
            if (objectKey.EndsWith("/"))
            {
                return instance.DocumentManagement.GetFolderById(token, folderId, out IEDoc2Folder folder) == (int)EDocErrorCode.Success ? folder : null;
            }
            return Child(token, folderId, objectKey.Substring(objectKey.LastIndexOf('/') + 1)) as IEDoc2File;
        }

        /// <summary>
        /// The folder the key's object is in (the folder itself for a key ending with '/'); 0 when a folder on the
        /// way is missing, unless create makes it.
        /// </summary>
        private int FolderOf(string token, string bucketName, string objectKey, bool create)
        {
            int folderId = BucketFolderId(token, bucketName);
            string[] names = objectKey.Split('/');
            foreach (string name in names.Take(names.Length - 1).Where(n => n != ""))
            {
                IEDoc2Folder folder = Child(token, folderId, name + "/") as IEDoc2Folder;
                if (folder == null && create)
                {
                    Check(instance.DocumentManagement.CreateFolder(token, folderId, name, null, 0, 0, 0, null, null, 0, out folder));
                }
                if (folder == null)
                {
                    return 0;
                }
                folderId = folder.FolderId;
            }
            return folderId;
        }

        /// <summary>
        /// The folder (name ending with '/') or the file of that name directly in the folder, or null.
        /// </summary>
        private object Child(string token, int folderId, string name)
        {
            if (name.EndsWith("/"))
            {
                Check(instance.DocumentManagement.GetChildFolderList(token, folderId, out List<IEDoc2Folder> folders));
                return folders.FirstOrDefault(f => f.FolderName == name.TrimEnd('/'));
            }
            Check(instance.DocumentManagement.GetChildFileList(token, folderId, out List<IEDoc2File> files));
            return files.FirstOrDefault(f => f.FileName == name);
        }

        private int BucketFolderId(string token, string bucketName)
        {
            int folderId;
            Check(bucketName == PersonalRoot ? instance.DocumentManagement.GetTopPersonalFolderId(token, out folderId) : instance.DocumentManagement.GetTopPublicFolderId(token, out folderId));
            return folderId;
        }

        private S3Owner Owner(string token)
        {
            Check(instance.OrgnizationManagement.GetCurrentUserInfo(token, out Dto.Org.UserInfo user));
            return new S3Owner { ID = user.IdentityId.ToString(), DisplayName = user.Name };
        }

        private List<S3Part> Parts(string uploadId)
        {
            if (string.IsNullOrEmpty(uploadId) || uploadId.Any(c => !char.IsLetterOrDigit(c)) || !Directory.Exists(PartsFolder))
            {
                throw NoSuchUpload();
            }
            return Directory.GetFiles(PartsFolder, uploadId + "_*")
                .Select(path => new FileInfo(path))
                .Select(info => new S3Part { PartNumber = int.Parse(info.Name.Substring(uploadId.Length + 1)), LastModified = info.LastWriteTime, Size = info.Length, ETag = ETag(MD5.HashData(File.ReadAllBytes(info.FullName))) })
                .OrderBy(p => p.PartNumber).ToList();
        }

        private static string PartPath(string uploadId, int partNumber)
        {
            if (string.IsNullOrEmpty(uploadId) || uploadId.Any(c => !char.IsLetterOrDigit(c)))
            {
                throw NoSuchUpload();
            }
            return Path.Combine(PartsFolder, uploadId + "_" + partNumber);
        }

        private static S3ObjectResult ObjectResult(IEDoc2File file, long length)
        {
            new FileExtensionContentTypeProvider().TryGetContentType(file.FileName, out string contentType);
            return new S3ObjectResult { ETag = ETag(file), LastModified = file.FileModifyTime, ContentLength = length, ContentType = contentType ?? "application/octet-stream" };
        }

        /// <summary>
        /// A file's tag is its current version's id: it changes with each new version.
        /// </summary>
        private static string ETag(IEDoc2File file)
        {
            return "\"" + file.FileCurVerId + "\"";
        }

        private static string ETag(byte[] md5)
        {
            return "\"" + Convert.ToHexString(md5).ToLower() + "\"";
        }

        private static EDoc2S3Exception NoSuchUpload()
        {
            return new EDoc2S3Exception(S3ErrorCode.NoSuchUpload, HttpStatusCode.NotFound, "The specified upload does not exist.");
        }

        private static EDoc2S3Exception NoSuchKey(string objectKey)
        {
            return new EDoc2S3Exception(S3ErrorCode.NoSuchKey, HttpStatusCode.NotFound, "The specified key does not exist: " + objectKey);
        }

        private static void Check(int result)
        {
            if (result != (int)EDocErrorCode.Success)
            {
                throw new EDoc2S3Exception(S3ErrorCode.AccessDenied, HttpStatusCode.Forbidden, "Access Denied (" + result + ")");
            }
        }
    }
}
