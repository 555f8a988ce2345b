using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using MelvoZa.Document;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class TeamManagement : EDoc2ServiceBase, ITeamManagement, IBaseManagement
    {
        /// <summary>
        /// The folder that holds the teams' folders.
        /// </summary>
        public int GetTopTeamFolderId()
        {
            return DocumentManagement.TopTeamFolderId;
        }

        public int GetTeamInfoByFolderId(int folderId, out TeamInfo team)
        {
            throw new NotImplementedException();
        }

        public int GetTeamUserInfoByTeamId(string token, int teamId, out TeamUserInfo teamUser)
        {
            throw new NotImplementedException();
        }

        public int GetStickOfTeams(string token, out IList<EDoc2StickListInfo> stickList)
        {
            throw new NotImplementedException();
        }

        public int GetCurrentUserType(string token, ref bool isOutside)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Mails the validation code to the address through the instance's mail server (settings SmtpServer,
        /// SmtpPort, SmtpEmail, SmtpUserName, SmtpPassword, SmtpUseSSL, SmtpUseAuthentication). False, with the
        /// reason in errMsg, when no sender is set or the mail can't be sent.
        /// </summary>
        public bool SendValidateCode(string email, string userName, string subject, string validateCode, out string errMsg)
        {
            errMsg = null;
            InstanceConfigInfo config = _instance.InstanceConfiguration;
            if (config == null || string.IsNullOrEmpty(config.SmtpEmail) || string.IsNullOrEmpty(config.SmtpServer))
            {
                errMsg = "No mail server is set.";
                return false;
            }
            try
            {
                using (var client = new SmtpClient(config.SmtpServer, config.SmtpPort > 0 ? config.SmtpPort : 25))
                using (var message = new MailMessage(config.SmtpEmail.Trim(), email, subject, string.Format("{0}: {1}", userName, validateCode)))
                {
                    client.EnableSsl = config.SmtpUseSSL;
                    if (config.SmtpUseAuthentication)
                    {
                        client.Credentials = new NetworkCredential(config.SmtpUserName, config.SmtpPassword);
                    }
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        public MelvoZa.Dto.Org.ResultMessage SendSms(string phone, string validateCode)
        {
            throw new NotImplementedException();
        }

        public int CreateTeam(string token, int folderId, byte[] teamIcon, string teamName, string teamRemark, out TeamInfo team)
        {
            throw new NotImplementedException();
        }

        public int GetTeamCountByOwnerId(int ownerId, out int count)
        {
            throw new NotImplementedException();
        }

        public int GetTeamChildrenByUserId(string token, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList)
        {
            throw new NotImplementedException();
        }

        public int GetTeamUserInfo(string token, int userId, int teamId, out TeamUserInfo teamUser)
        {
            throw new NotImplementedException();
        }

        public int GetTeamUserInfo(string token, int teamId, out TeamUserInfo teamUser)
        {
            throw new NotImplementedException();
        }

        public string GetTeamIconModifyTimeByTeamId(int teamId)
        {
            throw new NotImplementedException();
        }
    }
}
