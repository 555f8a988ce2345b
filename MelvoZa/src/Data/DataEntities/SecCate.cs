using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A security category: a scheme of levels that members hold and folders and files are set to (table SecCate).
    /// </summary>
    public class SecCate
    {
        [Key]
        public int CateId { get; set; }

        public string CateName { get; set; }
    }

    /// <summary>
    /// The permissions of one level of a security category on a folder, its folders, files and file versions.
    /// </summary>
    public class SecPerm
    {
        [Key]
        public int Id { get; set; }

        public int CateId { get; set; }

        public int PermLevel { get; set; }

        public int PermFolder { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public int PermFileVers { get; set; }

        public int PermCateId { get; set; }
    }

    /// <summary>
    /// The level a member (MemberType, an OrgType) holds in a security category.
    /// </summary>
    public class SecMember
    {
        [Key]
        public int Id { get; set; }

        public int CateId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public int MemberLevel { get; set; }
    }
}
