using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A publication of files or of a folder, reached by its code.
    /// </summary>
    public class IEDoc2FilePublish
    {
        /// <summary>
        /// The user who published.
        /// </summary>
        public int UserId { get; set; }

        public int FolderId { get; set; }

        /// <summary>
        /// 2 when the publication asks for a password.
        /// </summary>
        public int PublishAuthType { get; set; }

        public string Publish_Password { get; set; }

        /// <summary>
        /// The last day the publication may be reached (MaxValue: no end).
        /// </summary>
        public DateTime Publish_EndTime { get; set; }
    }
}
