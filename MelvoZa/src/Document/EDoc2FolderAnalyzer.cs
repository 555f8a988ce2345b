using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Document
{
    /// <summary>
    /// A content analyzer set on a folder: its kind (Name), title and settings.
    /// </summary>
    public class EDoc2FolderAnalyzer
    {
        [Key]
        public int Id { get; set; }

        public int FolderId { get; set; }

        public string Title { get; set; }

        public string Name { get; set; }

        [StringLength(4000)]
        public string Settings { get; set; }
    }
}
