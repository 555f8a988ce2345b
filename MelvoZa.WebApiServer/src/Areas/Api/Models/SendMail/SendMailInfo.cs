/*
 * Carries one mail send request as four plain strings: templete, mailto, etitle and content, with
 * no checks of its own.
 */
namespace Melvoza.WebApiServer.Areas.Api.Models.SendMail
{
    /// <summary>
    /// 邮件发送类
    /// </summary>
    public class SendMailInfo
    {
        /// <summary>
        /// 模板
        /// </summary>
        public string templete { get; set; }

        public string mailto { get; set; }

        public string etitle { get; set; }

        public string content { get; set; }
    }
}
