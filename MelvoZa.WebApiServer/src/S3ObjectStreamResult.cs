/*
 * An action result that sets the response's content type and status code, then hands the response
 * body, a byte buffer and the request-abort token to a supplied delegate that writes the body.
 */
using Microsoft.AspNetCore.Mvc;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace MelvoZa.WebApiServer
{
    public class S3ObjectStreamResult : IActionResult
    {
        private Func<Stream, byte[], CancellationToken, Task> _pushAction;
        private string _contentType;
        private byte[] _data;
        private HttpStatusCode _httpStatusCode = HttpStatusCode.OK;

        public S3ObjectStreamResult(Func<Stream, byte[], CancellationToken, Task> pushAction, byte[] data, string contentType, HttpStatusCode httpStatusCode)
        {
            _pushAction = pushAction;
            _contentType = contentType;
            _data = data;
            _httpStatusCode = httpStatusCode;
        }

        /// <summary>
        /// Headers are set before the delegate runs, because they cannot change once the body
        /// starts. The returned task is the delegate's own.
        /// </summary>
        public Task ExecuteResultAsync(ActionContext context)
        {
            var response = context.HttpContext.Response;
            response.ContentType = _contentType;
            response.StatusCode = (int)_httpStatusCode;
            return _pushAction(response.Body, _data, context.HttpContext.RequestAborted);
        }
    }
}
