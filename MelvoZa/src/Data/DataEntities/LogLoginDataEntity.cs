using System;
using System.ComponentModel.DataAnnotations;
using MelvoZa.Log;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The sign-in log (table LogLogin).
    /// </summary>
    public class LogLoginDataEntity : ILogLogin
    {
        [Key]
        public int LoginId { get; set; }

        public string InstanceId { get; set; }

        public string UserLoginName { get; set; }

        public string LoginIp { get; set; }

        public int LoginResult { get; set; }

        public int ClientType { get; set; }

        public DateTime LoginTime { get; set; }
    }
}
