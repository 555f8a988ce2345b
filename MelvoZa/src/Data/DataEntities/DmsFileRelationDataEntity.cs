using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A relation from a file (FileId) to a file related to it (RelatedFileId), and how it was made (RelateMode).
    /// </summary>
    public class DmsFileRelationDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int RelatedFileId { get; set; }

        public int RelateMode { get; set; }
    }

    /// <summary>
    /// A rule of a file that finds its related files (RuleType: EnumFileRelationType).
    /// </summary>
    public class DmsFileRelateRuleDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int RuleType { get; set; }

        [StringLength(4000)]
        public string RuleContent { get; set; }
    }

    /// <summary>
    /// A file (AttachFileId) attached to a file (FileId), with the name of its kind in each language.
    /// </summary>
    public class DmsFileAttachDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int AttachFileId { get; set; }

        public int AttachType { get; set; }

        public string AttachTypeZhcn { get; set; }

        public string AttachTypeZhtw { get; set; }

        public string AttachTypeEn { get; set; }

        public string AttachTypeJa { get; set; }
    }

    /// <summary>
    /// A tag (TagName) that a user (Creator) set on a document (ObjId).
    /// </summary>
    public class DmsObjTagDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int ObjId { get; set; }

        public string TagName { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }

        public int Creator { get; set; }
    }
}
