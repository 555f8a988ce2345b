using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A client's secret key that a user holds for signing in from that client.
    /// </summary>
    public class SecretInfo
    {
        public string ID { get; set; }

        public bool IsStart { get; set; }

        public DateTime? LastTime { get; set; }

        public string UserAccount { get; set; }

        public string UserId { get; set; }

        public string ClientId { get; set; }

        public string ClientName { get; set; }

        public int ClientType { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
