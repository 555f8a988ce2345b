/*
 * Exception that carries a numeric result code in nResult and extra details in ErrorInfo, such as
 * a JSON string.
 */
using System;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    public class RegionDocOperationException : ApplicationException
    {
        public int nResult;
        public string ErrorInfo = string.Empty;
        public RegionDocOperationException(string message, int nResult, string errorInfo)
            : base(message)
        {
            this.nResult = nResult;
            this.ErrorInfo = errorInfo;
        }
    }
}
