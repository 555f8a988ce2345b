using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A permission set (table DmsPermCategory) that folder (EntryType 1) or file (2) permissions are given as; its
    /// name and summary in each language are string resources dms_permCate_{instanceId}_{cateId}_name / _summary.
    /// </summary>
    public class DmsPermCategoryDataEntity
    {
        [Key]
        public int CateId { get; set; }

        public int EntryType { get; set; }

        public int Perm { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public int PermFileVers { get; set; }

        public int PermFileAttachs { get; set; }

        public string Category { get; set; }
    }

    /// <summary>
    /// A string resource of the instance in one language (table DmsStringResource).
    /// </summary>
    public class DmsStringResourceDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string SrName { get; set; }

        public string LangCode { get; set; }

        [StringLength(4000)]
        public string SrValue { get; set; }
    }
}
