using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelvoZa.S3.Model
{
    /// <summary>
    /// The S3 error codes the API answers with.
    /// </summary>
    public enum S3ErrorCode
    {
        AccessDenied,
        InternalError,
        InvalidArgument,
        InvalidPart,
        MissingContentLength,
        NoSuchBucket,
        NoSuchKey,
        NoSuchUpload,
    }

    /// <summary>
    /// A request of a signed-in user (its token) on an object of a bucket (PublicRoot or PersonalRoot).
    /// </summary>
    public class S3Request
    {
        public S3Request()
        {
        }

        public S3Request(string token)
        {
            Token = token;
        }

        public string Token { get; set; }

        public string BucketName { get; set; }

        public string ObjectKey { get; set; }
    }

    public class S3GetACLRequest : S3Request
    {
        public S3GetACLRequest(string token) : base(token) { }
    }

    public class S3HeadObjectRequest : S3Request
    {
        public S3HeadObjectRequest(string token) : base(token) { }
    }

    public class S3GetObjectRequest : S3Request
    {
        public S3GetObjectRequest(string token) : base(token) { }

        /// <summary>
        /// The Range header: bytes=first-last, first- or -suffixLength.
        /// </summary>
        public string Range { get; set; }
    }

    public class S3PutObjectRequest : S3Request
    {
        public S3PutObjectRequest(string token) : base(token) { }

        public string ContentMD5 { get; set; }

        public long ContentLength { get; set; }
    }

    public class S3UploadPartRequest : S3Request
    {
        public S3UploadPartRequest(string token) : base(token) { }

        public long ContentLength { get; set; }

        public string UploadId { get; set; }

        public int PartNumber { get; set; }
    }

    public class S3ListPartsRequest : S3Request
    {
        public S3ListPartsRequest(string token) : base(token) { }

        public string UploadId { get; set; }

        public int MaxParts { get; set; }

        public int PartNumberMarker { get; set; }
    }

    public class S3CompleteMultipartUploadRequest : S3Request
    {
        public S3CompleteMultipartUploadRequest(string token) : base(token) { }

        public string UploadId { get; set; }
    }

    public class S3ListObjectRequest : S3Request
    {
        public S3ListObjectRequest(string token) : base(token) { }

        public string Delimiter { get; set; }

        public string Prefix { get; set; }

        public string Marker { get; set; }

        public int MaxKeys { get; set; }
    }

    public class S3CopyObjectRequest : S3Request
    {
        public S3CopyObjectRequest(string token) : base(token) { }

        public string SourceBucketName { get; set; }

        public string SourceObjectKey { get; set; }

        public string DestBucketName { get; set; }

        public string DestObjectKey { get; set; }
    }

    /// <summary>
    /// The body of a multiple-object delete: &lt;Delete&gt;&lt;Quiet/&gt;&lt;Object&gt;&lt;Key/&gt;&lt;/Object&gt;...&lt;/Delete&gt;.
    /// </summary>
    public class S3DeleteObjectsRequest : S3Request
    {
        public bool Quiet { get; set; }

        public List<string> Keys { get; set; } = new List<string>();
    }

    /// <summary>
    /// An object as the service finds it: its content (the range asked for) and what the headers tell of it.
    /// </summary>
    public class S3ObjectResult
    {
        public string ETag { get; set; }

        public DateTime LastModified { get; set; }

        public string ContentType { get; set; }

        public long ContentLength { get; set; }

        public string ContentRange { get; set; }

        public byte[] Content { get; set; }
    }

    public class S3Owner
    {
        public string ID { get; set; }

        public string DisplayName { get; set; }
    }

    public class S3Bucket
    {
        public string Name { get; set; }

        public DateTime CreationDate { get; set; }
    }

    [XmlRoot("ListAllMyBucketsResult")]
    public class S3ListAllMyBucketsResult
    {
        public S3Owner Owner { get; set; }

        [XmlArrayItem("Bucket")]
        public List<S3Bucket> Buckets { get; set; }
    }

    public class S3Contents
    {
        public string Key { get; set; }

        public DateTime LastModified { get; set; }

        public string ETag { get; set; }

        public long Size { get; set; }

        public string StorageClass { get; set; } = "STANDARD";
    }

    public class S3CommonPrefix
    {
        public string Prefix { get; set; }
    }

    [XmlRoot("ListBucketResult")]
    public class S3ListObjectResult
    {
        public string Name { get; set; }

        public string Prefix { get; set; }

        public string Marker { get; set; }

        public string NextMarker { get; set; }

        public int MaxKeys { get; set; }

        public string Delimiter { get; set; }

        public bool IsTruncated { get; set; }

        [XmlElement("Contents")]
        public List<S3Contents> Contents { get; set; }

        [XmlElement("CommonPrefixes")]
        public List<S3CommonPrefix> CommonPrefixes { get; set; }
    }

    public class S3Grantee
    {
        [XmlAttribute("type", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string Type { get; set; } = "CanonicalUser";

        public string ID { get; set; }

        public string DisplayName { get; set; }
    }

    public class S3Grant
    {
        public S3Grantee Grantee { get; set; }

        public string Permission { get; set; }
    }

    [XmlRoot("AccessControlPolicy")]
    public class S3ACLResult
    {
        public S3Owner Owner { get; set; }

        [XmlArrayItem("Grant")]
        public List<S3Grant> AccessControlList { get; set; }
    }

    public class S3Part
    {
        public int PartNumber { get; set; }

        public DateTime LastModified { get; set; }

        public string ETag { get; set; }

        public long Size { get; set; }
    }

    [XmlRoot("ListPartsResult")]
    public class S3ListPartsResult
    {
        public string Bucket { get; set; }

        public string Key { get; set; }

        public string UploadId { get; set; }

        public int PartNumberMarker { get; set; }

        public int NextPartNumberMarker { get; set; }

        public int MaxParts { get; set; }

        public bool IsTruncated { get; set; }

        [XmlElement("Part")]
        public List<S3Part> Parts { get; set; }
    }

    [XmlRoot("InitiateMultipartUploadResult")]
    public class S3InitiateMultipartUploadResult
    {
        public string Bucket { get; set; }

        public string Key { get; set; }

        public string UploadId { get; set; }
    }

    [XmlRoot("CompleteMultipartUploadResult")]
    public class S3CompleteMultipartUploadResult
    {
        public string Location { get; set; }

        public string Bucket { get; set; }

        public string Key { get; set; }

        public string ETag { get; set; }
    }

    [XmlRoot("CopyObjectResult")]
    public class S3CopyObjectResult
    {
        public DateTime LastModified { get; set; }

        public string ETag { get; set; }
    }

    public class S3DeletedObject
    {
        public string Key { get; set; }
    }

    public class S3DeleteError
    {
        public string Key { get; set; }

        public string Code { get; set; }

        public string Message { get; set; }
    }

    [XmlRoot("DeleteResult")]
    public class S3DeleteObjectsResult
    {
        [XmlElement("Deleted")]
        public List<S3DeletedObject> Deleted { get; set; }

        [XmlElement("Error")]
        public List<S3DeleteError> Errors { get; set; }
    }

    [XmlRoot("Error")]
    public class S3ErrorResult
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public string Resource { get; set; }

        public string RequestId { get; set; }
    }
}
