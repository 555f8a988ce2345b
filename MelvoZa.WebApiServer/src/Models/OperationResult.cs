/*
 * Uniform web API reply: a success flag, a message, a numeric code, any payload and an optional
 * redirect URL.
 */
namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// Web Api操作结果
    /// </summary>
    public class OperationResult
    {
        public bool successed { get; set; }

        public string msg { get; set; }

        public int code { get; set; }

        public object data { get; set; }

        public string redirectUrl { get; set; }
    }

}
