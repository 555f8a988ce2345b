using System;
using System.Collections.Generic;

namespace MelvoZa.MessageContent
{
    /// <summary>
    /// The content of a share's message, kept as XML: the share and its text in Base64 (ShareMessageContent).
    /// </summary>
    public class ShareMessage
    {
        public int ShareId { get; set; }

        public string ShareName { get; set; }

        public int SharePermission { get; set; }

        public DateTime ShareEndTime { get; set; }

        public string ShareMessageContent { get; set; }

        public List<ShareMessageDoc> ShareMessageDocList { get; set; } = new List<ShareMessageDoc>();
    }

    /// <summary>
    /// A file or folder of a share's message.
    /// </summary>
    public class ShareMessageDoc
    {
        public int EntryId { get; set; }

        public string EntryName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
