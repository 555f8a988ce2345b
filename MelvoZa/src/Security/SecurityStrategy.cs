using System;

namespace MelvoZa.Security
{
    /// <summary>
    /// The security strategy of a document: whether it is on, when, and how the client that opens it is checked.
    /// </summary>
    public class SecurityStrategy
    {
        public bool Enabled { get; set; }

        public bool EncryptSvrFile { get; set; }

        public bool MustOnline { get; set; }

        public int CiphertextOutwardPolicy { get; set; }

        public DateTime StartTime { get; set; } = DateTime.MinValue.Date;

        public DateTime ExpiredTime { get; set; } = DateTime.MinValue.Date;

        public ValidateType ValidateType { get; set; }

        public string IpRange { get; set; }

        public string MacAddress { get; set; }
    }
}
