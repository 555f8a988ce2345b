/*
 * Exception carrying a numeric ErrorCode beside its message. Both constructors set it, and the
 * second keeps the cause as InnerException.
 */
using System;

namespace MelvoZa.Website.Core.Model.VDriveModels
{
    public class WebApiException : Exception
    {
        public int ErrorCode { get; protected set; }

        public WebApiException(int errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }

        public WebApiException(int errorCode, string errorMessage, Exception innerException) : base(errorMessage,
            innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
