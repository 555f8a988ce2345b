using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// Whether a member may be signed in from several clients of one kind at once (table MulticontrolModel).
    /// </summary>
    public class MulticontrolModel
    {
        [Key]
        public int ID { get; set; }

        public bool IsOpen { get; set; }

        public int ClientType { get; set; }

        public string MemberId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
