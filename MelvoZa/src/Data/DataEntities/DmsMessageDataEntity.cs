using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A message of the message centre to user MsgUserId (table DmsMessage): operation MsgOptType of
    /// MsgOptOperatorId on the object MsgOptSourceId (type MsgType, EDoc2MessageType), and whether it was read.
    /// A deleted message is kept as MsgDeleted until its user's messages are next cleaned.
    /// </summary>
    public class DmsMessageDataEntity
    {
        [Key]
        public int MsgId { get; set; }

        public int MsgUserId { get; set; }

        public int MsgType { get; set; }

        public int MsgNotifyType { get; set; }

        public int MsgOptType { get; set; }

        public int MsgOptOperatorId { get; set; }

        public int MsgOptSourceId { get; set; }

        public string MsgOptSourceName { get; set; }

        public int MsgOptDestId { get; set; }

        public string MsgOptDestName { get; set; }

        public int MsgOptParentId { get; set; }

        public string MsgOptParentName { get; set; }

        public string TeamName { get; set; }

        [StringLength(8000)]
        public string MsgContent { get; set; }

        public bool MsgRead { get; set; }

        public bool MsgDeleted { get; set; }

        public DateTime MsgTime { get; set; }
    }
}
