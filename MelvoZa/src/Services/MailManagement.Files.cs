using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Mail;
using MelvoZa.Package.Log;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    /// <summary>
    /// The mails that send files (tables DmsSendFileMail, DmsSendFileAttachment), kept under a code that their links
    /// carry, and the mails that send the link of a publication.
    /// </summary>
    public partial class MailManagement
    {
        /// <summary>
        /// Keeps the mail and its files; answers its id and its new code.
        /// </summary>
        public int SendFileMail(string token, SendFileMailMessage mail, ref int sendFileMailId, ref string emailCode)
        {
            emailCode = Guid.NewGuid().ToString("N");
            sendFileMailId = (int)_instance.DataProviderManager.DmsSendFileMailDataProvider.Insert(new DmsSendFileMailDataEntity
            {
                EmailCode = emailCode, UserId = mail.UserId, MailTo = mail.To, Subject = mail.Subject, Body = mail.Body, SecurityLevel = (int)mail.SecurityLevel,
                ExpiredTime = mail.ExpiredTime, MailPassword = mail.MailPassword, SendTime = DateTime.Now
            });
            foreach (SendFileAttachment attachment in mail.Attachments)
            {
                _instance.DataProviderManager.DmsSendFileAttachmentDataProvider.Insert(new DmsSendFileAttachmentDataEntity
                {
                    MailId = sendFileMailId, FileId = attachment.FileId, FileVersionId = attachment.FileVersionId, AttachType = (int)attachment.AttachType
                });
            }
            return (int)EDocErrorCode.Success;
        }

        public int ChangeSendFileMailState(string token, int sendFileMailId, SendMailState state, string stateContent)
        {
            DmsSendFileMailDataEntity mail = _instance.DataProviderManager.DmsSendFileMailDataProvider.SelectByPrimaryKeys(sendFileMailId);
            if (mail == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            mail.SendState = (int)state;
            mail.StateContent = stateContent;
            _instance.DataProviderManager.DmsSendFileMailDataProvider.Update(mail);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The files the mail of the code sent, with their names, sizes and times, allowing what the mail allows.
        /// </summary>
        public int GetSendFileAttachmentList(string token, string emailCode, out List<SendFileAttachment> fileAttachmentList)
        {
            fileAttachmentList = new List<SendFileAttachment>();
            DmsSendFileMailDataEntity mail = MailOf(emailCode);
            if (mail == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            foreach (DmsSendFileAttachmentDataEntity attachment in _instance.DataProviderManager.DmsSendFileAttachmentDataProvider.Query(a => a.MailId == mail.Id))
            {
                _instance.DocumentManagement.GetFileById(attachment.FileId, out Document.IEDoc2File file);
                fileAttachmentList.Add(new SendFileAttachment(attachment.FileVersionId, (SendFileAttachType)attachment.AttachType)
                {
                    FileId = attachment.FileId, FileName = file?.FileName, FileSize = file?.FileCurSize ?? 0, ModifyTime = file?.FileModifyTime ?? DateTime.MinValue,
                    Permission = mail.SecurityLevel, Remark = file?.FileCurRemark
                });
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The mail of the code; InvalidArgument and null when there is none.
        /// </summary>
        public int GetFileEmailInfoByCode(string token, string emailCode, out SendFileMailMessage fileInfo)
        {
            DmsSendFileMailDataEntity mail = MailOf(emailCode);
            fileInfo = mail == null ? null : new SendFileMailMessage
            {
                UserId = mail.UserId, To = mail.MailTo, Subject = mail.Subject, Body = mail.Body, SecurityLevel = (SendFileLinkSecurityLevel)mail.SecurityLevel,
                ExpiredTime = mail.ExpiredTime, MailPassword = mail.MailPassword
            };
            return mail == null ? (int)EDocErrorCode.InvalidArgument : (int)EDocErrorCode.Success;
        }

        private DmsSendFileMailDataEntity MailOf(string emailCode)
        {
            return string.IsNullOrEmpty(emailCode) ? null : _instance.DataProviderManager.DmsSendFileMailDataProvider.SelectFirstOrDefault(m => m.EmailCode == emailCode);
        }

        /// <summary>
        /// Mails the link of a publication of the files or folders to the ';'-separated addresses, with the sender's
        /// words, its time and its password (authType "2"), through the instance's mail server; Unsuccessful when the
        /// mail can't be sent.
        /// </summary>
        public int SendLinkMail(string token, string mailList, string remark, string url, DateTime beginTime, DateTime endTime, string authType, string password, int amount, List<EDoc2ShareDoc> shareDocList)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo sender);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            var documents = (DocumentManagement)_instance.DocumentManagement;
            string names = string.Join(", ", shareDocList.Select(d => documents.EntryName(d.EntryId, d.EntryType, out int parentId, out string parentName)));
            string body = "<p>" + WebUtility.HtmlEncode(remark) + "</p><p><a href='" + WebUtility.HtmlEncode(url) + "'>" + WebUtility.HtmlEncode(names) + "</a></p>"
                + (authType == "2" ? "<p>" + WebUtility.HtmlEncode(password) + "</p>" : string.Empty)
                + "<p>" + beginTime.ToString("yyyy-MM-dd HH:mm") + (endTime == DateTime.MinValue.Date ? string.Empty : " - " + endTime.ToString("yyyy-MM-dd HH:mm")) + "</p>";
            return SendHtmlMail(sender.Name, (mailList ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries), sender.Name + ": " + names, body);
        }

        /// <summary>
        /// Mails the HTML body to the addresses from the instance's mail server under the sender's name; Unsuccessful
        /// when the mail can't be sent.
        /// </summary>
        private int SendHtmlMail(string senderName, IEnumerable<string> to, string subject, string body)
        {
            InstanceConfigInfo config = _instance.InstanceConfiguration;
            var mail = new CommonMailSender(config.SendMailServerType, config.SmtpPort)
            {
                Server = config.SmtpServer, UserName = config.SmtpUserName, Password = config.SmtpPassword, IsSSL = config.SmtpUseSSL, IsAuthentication = config.SmtpUseAuthentication,
                From = new MailAddress(config.SmtpEmail.Trim(), senderName), Subject = subject, IsBodyHtml = true, Body = body
            };
            foreach (string address in to)
            {
                mail.To.Add(address);
            }
            try
            {
                mail.Send();
            }
            catch (Exception ex)
            {
                LogManager.Error("SendHtmlMail", ex.Message);
                return (int)EDocErrorCode.Unsuccessful;
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
