using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A comment on a folder (EntryType 1) or file (2), or a reply to one (ParentCommentId); on a file, it may be on an annotation.
    /// </summary>
    public class DmsCommentDataEntity
    {
        [Key]
        public int CommentId { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public int ParentCommentId { get; set; }

        /// <summary>
        /// The annotation the comment is on (0: none), and the file version it is on (0: the file as a whole).
        /// </summary>
        public int AnnotationId { get; set; }

        public int FileVerId { get; set; }

        [StringLength(65535)]
        public string Content { get; set; }

        public bool Anonymous { get; set; }

        public int CreatorId { get; set; }

        public string CreatorName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
