using MelvoZa.S3.Model;
using System;
using System.Net;

namespace MelvoZa.S3
{
    /// <summary>
    /// A refusal of an S3 request: its S3 error code and the HTTP status it answers with.
    /// </summary>
    public class EDoc2S3Exception : Exception
    {
        public EDoc2S3Exception(S3ErrorCode errorCode, HttpStatusCode statusCode, string message) : base(message)
        {
            ErrorCode = errorCode;
            StatusCode = statusCode;
        }

        public S3ErrorCode ErrorCode { get; }

        public HttpStatusCode StatusCode { get; }
    }
}
