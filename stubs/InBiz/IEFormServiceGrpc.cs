// Stand-in for the InBiz form service contract: copies the form record of a meta type; finds WeChat applications.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelvoZa.InBiz.Grpc
{
    public interface IEFormServiceGrpc
    {
        /// <summary>
        /// Copies a form record; answers the new record's id, or null when there is none to copy.
        /// </summary>
        Task<string> CopyMetaTypeRecordDataAsync(string metaTypeId, string metaRecordId, string appId, string formId, string token);

        /// <summary>
        /// The WeChat application of that app id, or null.
        /// </summary>
        Task<WeChatApp> GetWeChatAppByAppIDAsync(string appId, string token);

        /// <summary>
        /// The WeChat applications of a web page.
        /// </summary>
        Task<List<WeChatApp>> GetByWebSiteIdAsync(string webSiteId, string token);
    }

    /// <summary>
    /// A WeChat application configured on the form platform.
    /// </summary>
    public class WeChatApp
    {
        public string CorpID { get; set; }

        public string Appkey { get; set; }

        public string Token { get; set; }

        public string EncodingAESKey { get; set; }
    }
}
