using System;
using System.Collections.Generic;

namespace MelvoZa.Document
{
    /// <summary>
    /// A comment on a file, with its replies; an anonymous one names no author.
    /// </summary>
    public class IEDoc2FileComment
    {
        public int CommentId { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int AnnotationId { get; set; }

        public int ParentCommentId { get; set; }

        public string Content { get; set; }

        public bool Anonymous { get; set; }

        public int CreatorId { get; set; }

        public string CreatorName { get; set; }

        public DateTime CreateTime { get; set; }

        public List<IEDoc2FileComment> Replies { get; set; }
    }

    /// <summary>
    /// A comment on a folder, with its replies; an anonymous one names no author.
    /// </summary>
    public class IEDoc2FolderComment
    {
        public int CommentId { get; set; }

        public int FolderId { get; set; }

        public int ParentCommentId { get; set; }

        public string Content { get; set; }

        public bool Anonymous { get; set; }

        public int CreatorId { get; set; }

        public string CreatorName { get; set; }

        public DateTime CreateTime { get; set; }

        public List<IEDoc2FolderComment> Replies { get; set; }
    }
}
