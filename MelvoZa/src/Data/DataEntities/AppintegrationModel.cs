using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An application that signs in as a user with a token of its own (table AppintegrationModel).
    /// </summary>
    public class AppintegrationModel
    {
        [Key]
        public string ID { get; set; }

        public string Appid { get; set; }

        public string AppName { get; set; }

        public string AppIp { get; set; }

        public string Account { get; set; }

        public string UserId { get; set; }

        public string Token { get; set; }

        public bool EnableWeb { get; set; }

        public string Remark { get; set; }

        public string Creator { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
