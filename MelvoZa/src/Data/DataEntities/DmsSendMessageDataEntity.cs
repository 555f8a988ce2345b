using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using MelvoZa.Message;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A message a user sent (table DmsSendMessage); each receiver has its copy in DmsInceptMessage and the attached
    /// files are rows of DmsMessageAttach.
    /// </summary>
    public class DmsSendMessageDataEntity
    {
        [Key]
        public int MsgSendId { get; set; }

        public int MsgInceptManType { get; set; }

        public string MsgInceptMan { get; set; }

        public bool MsgIsSend { get; set; }

        [StringLength(8000)]
        public string MsgContent { get; set; }

        public bool MsgIsUrgent { get; set; }

        public int MsgSendManId { get; set; }

        public DateTime MsgSendTime { get; set; }

        public string MsgTitle { get; set; }
    }

    /// <summary>
    /// A receiver's copy of a sent message (table DmsInceptMessage); MsgInceptMan is the receiver, MsgOldInceptMan the
    /// receivers the sender named.
    /// </summary>
    public class DmsInceptMessageDataEntity
    {
        [Key]
        public int MsgInceptId { get; set; }

        public int MsgSendId { get; set; }

        public int MsgInceptUserId { get; set; }

        public int MsgInceptManType { get; set; }

        public string MsgInceptMan { get; set; }

        public string MsgOldInceptMan { get; set; }

        public bool MsgIsRead { get; set; }

        public bool MsgIsUrgent { get; set; }

        public int MsgSendManId { get; set; }

        public DateTime MsgSendTime { get; set; }

        public string MsgTitle { get; set; }

        [StringLength(8000)]
        public string MsgContent { get; set; }
    }

    /// <summary>
    /// A file attached to a sent message (table DmsMessageAttach).
    /// </summary>
    public class DmsMessageAttachDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int MsgSendId { get; set; }

        public int MsgAttachFileId { get; set; }

        public int MsgAttachFileType { get; set; }
    }
}
