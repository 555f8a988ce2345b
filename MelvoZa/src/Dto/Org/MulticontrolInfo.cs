using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Whether a member may be signed in from several clients of one kind at once.
    /// </summary>
    public class MulticontrolInfo
    {
        public int ID { get; set; }

        public bool IsOpen { get; set; }

        public AuthenticationClientType ClientType { get; set; }

        public string MemberId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
