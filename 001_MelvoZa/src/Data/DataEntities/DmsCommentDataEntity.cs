using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A comment on a folder (EntryType 1) or file (2), or a reply to one (ParentCommentId).
    /// </summary>
    public class DmsCommentDataEntity
    {
        [Key]
        public int CommentId { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public int ParentCommentId { get; set; }

        [StringLength(65535)]
        public string Content { get; set; }

        public bool Anonymous { get; set; }

        public int CreatorId { get; set; }

        public string CreatorName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
