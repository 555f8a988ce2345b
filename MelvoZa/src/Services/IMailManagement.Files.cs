using System;
using System.Collections.Generic;
using MelvoZa.Mail;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    public partial interface IMailManagement
    {
        int SendFileMail(string token, SendFileMailMessage mail, ref int sendFileMailId, ref string emailCode);

        int ChangeSendFileMailState(string token, int sendFileMailId, SendMailState state, string stateContent);

        int GetSendFileAttachmentList(string token, string emailCode, out List<SendFileAttachment> fileAttachmentList);

        int GetFileEmailInfoByCode(string token, string emailCode, out SendFileMailMessage fileInfo);

        int SendLinkMail(string token, string mailList, string remark, string url, DateTime beginTime, DateTime endTime, string authType, string password, int amount, List<EDoc2ShareDoc> shareDocList);
    }
}
