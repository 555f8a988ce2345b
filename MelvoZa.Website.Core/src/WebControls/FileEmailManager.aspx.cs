/*
 * Serves the file-email screens through handlers that read the current request's posted form and
 * write their answers into a result dictionary the caller supplies. Template handlers list, save
 * and delete mail templates through SystemManagement and turn each template or language into a
 * small dictionary. SendFileEmail and SendAttachEmail share one sequence: record the mail with
 * MailManagement.SendFileMail, go on only if that returns 0, build a CommonMailSender from the
 * instance SMTP settings, send, then record success or failure with ChangeSendFileMailState.
 * SendLinkEmail passes its inputs to MailManagement.SendLinkMail instead of sending mail itself.
 * GetRecipients merges users and user-group members into one list of distinct addresses.
 */
using MelvoZa.Common;
using MelvoZa.Mail;
using MelvoZa.Org;
using MelvoZa.Service;
using MelvoZa.Package.Log;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Security;
using System.Linq;
using System.Net.Mail;
using Attachment = System.Net.Mail.Attachment;
using AttachmentCollection = System.Net.Mail.AttachmentCollection;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Share;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Each protected handler takes its inputs only from Context.Request.Form and reports back only
    /// by setting keys in the dictionary it is passed; the class keeps no per-request fields.
    /// </summary>
    public class FileEmailManager : RichClientControl
    {
        /// <summary>
        /// Category used to read file-email templates. SaveFileEmailTemplate also stores new
        /// templates under it when no category is posted.
        /// </summary>
        private const string FILEEMAILTEMPLATECATEGORY = "MailFile";
        /// <summary>
        /// Category passed to GetTemplateListByCategory by GetDocLifeCycTemplate.
        /// </summary>
        private const string DOCLIFECYCLETEMPLATECATEGORY = "DocLifeCyc";
        /// <summary>
        /// Category passed to GetTemplateListByCategory by GetExpirationTemplate.
        /// </summary>
        private const string FOLDEREXPIRATIONTEMPLATECATEGORY = "Expiration";
        /// <summary>
        /// Returns null rather than an empty list when the service gives no templates, so callers
        /// must check for null. Each entry is the four-key dictionary built by GetEmailTemplateDic.
        /// </summary>
        protected List<Dictionary<string, Object>> GetDocLifeCycTemplate()
        {
            List<ITemplateInfo> templateInfoList;

            // Get emails template.
            WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(WebsiteUtility.CurrentUserToken, DOCLIFECYCLETEMPLATECATEGORY, out templateInfoList);

            if (templateInfoList == null || templateInfoList.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, Object>> result = new List<Dictionary<string, object>>();

            foreach (ITemplateInfo ti in templateInfoList)
            {
                result.Add(GetEmailTemplateDic(ti));
            }

            return result;
        }

        /// <summary>
        /// Works like GetDocLifeCycTemplate but reads the expiration category. It also returns null
        /// when there are no templates.
        /// </summary>
        protected List<Dictionary<string, Object>> GetExpirationTemplate()
        {
            List<ITemplateInfo> templateInfoList;

            // Get emails template.
            WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(WebsiteUtility.CurrentUserToken, FOLDEREXPIRATIONTEMPLATECATEGORY, out templateInfoList);

            if (templateInfoList == null || templateInfoList.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, Object>> result = new List<Dictionary<string, object>>();

            foreach (ITemplateInfo ti in templateInfoList)
            {
                result.Add(GetEmailTemplateDic(ti));
            }

            return result;
        }

        /// <summary>
        /// Uses GetTemplate with only a category, where the two methods above call
        /// GetTemplateListByCategory. Save and Delete send this list back under "templates" so the
        /// client can refresh its view.
        /// </summary>
        protected List<Dictionary<string, Object>> GetEmailTemplate()
        {
            List<ITemplateInfo> templateInfoList;

            // Get emails template.
            WebsiteUtility.Instance.SystemManagement.GetTemplate(WebsiteUtility.CurrentUserToken, FILEEMAILTEMPLATECATEGORY, out templateInfoList);

            if (templateInfoList == null || templateInfoList.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, Object>> result = new List<Dictionary<string, object>>();

            foreach (ITemplateInfo ti in templateInfoList)
            {
                result.Add(GetEmailTemplateDic(ti));
            }

            return result;
        }

        /// <summary>
        /// Copies name, content, category and language code into fixed keys. A null template gives
        /// a null dictionary, which then becomes a null entry in the caller's list.
        /// </summary>
        private Dictionary<string, Object> GetEmailTemplateDic(ITemplateInfo templateInfo)
        {
            Dictionary<string, Object> dic = null;

            if (templateInfo != null)
            {
                dic = new Dictionary<string, Object>();
                dic["templateName"] = templateInfo.Name;
                dic["templateContent"] = templateInfo.Content;
                dic["category"] = templateInfo.Category;
                dic["languageCode"] = templateInfo.LanguageCode;
            }

            return dic;
        }

        /// <summary>
        /// Builds one name/code pair per language for the template language picker. Like the
        /// template getters, it returns null when the service reports no languages.
        /// </summary>
        protected List<Dictionary<string, Object>> GetFileEmailTemplateLanguageCode()
        {
            List<ILanguageInfo> templateInfoList;

            // Get language list.
            WebsiteUtility.Instance.SystemManagement.GetLanguageList(WebsiteUtility.CurrentUserToken, out templateInfoList);

            if (templateInfoList == null || templateInfoList.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, Object>> result = new List<Dictionary<string, object>>();

            foreach (ILanguageInfo ti in templateInfoList)
            {
                result.Add(GetFileEmailTemplateLanguageCodeDic(ti));
            }

            return result;
        }

        /// <summary>
        /// Maps a language to the keys languageCodeName and languageCode. Null input gives null.
        /// </summary>
        private Dictionary<string, Object> GetFileEmailTemplateLanguageCodeDic(ILanguageInfo languageCodeInfo)
        {
            Dictionary<string, Object> dic = null;

            if (languageCodeInfo != null)
            {
                dic = new Dictionary<string, Object>();
                dic["languageCodeName"] = languageCodeInfo.Name;
                dic["languageCode"] = languageCodeInfo.Code;
            }

            return dic;
        }

        /// <summary>
        /// Looks up one file-email template by category, posted name and posted language code. Only
        /// its content is returned, under TemplateEmailContent.
        /// </summary>
        protected void GetTemplateEmailContent(Dictionary<string, Object> result)
        {
            string templateName = Context.Request.Form["selectedTemplateName"].ToString();
            string templateLanCode = Context.Request.Form["selectedTemplateLanCode"].ToString();

            ITemplateInfo tplnfo;

            WebsiteUtility.Instance.SystemManagement.GetTemplate(WebsiteUtility.CurrentUserToken, FILEEMAILTEMPLATECATEGORY, templateName, templateLanCode, out tplnfo);

            result["TemplateEmailContent"] = tplnfo.Content;
        }
        /// <summary>
        /// build the email content
        /// </summary>
        /// <param name="mailCode">used for the view file</param>
        /// <param name="templateName">for japanese</param>
        /// <param name="attachmentString">attachment information</param>
        /// <param name="mailSendWay">send way:1.attach 2.link</param>
        /// <param name="expiredTime"></param>
        /// <param name="password"></param>
        /// <param name="securityLevel">SendWay:2 p1.only view 2.can download</param>
        /// <param name="sendUser">display:the name of the sender</param>
        /// <param name="senderEmail">the email of the current user</param>
        /// <param name="emailContent"></param>
        /// <param name="userEmail">for the japanese</param>
        /// <param name="userGender">for the japanese</param>
        private string BuildEmailContent(string mailCode, string templateName, string attachmentString, int mailSendWay, string expiredTime, string password, int securityLevel, string sendUser, string senderEmail, string emailContent, string userEmail, int userGender)
        {
            // The body is built in one StringBuilder. Placeholder replacements run over the whole
            // builder, including any preamble, but each presence check tests emailContent, the
            // user's own text.
            StringBuilder builder = new StringBuilder();

            InstanceConfigInfo instanceConfig = WebsiteUtility.InstanceConfig;

            // The Japanese preamble and trailer are added only when the instance language is "ja"
            // and templateName is exactly "0". Any other language or template name uses the posted
            // content as it stands.
            if (instanceConfig.Language == "ja" && templateName == "0")
            {
                builder.Append("<p>");
                builder.Append(sendUser + SR.GetString("ja_sendFileEmail_from") + "<br />");
                builder.Append("___________________________________________<br />");
                builder.Append(SR.GetString("ja_sendFileEmail_sender") + sendUser);
                // userGender 2 and 4 each append a different resource string after the sender
                // name. Any other value appends nothing.
                if (userGender == 2)
                {
                    builder.Append(SR.GetString("ja_sendFileEmail_Mr"));
                }
                else if (userGender == 4)
                {
                    builder.Append(SR.GetString("ja_sendFileEmail_Lady"));
                }

                builder.Append("(" + userEmail + ")<br />");
                builder.Append(SR.GetString("ja_senderFileEmail_content"));
                builder.Append(emailContent);
                builder.Append(SR.GetString("ja_senderFileEmail_GetFile") + "<br />");
                builder.Append(SR.GetString("ja_senderFileEmail_clickTheLink") + "<br />");
                builder.Append(SR.GetString("ja_senderFileEmail_previewOrDownload") + "<br />");

                // Replace runs on the whole builder, but only when the user's text contains the
                // placeholder. A placeholder that appears only in a resource string is therefore
                // left unreplaced.
                if (emailContent.Contains(FileEmailContentVariable.SenderUserName))
                {
                    builder.Replace(FileEmailContentVariable.SenderUserName, sendUser);
                }
            }
            else
            {
                builder.Append(emailContent);

                if (emailContent.Contains(FileEmailContentVariable.SenderUserName))
                {
                    builder.Replace(FileEmailContentVariable.SenderUserName, sendUser);
                }
            }

            // Same rule for the sender e-mail placeholder. It is replaced only if the posted
            // content contains it.
            if (emailContent.Contains(FileEmailContentVariable.SenderEmail))
            {
                builder.Replace(FileEmailContentVariable.SenderEmail, senderEmail);
            }

            string fileTable = "";

            // The expiry placeholder is replaced in every case. A missing expiry replaces it with
            // an empty string, so the placeholder text never reaches the recipient.
            if (!string.IsNullOrEmpty(expiredTime))
            {
                builder.Replace(FileEmailContentVariable.ExpiredTime, expiredTime);
            }
            else
            {
                builder.Replace(FileEmailContentVariable.ExpiredTime, "");
            }

            // Only the Download level gets the download wording. Every other value, including
            // unknown ones, gets the view-only wording.
            if (securityLevel == (int)SendFileLinkSecurityLevel.Download)
            {
                builder.Replace(FileEmailContentVariable.SecurityLevel, SR.GetString("SendFileEmail_SecurityLevel_Download"));
            }
            else
            {
                builder.Replace(FileEmailContentVariable.SecurityLevel, SR.GetString("SendFileEmail_SecurityLevel_View"));
            }

            string serverPath;
            // The download server address is fetched on each call. A trailing slash is ensured so
            // that the page names appended below form a path: a base ending in app becomes
            // app/GetFile.aspx.
            WebsiteUtility.Instance.SystemManagement.RequireDownloadServerAddress(WebsiteUtility.CurrentUserToken, out serverPath);

            if (!serverPath.EndsWith("/"))
            {
                serverPath += "/";
            }

            // Items are separated by '$' and fields by ','. Field 0 is the file name, with '*'
            // standing for a comma. Field 1 is shown as the size in bytes, and field 3 is the id
            // placed in links. For example, "a*b.txt,120,7,42" shows "a,b.txt", "120(Bytes)" and
            // links id 42.
            if (!string.IsNullOrEmpty(attachmentString))
            {
                string[] attachmentArr = attachmentString.Split('$');

                int attachedFileCount = 0;
                int linkedFileCount = 0;

                foreach (string attachmentItem in attachmentArr)
                {
                    string[] values = attachmentItem.Split(',');
                    // Puts back the commas that were sent as '*' so they would not clash with the
                    // field separator.
                    values[0] = values[0].Replace("*", ",");

                    // if the file mail is send by way of link
                    if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink || mailSendWay == (int)Mail3.Constants.SendWay.PortalLink)
                    {

                        string linkToAccess;
                        if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink)
                        {
                            // MailLink points to GetFile.aspx with the file id and the mail code
                            // that SendFileMail returned; a null code becomes empty. PortalLink
                            // points to Default.aspx with a fileLink path instead. Both values are
                            // escaped with EscapeDataString.
                            linkToAccess = serverPath + "GetFile.aspx?fileId=" + Uri.EscapeDataString(values[3]) + "&EmailCode=" + Uri.EscapeDataString(mailCode ?? string.Empty);
                        }
                        else
                        {
                            linkToAccess = serverPath + "Default.aspx?fileString=fileLink/" + Uri.EscapeDataString(values[3]);
                        }

                        linkedFileCount++;
                        // Name, size and the finished link are HTML-encoded, so characters such as
                        // < or ' show as text and do not end the href attribute.
                        fileTable += "<tr><td>" + System.Net.WebUtility.HtmlEncode(values[0]) + "</td><td>" + System.Net.WebUtility.HtmlEncode(values[1]) + "(Bytes)</td><td><a href='" + System.Net.WebUtility.HtmlEncode(linkToAccess) + "'>" + SR.GetString("FileVersionMeta") + "</a></td></tr>";
                    }
                    else
                    {
                        attachedFileCount++;
                    }
                }

                // if the content contains the FileEmailContentVariable.Attachments
                if (emailContent.Contains(FileEmailContentVariable.Attachments))
                {
                    if (linkedFileCount > 0)
                    {
                        builder.Replace(FileEmailContentVariable.Attachments, "<table><tr><th>" + SR.GetString("RptFileName") + "</th><th>" + SR.GetString("folderBasicInfo_size") + "</th><th></th></tr>" + fileTable + "</table><br />");
                    }
                    else
                    {
                        builder.Replace(FileEmailContentVariable.Attachments, "");
                    }

                    if (attachedFileCount > 0)
                    {
                        builder.AppendLine(SR.GetString("pleaseSeeAttachment"));
                    }
                }
                else if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink || mailSendWay == (int)Mail3.Constants.SendWay.PortalLink) // if the email content doesn't contain the FileEmailContentVariable.Attachments
                {
                    builder.Append("<table><tr><th>" + SR.GetString("RptFileName") + "</th><th>" + SR.GetString("folderBasicInfo_size") + "</th><th></th></tr>" + fileTable + "</table><br />");
                }

                // The password is written into the body as readable text, and only for MailLink.
                // SendFileEmail stores only its MD5 form.
                if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink && !string.IsNullOrEmpty(password))
                {
                    builder.Append("<div>" + SR.GetString("EnablePasswordAuthentication") + ":" + password + "</div>");
                }
            }
            else
            {
                // With no attachment string, the placeholder is removed so it does not show in the
                // sent body.
                builder.Replace(FileEmailContentVariable.Attachments, "");
            }

            // Japanese trailer: a label, the current server time, a separator resource and the
            // posted expiry text, in that order.
            if (instanceConfig.Language == "ja" && templateName == "0")
            {
                builder.Append(SR.GetString("ja_senderFileEmail_expiredTime") + "<br />");
                builder.Append(DateTime.Now.ToString());
                builder.Append(SR.GetString("search_FileTo"));
                builder.Append(expiredTime);
            }

            return builder.ToString();
        }

        private string BuildEmptyEmailContent(string mailCode, string attachmentString, int mailSendWay, string expiredTime, string password, int securityLevel, string sendUser, string userEmail, int userGender)
        {
            // Builds the body used when the user wrote nothing. Here a "ja" instance language
            // alone selects the Japanese header, with no template check. Non-link items add
            // nothing to the body.
            StringBuilder builder = new StringBuilder();
            if (WebsiteUtility.InstanceConfig.Language == "ja")
            {
                builder.Append("<p>");
                builder.Append(sendUser + SR.GetString("ja_sendFileEmail_from") + "<br />");
                builder.Append("___________________________________________<br />");
                builder.Append(SR.GetString("ja_sendFileEmail_sender") + sendUser);

                if (userGender == 2)
                {
                    builder.Append(SR.GetString("ja_sendFileEmail_Mr"));
                }
                else if (userGender == 4)
                {
                    builder.Append(SR.GetString("ja_sendFileEmail_Lady"));
                }

                builder.Append("(" + userEmail + ")<br />");
                builder.Append(SR.GetString("ja_senderFileEmail_GetFile") + "<br />");
                builder.Append(SR.GetString("ja_senderFileEmail_clickTheLink") + "<br />");
                builder.Append(SR.GetString("ja_senderFileEmail_previewOrDownload") + "<br />");
            }
            else
            {
                builder.Append("<p>");
                builder.Append(SR.GetString("FileEmailHello") + "<br />");
                builder.Append(SR.GetString("FileEmailFrom") + " <b>" + sendUser + "</b>" + SR.GetString("FileEmailEmail") + "<br />");
                builder.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
            }
            string fileTable = "";

            string serverPath;
            WebsiteUtility.Instance.SystemManagement.RequireDownloadServerAddress(WebsiteUtility.CurrentUserToken, out serverPath);
            // Rewrites the download address. The leading slash of the app path is dropped and a
            // trailing one added, so "/app" becomes "app/". Every occurrence of the instance name
            // in serverPath is then replaced by that value. Unlike BuildEmailContent, no trailing
            // slash is added to serverPath itself.
            string dirPath = WebsiteUtility.InstanceAppPath;
            if (dirPath.StartsWith("/"))
            {
                dirPath = dirPath.Substring(1) + "/";
            }
            serverPath = serverPath.Replace(WebsiteUtility.InstanceName, dirPath);

            if (!string.IsNullOrEmpty(attachmentString))
            {
                // Uses the same '$'/',' item format as BuildEmailContent, with '*' turned back
                // into a comma in the name.
                string[] attachmentArr = attachmentString.Split('$');
                foreach (string attachmentItem in attachmentArr)
                {
                    string[] values = attachmentItem.Split(',');
                    values[0] = values[0].Replace("*", ",");
                    if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink || mailSendWay == (int)Mail3.Constants.SendWay.PortalLink)
                    {
                        string linkToAccess;
                        if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink)
                        {
                            linkToAccess = serverPath + "GetFile.aspx?fileId=" + Uri.EscapeDataString(values[3].ToString()) + "&EmailCode=" + Uri.EscapeDataString(mailCode ?? string.Empty);
                        }
                        else
                        {
                            linkToAccess = serverPath + "Default.aspx?fileString=fileLink/" + Uri.EscapeDataString(values[3].ToString());
                        }
                        fileTable += "<tr><td>" + System.Net.WebUtility.HtmlEncode(values[0]) + "</td><td>" + System.Net.WebUtility.HtmlEncode(values[1]) + "(Bytes)</td><td><a href='" + System.Net.WebUtility.HtmlEncode(linkToAccess) + "'>" + SR.GetString("FileVersionMeta") + "</a></td></tr>";
                    }
                }
                // The table is appended only for link send ways, even when it has no rows.
                if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink || mailSendWay == (int)Mail3.Constants.SendWay.PortalLink)
                {
                    builder.Append("<table><tr><th>" + SR.GetString("RptFileName") + "</th><th>" + SR.GetString("folderBasicInfo_size") + "</th><th></th></tr>" + fileTable + "</table><br />");
                }

                // As in BuildEmailContent, the password is shown only for MailLink.
                if (mailSendWay == (int)Mail3.Constants.SendWay.MailLink && !string.IsNullOrEmpty(password))
                {
                    builder.Append("<div>" + SR.GetString("EnablePasswordAuthentication") + ":" + password + "</div>");
                }
            }
            else
            {
                // No attachment string gives only a line break where the table would be.
                builder.Append("<br />");
            }

            // Closes the paragraph that both language branches open.
            builder.Append("</p>");

            return builder.ToString();
        }

        /// <summary>
        /// 获取附件外发邮件的主题和内容。
        /// </summary>
        /// <param name="senderUserName"></param>
        /// <param name="msg"></param>
        /// <param name="subject">邮件主题</param>
        /// <param name="content">邮件内容</param>
        private void GetMailAttachMailInfo(string senderUserName, string msg, out string subject, out string content)
        {
            // Subject and content both start as the same fixed text. If a template is missing,
            // that text is what the caller receives.
            subject = content = "未设置邮件模板";
            InstanceConfigInfo instanceConfig;
            // Reads the instance configuration through GetInstanceConfig and does not use
            // WebsiteUtility.InstanceConfig. Its language picks both templates and the
            // productName_ key.
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfig);


            ITemplateInfo templateInfo;
            ITemplateInfo templateInfo2;
            var productName = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("productName_" + instanceConfig.Language, string.Empty);
            WebsiteUtility.Instance.SystemManagement.GetTemplate(WebsiteUtility.CurrentUserToken, "Attachments", instanceConfig.Language, out templateInfo); //获取附件外发邮件正文模板
            WebsiteUtility.Instance.SystemManagement.GetTemplate(WebsiteUtility.CurrentUserToken, "AttaMailTitle", instanceConfig.Language, out templateInfo2); //获取附件外发邮件主题模板
            if (templateInfo != null)
            {
                // Replacements run in order, so every "?" already placed by the sender name or the
                // remark also becomes "©". The product name is inserted last and keeps its own "?"
                // characters. The image URL is pointed at PublishExternalAddress with any trailing
                // slashes trimmed.
                content = templateInfo.Content
                    .Replace("{senderUserName}", senderUserName)    //发送用户名
                    .Replace("{message}", msg)  //发送备注
                    .Replace("?", "©")
                    .Replace("url(images/mailArrowTop.jpg)", "url(" + instanceConfig.PublishExternalAddress.TrimEnd('/') + "/Icons/mailArrowTop.jpg)")
                    .Replace("{productName}", productName);

            }

            if (templateInfo2 != null)
            {
                // The subject template receives only the sender name. The remark and product name
                // are not applied to it.
                subject = templateInfo2.Content
                    .Replace("{senderUserName}", senderUserName);
            }
        }

        /// <summary>
        /// int.Parse and bool.Parse on the posted values throw on missing or malformed input. This
        /// method has no catch, so such input ends the request with an exception before anything is
        /// recorded.
        /// </summary>
        protected void SendFileEmail(Dictionary<string, Object> result)
        {
            string recipients = Context.Request.Form["recipients"].ToString();
            string attachments = (string)Context.Request.Form["attachments"];
            string expiredTime = (string)Context.Request.Form["expiredTime"];
            int securityLevel = int.Parse((string)Context.Request.Form["securityLevel"]);
            string subject = (string)Context.Request.Form["subject"];
            string content = (string)Context.Request.Form["content"];
            string templateName = (string)Context.Request.Form["templateName"];
            int mailSendWay = int.Parse((string)Context.Request.Form["mailSendWay"]);
            bool enabledPassword = bool.Parse((string)Context.Request.Form["enabledPassword"]);
            string password = "";
            if (enabledPassword)
            {
                // GetInt32 excludes its upper bound, so the password is a six-digit number from
                // 100000 to 999998.
                password = System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 999999).ToString();
            }
            SendFileMailMessage sendFileMail = new SendFileMailMessage();
            sendFileMail.To = recipients; sendFileMail.Subject = subject;
            sendFileMail.SecurityLevel = (SendFileLinkSecurityLevel)securityLevel;

            DateTime expiredTimeValue;

            // An empty or unparseable expiry is stored as DateTime.MaxValue.Date, the largest date
            // the type can hold.
            if (!DateTime.TryParse(expiredTime, out expiredTimeValue))
            {
                sendFileMail.ExpiredTime = DateTime.MaxValue.Date;
            }
            else
            {
                sendFileMail.ExpiredTime = expiredTimeValue;
            }

            sendFileMail.Body = content;
            // Only the MD5 form is stored, and only for MailLink. With other send ways, the stored
            // mail has no password even when one was generated.
            if (enabledPassword && mailSendWay == (int)Mail3.Constants.SendWay.MailLink)
            {
                sendFileMail.MailPassword = Cryptography.MD5Encode(password);
            }

            Hashtable hash = new Hashtable();
            if (!string.IsNullOrEmpty(attachments))
            {
                // Same item format as the body builders. Field 3 is parsed as the file id here, so
                // a non-numeric id throws.
                string[] attachmentArr = attachments.Split('$');
                foreach (string attachmentItem in attachmentArr)
                {
                    string[] values = attachmentItem.Split(',');
                    int id = int.Parse(values[3].ToString());
                    values[0] = values[0].Replace("*", ",");

                    // For AttachLink, the file's security strategy and current version are
                    // requested. Any exception from those two calls is caught, and the attachment
                    // record is still added below.
                    if (mailSendWay == (int)Mail3.Constants.SendWay.AttachLink)
                    {
                        MelvoZa.Document.IEDoc2File file;
                        WebsiteUtility.Instance.DocumentManagement.GetFileById(WebsiteUtility.CurrentUserToken, id, out file);

                        if (file != null)
                        {
                            try
                            {
                                SecurityStrategy ss;
                                WebsiteUtility.Instance.SecurityManagement.GetFileSecurityStrategy(WebsiteUtility.CurrentUserToken, id, out ss);
                                WebsiteUtility.Instance.EDoc2FileManagement.GetCurrentVersion(file.FileCurVerId, file.FileType);
                            }
                            catch (Exception)
                            {
                            }

                        }
                    }

                    // Every item gets a File-type attachment record built from field 2, whatever
                    // the send way.
                    SendFileAttachment hf = new SendFileAttachment(int.Parse(values[2]), SendFileAttachType.File);
                    hf.FileId = id;
                    sendFileMail.Attachments.Add(hf);
                }
            }
            int sendFileMailId = 0;

            var userInfo = WebsiteUtility.CurrentUser;

            sendFileMail.UserId = userInfo.IdentityId;

            string emailCode = null;
            // SendFileMail stores the message and fills in its id and the e-mail code used in the
            // MailLink URLs. On any nonzero return, nothing is sent and no "result" key is set.
            if (WebsiteUtility.Instance.MailManagement.SendFileMail(WebsiteUtility.CurrentUserToken, sendFileMail, ref sendFileMailId, ref emailCode) == 0)
            {
                InstanceConfigInfo instanceCfg = WebsiteUtility.InstanceConfig;
                // With no configured sender address the result is 1902. The record already created
                // is left without a state change.
                if (instanceCfg == null || string.IsNullOrEmpty(instanceCfg.SmtpEmail))
                {
                    result["result"] = 1902;
                    return;
                }

                CommonMailSender mailSender = new CommonMailSender(instanceCfg.SendMailServerType, instanceCfg.SmtpPort);
                mailSender.Server = instanceCfg.SmtpServer;
                mailSender.UserName = instanceCfg.SmtpUserName;
                mailSender.Password = instanceCfg.SmtpPassword;
                mailSender.IsSSL = instanceCfg.SmtpUseSSL;
                mailSender.IsAuthentication = instanceCfg.SmtpUseAuthentication;

                // If the configured address begins with a quote, the user name and "_" go right
                // after that quote. Otherwise the address is wrapped as "name"<address>. For user
                // U, "\"Docs\"<addr>" becomes "\"U_Docs\"<addr>".
                var strSDR = instanceCfg.SmtpEmail.Trim();

                if (strSDR.StartsWith("\""))
                {
                    strSDR = strSDR.Insert(1, string.Format("{0}_", userInfo.Name));
                }
                else
                {
                    strSDR = string.Format("\"{0}\"<{1}>", userInfo.Name, strSDR);
                }
                mailSender.From = new MailAddress(strSDR);

                mailSender.Subject = subject;
                mailSender.IsBodyHtml = true;

                // The content counts as empty only for null, "", the literal "undefined" or the
                // two uppercase empty-paragraph forms. Matching is exact, so "<p></p>" goes to
                // BuildEmailContent.
                if (string.IsNullOrEmpty(content) || content == "undefined" || content == "<P></P>" || content == "<P>&nbsp;</P>")
                {
                    mailSender.Body = BuildEmptyEmailContent(emailCode, attachments, mailSendWay, expiredTime, password, securityLevel, userInfo.Name, userInfo.Email, (int)userInfo.Gender);
                }
                else
                {
                    // The user's e-mail is passed both as the sender address and as the address
                    // shown in the Japanese preamble.
                    mailSender.Body = BuildEmailContent(emailCode, templateName, attachments, mailSendWay, expiredTime, password, securityLevel, userInfo.Name, userInfo.Email, content, userInfo.Email, (int)userInfo.Gender);
                }
                foreach (string key in hash.Keys)
                {
                    mailSender.Attachments.Add(new Attachment((Stream)hash[key], key));
                }
                // Recipients are separated by ';', and each piece is added to the To list as it
                // stands.
                string[] temps = recipients.Split(';');
                for (int i = 0; i < temps.Length; i++)
                {
                    mailSender.To.Add(temps[i]);
                }
                // 执行邮件发送
                SendMailState sendState = SendMailState.SendSuccess;
                string stateContent = "";
                #region 发送邮件逻辑
                // A send failure is logged and stored under the key "Massage", spelled as the
                // client reads it. The mail state is then marked as failed.
                try
                {
                    mailSender.Send();
                }
                catch (Exception ex)
                {
                    stateContent = SR.GetString("sendMailFailed");
                    result["Massage"] = stateContent;

                    LogManager.Error("", ex.Message, null);
                    sendState = SendMailState.SendFail;
                }
                #endregion

                // The state is recorded after every send attempt. Here 1 means sent and 0 means
                // failed, which is the reverse of SendAttachEmail.
                WebsiteUtility.Instance.MailManagement.ChangeSendFileMailState(WebsiteUtility.CurrentUserToken, sendFileMailId, sendState, stateContent);

                if (sendState == SendMailState.SendSuccess)
                {
                    result["result"] = 1;
                }
                else
                {
                    result["result"] = 0;
                }
            }
        }

        protected void SendAttachEmail(Dictionary<string, object> result)
        {
            // Sends real file content as attachments. File ids arrive comma-separated and
            // recipients ';'-separated. The subject and body come from the attachment templates,
            // not from the form.
            var formParams = Context.Request.Form;

            var userMailList = formParams["userMailList"];
            var outpublishRemark = formParams["outpublishRemark"];
            var fileIdList = formParams["fileIdList"];

            var userInfo = WebsiteUtility.CurrentUser;
            var tokenId = WebsiteUtility.CurrentUserToken;

            //邮件主题
            string mailSbuject;

            //邮件正文
            string mailBody;

            //获取邮件主题和正文
            GetMailAttachMailInfo(
                userInfo.Name,
                outpublishRemark,
                out mailSbuject,
                out mailBody);

            // These mails always use the Download level and never expire.
            SendFileMailMessage sendFileMail = new SendFileMailMessage
            {
                To = userMailList,
                Subject =  mailSbuject,
                SecurityLevel = SendFileLinkSecurityLevel.Download,
                ExpiredTime = DateTime.MaxValue.Date,
                Body = mailBody
            };

            // Maps each file name to its open stream. A second file with the same name makes
            // Hashtable.Add throw. That throw is caught by the per-file handler, so the file is
            // logged and skipped.
            Hashtable hash = new Hashtable();//存放附件鏡像

            RuleStorageResult rde = default;

            try
            {
                // Int32.Parse is outside the per-file try. A non-numeric id aborts the whole
                // method, and only the finally block runs.
                foreach (string fileIdStr in fileIdList.ToString().Split(','))
                {
                    Int32 fileId = Int32.Parse(fileIdStr);

                    IEDoc2File file;
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(tokenId, fileId, out file);

                    if (file != null)
                    {
                        try
                        {
                            Int32 permission;
                            // Every bit of DownloadAttachments must be present in the permission
                            // mask. If one is missing, the method returns 5 with that file's name
                            // and sends nothing, even for files that passed before.
                            WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(tokenId, file.FileId, out permission);

                            if ((permission & (Int32)OpType.DownloadAttachments) != (Int32)OpType.DownloadAttachments)
                            {
                                result["fileName"] = file.FileName;
                                result["result"] = 5;//没有导出权限

                                return;
                            }

                            IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, WebsiteUtility.Instance);

                            // Falls back to the last version id when the current one is 0.
                            var fileCurVerId = file.FileCurVerId == 0 ? file.FileLastVerId : file.FileCurVerId;

                            //获取文件下载鉴权信息
                            if (WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(WebsiteUtility.CurrentUserToken, fileCurVerId, RegionConfig.CurrentRegion.RegionId, out rde) != 0 || rde.RuleStorageCode != RuleStorageCode.Success)
                            {
                                throw new Exception(RuleStorageCode.Success.ToString());
                            }

                            //读取文件
                            FileStorageType fileStorageType = FileStorageType.Performance;
                            FAInput finput = new FAInput(fileCurVerId, fileStorageType, rde, file.FileName);
                            Stream ms = null;
                            //如果这份文件存储在当前区域，新读文件接口
                            //否则通过DownloadFileAsync方法读取文件
                            if (rde.RegionId == RegionConfig.CurrentRegion.RegionId)
                            {
                                ms = fileAgent.OpenReadAsync(finput).Result;
                            }
                            else
                            {
                                ms = new MemoryStream();
                                var result1 = fileAgent.DownloadFileAsync(WebsiteUtility.CurrentUserToken,RegionConfig.CurrentRegion.RegionId, finput, ms).Result;
                                if (!result1.IsSuccess)
                                {
                                    throw new Exception(rde.ErrorMsg);
                                }

                                ms.Position = 0;
                            }

                            hash.Add(file.FileName, ms); //以镜像文件形式发送附件
                            // Records the version id with the StreamFile type, where SendFileEmail
                            // records field 2 with the File type.
                            SendFileAttachment hf = new SendFileAttachment(fileCurVerId, MelvoZa.Mail.SendFileAttachType.StreamFile);//增加附件版本依赖用于外发授权
                            hf.FileId = fileId;
                            sendFileMail.Attachments.Add(hf);

                        }
                        catch (Exception ex)
                        {
                            // A failed file is only logged. The mail is still recorded and sent
                            // with the files that succeeded, or with none.
                            LogManager.Error("", "附件外发失败,fileId:" + fileId.ToString() + "，原因：" + ex.Message, null);
                            continue;
                        }
                    }
                }

                int sendFileMailId = 0;

                sendFileMail.UserId = userInfo.IdentityId;

                string emailCode = null;
                // Same contract as in SendFileEmail: only a 0 return leads to sending, and 1902
                // means no sender address is configured.
                if (WebsiteUtility.Instance.MailManagement.SendFileMail(tokenId, sendFileMail, ref sendFileMailId, ref emailCode) == 0)
                {
                    InstanceConfigInfo instanceCfg = WebsiteUtility.InstanceConfig;
                    if (instanceCfg == null || string.IsNullOrEmpty(instanceCfg.SmtpEmail))
                    {
                        result["result"] = 1902;
                        return;
                    }

                    CommonMailSender mailSender = new CommonMailSender(instanceCfg.SendMailServerType, instanceCfg.SmtpPort);
                    mailSender.Server = instanceCfg.SmtpServer;
                    mailSender.UserName = instanceCfg.SmtpUserName;
                    mailSender.Password = instanceCfg.SmtpPassword;


                    var strSDR = instanceCfg.SmtpEmail.Trim();
                    // Builds the From address with the same quote rule as SendFileEmail.
                    strSDR = strSDR.StartsWith("\"") ? strSDR.Insert(1, string.Format("{0}_", userInfo.Name)) : string.Format("\"{0}\"<{1}>", userInfo.Name, strSDR);
                    mailSender.From = new MailAddress(strSDR);


                    mailSender.Subject = mailSbuject;
                    mailSender.IsBodyHtml = true;
                    mailSender.IsSSL = instanceCfg.SmtpUseSSL;
                    mailSender.IsAuthentication = instanceCfg.SmtpUseAuthentication;

                    mailSender.Body = mailBody;

                    // The file name doubles as the attachment name. The streams stay open until
                    // the finally block below.
                    foreach (string key in hash.Keys)
                    {
                        mailSender.Attachments.Add(new Attachment((Stream)hash[key], key));
                    }
                    foreach (string temp in userMailList.ToString().Split(';'))
                    {
                        mailSender.To.Add(temp);
                    }
                    // 执行邮件发送
                    SendMailState sendState = SendMailState.SendSuccess;
                    string stateContent = "";

                    #region 发送邮件逻辑
                    // Here 0 means sent and 1 means failed, with the failure text under "error".
                    try
                    {
                        mailSender.Send();
                        result["result"] = 0;
                    }
                    catch (Exception ex)
                    {
                        stateContent = SR.GetString("sendMailFailed");
                        result["error"] = stateContent;                        
                        result["result"] = 1;
                        LogManager.Error("", ex.Message, null);
                        sendState = SendMailState.SendFail;
                    }
                    #endregion

                    WebsiteUtility.Instance.MailManagement.ChangeSendFileMailState(tokenId, sendFileMailId, sendState, stateContent);
                }
            }
            finally
            {
                //关闭FDFS文件的读取
                //因为之前是返回的stream，并没有真正读取这个stream，所以关闭掉
                foreach (var keyItem in hash.Keys)
                {
                    // Runs on every exit, including the early returns for 5 and 1902 and any
                    // exception, and disposes the streams placed in the table.
                    Stream stream = null;
                    if ((stream = hash[keyItem] as Stream) != null)
                        stream.Dispose();
                }
            }
        }


        protected void SendLinkEmail(Dictionary<string, object> result)
        {
            // Passes link sharing entirely to SendLinkMail. Only the recipients, remark, URL,
            // validity window, auth type, password, a fixed amount of 1 and the entry list reach
            // it.
            var formParams = Context.Request.Form;

            string userMailList = formParams["userMailList"];
            string outpublishRemark = formParams["outpublishRemark"];
            string outpublishIdList = formParams["outpublishIdList"];
            string outpublishPassword = formParams["password"];
            string outpublishAuthType = formParams["outpublishAuthType"];
            string outpublishUrl = formParams["outpublishUrl"];

            int entryType = Convert.ToInt32(formParams["entryType"]);
            var canDownload = formParams["canDownload"];
            var canSetDownloadTime = formParams["canSetDownloadTime"];
            var downloadTime = formParams["downloadTime"];
            var canEdit = formParams["canEdit"];
            var canUpload = formParams["canUpload"];

            int amount = 1;

            string tokenId = WebsiteUtility.CurrentUserToken;
            // The begin and end values come from the form, with DateTime.Now and
            // DateTime.MinValue.Date given as fallbacks.
            DateTime expireBeginTime = PageHelper.GetFormValue("begin", DateTime.Now);
            DateTime endTime = PageHelper.GetFormValue("endTime", DateTime.MinValue.Date);
            var shareDocList = new List<EDoc2ShareDoc>();
            // For a single file, the whole id string is converted as one number, so a
            // comma-separated value throws.
            if (entryType == (int)EDoc2ShareDocEntryType.EDoc2File)
            {
                string fileId = outpublishIdList;
                shareDocList.Add(new EDoc2ShareDoc
                {
                    EntryId = Convert.ToInt32(fileId),
                    EntryType = (int)EDoc2ShareDocEntryType.EDoc2File
                });
            }
            else
            {
                // Any other entry type treats every comma-separated id as a folder.
                var fileIds = outpublishIdList.ToString().Split(',');
                shareDocList.AddRange(from shareDocEntry in fileIds
                                      select new EDoc2ShareDoc
                                      {
                                          EntryId = Convert.ToInt32(shareDocEntry),
                                          EntryType = (int)EDoc2ShareDocEntryType.EDoc2Folder
                                      });
            }


            InstanceConfigInfo emailCfgInfo = WebsiteUtility.InstanceConfig;
            // The SMTP sender is checked before the service call. Without it the result is 1902
            // and SendLinkMail is not called.
            if (emailCfgInfo == null || string.IsNullOrEmpty(emailCfgInfo.SmtpEmail))
            {
                result["result"] = 1902;
                return;
            }


            var resultValue = WebsiteUtility.Instance.MailManagement.SendLinkMail(
                tokenId,
                userMailList,
                outpublishRemark,
                outpublishUrl,
                expireBeginTime,
                endTime,
                outpublishAuthType,
                outpublishPassword,
                amount,
                shareDocList
                );

            // The service's return code goes to the client as it is.
            result["result"] = resultValue;
        }

        #region 加密
        /// <summary>
        /// Returns the input stream unchanged as ms. folderId and fileId do not affect the result.
        /// </summary>
        private void EnCryptFile(int folderId, int fileId, Stream stream, out Stream ms)
        {
            ms = stream;
        }

        #endregion

        protected void SaveFileEmailTemplate(Dictionary<string, Object> result)
        {
            // Result codes: 0 means an existing template changed, -1 that the change failed, 2
            // that a template was created, -2 that creation failed, and 1 that an exception
            // occurred. A missing category field throws inside the try, so it yields 1.
            try
            {
                string templateName = (string)Context.Request.Form["templateName"];
                string templateContent = (string)Context.Request.Form["templateContent"];
                string category = (string)Context.Request.Form["category"];
                string languageCode = (string)Context.Request.Form["languageCode"];

                int reslut = int.MinValue;
                // An empty category or the literal "undefined" means the template is new. It is
                // created under the file-email category.
                if (category.Length > 0 && category != "undefined")
                {
                    if (WebsiteUtility.Instance.SystemManagement.ChangeTemplate(WebsiteUtility.CurrentUserToken, category, templateName, languageCode, templateContent) == 0)
                    {
                        reslut = 0;
                        result["templateContent"] = templateContent;
                        result["templates"] = GetEmailTemplate();
                    }
                    else
                    {
                        reslut = -1;
                    }
                }
                else
                {
                    if (WebsiteUtility.Instance.SystemManagement.CreateTemplate(WebsiteUtility.CurrentUserToken, FILEEMAILTEMPLATECATEGORY, templateName, languageCode, templateContent) == 0)
                    {
                        reslut = 2;
                        result["category"] = FILEEMAILTEMPLATECATEGORY;
                        result["templates"] = GetEmailTemplate();
                    }
                    else
                    {
                        reslut = -2;
                    }
                }
                result["result"] = reslut;
            }
            catch (System.Exception)
            {
                result["result"] = 1;
            }
        }

        /// <summary>
        /// Each '$' item is "name,category,language". Failed deletions are counted, and result 0
        /// with a refreshed list is set only when none failed. If any failed, no "result" key is
        /// written.
        /// </summary>
        protected void DeleteFileEmailTemplate(Dictionary<string, Object> result)
        {
            try
            {
                string[] values = ((string)Context.Request.Form["templates"]).Split('$');
                int reslut = 0;
                for (int i = 0; i < values.Length; i++)
                {
                    string[] temps = values[i].Split(',');
                    string templateName = temps[0];
                    string currCategory = temps[1];
                    string languageCode = temps[2];
                    // With no current token, the delete is not attempted and not counted as a
                    // failure, so the handler still reports 0.
                    if (WebsiteUtility.CurrentUserToken != null && WebsiteUtility.Instance.SystemManagement.DeleteTemplate(WebsiteUtility.CurrentUserToken, currCategory, templateName, languageCode) != 0)
                    {
                        reslut++;
                    }
                }
                if (reslut == 0)
                {
                    result["result"] = 0;
                    result["templates"] = GetEmailTemplate();
                }
            }
            catch (System.Exception)
            {
                // An item with fewer than three fields throws here. Deletions already made are
                // kept.
                result["result"] = 1;
            }
        }


        protected void GetRecipients(Dictionary<string, Object> result)
        {
            // Each posted value is a comma-separated id list. Empty pieces such as those from ""
            // or a trailing comma are skipped. A non-numeric piece makes Convert.ToInt32 throw,
            // and nothing here catches it.
            string strContacterIds = (string)Context.Request.Form["strContacterIds"];
            string strUserIds = (string)Context.Request.Form["strUserIds"];
            string strMyUserGroupIds = (string)Context.Request.Form["strMyUserGroupIds"];
            string strUserGroupIds = (string)Context.Request.Form["strUserGroupIds"];

            string[] contacterArray = strContacterIds.Split(',');
            string[] userArray = strUserIds.Split(',');
            string[] myUserGroupArray = strMyUserGroupIds.Split(',');
            string[] userGroupArray = strUserGroupIds.Split(',');

            List<int> contacterIds = new List<int>();

            for (int i = 0; i < contacterArray.Length; i++)
            {
                if (contacterArray[i] != "")
                {
                    contacterIds.Add(Convert.ToInt32(contacterArray[i]));
                }
            }

            List<int> userIds = new List<int>();

            for (int i = 0; i < userArray.Length; i++)
            {
                if (userArray[i] != "")
                {
                    userIds.Add(Convert.ToInt32(userArray[i]));
                }
            }
            List<int> myUserGroupIds = new List<int>();
            for (int i = 0; i < myUserGroupArray.Length; i++)
            {
                if (myUserGroupArray[i] != "")
                {
                    myUserGroupIds.Add(Convert.ToInt32(myUserGroupArray[i]));
                }
            }
            List<int> userGroupIds = new List<int>();
            for (int i = 0; i < userGroupArray.Length; i++)
            {
                if (userGroupArray[i] != "")
                {
                    userGroupIds.Add(Convert.ToInt32(userGroupArray[i]));
                }
            }
            List<MelvoZa.Dto.Org.UserInfo> users = OrgServiceFactory.UserService.GetUsersByIds(userIds);
            List<MelvoZa.Dto.Org.UserInfo> contacters = new List<MelvoZa.Dto.Org.UserInfo>();
            List<MelvoZa.Dto.Org.UserInfo> usergroupUsers;
            // Members of both group lists are fetched with one call on the concatenated ids.
            WebsiteUtility.Instance.OrgnizationManagement.GetListUserByUserGroupId(WebsiteUtility.CurrentUserToken, userGroupIds.Concat(myUserGroupIds).ToList(), out usergroupUsers);

            List<string> emailList = new List<string>();

            // Addresses are merged in order: direct users first, then group members. A linear scan
            // drops exact, case-sensitive duplicates and skips null or empty addresses. Users with
            // a, a and "" give [a], while "A@x" and "a@x" are both kept.
            foreach (MelvoZa.Dto.Org.UserInfo user in users)
            {
                bool isExist = false;
                for (int j = 0; j < emailList.Count; j++)
                {
                    if (emailList[j] == user.Email)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist && user.Email != "" && user.Email != null)
                {
                    emailList.Add(user.Email);
                }
            }
            foreach (MelvoZa.Dto.Org.UserInfo user in contacters)
            {
                bool isExist = false;
                for (int j = 0; j < emailList.Count; j++)
                {
                    if (emailList[j] == user.Email)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist && user.Email != "" && user.Email != null)
                {
                    emailList.Add(user.Email);
                }
            }

            // Group members go through the same duplicate and empty-address check, so someone
            // chosen directly and through a group appears once.
            foreach (MelvoZa.Dto.Org.UserInfo user in usergroupUsers)
            {
                bool isExist = false;
                for (int j = 0; j < emailList.Count; j++)
                {
                    if (emailList[j] == user.Email)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist && user.Email != "" && user.Email != null)
                {
                    emailList.Add(user.Email);
                }
            }

            // The client receives the address list only. No ids or names are returned.
            result["emailList"] = emailList;
        }
    }
}
