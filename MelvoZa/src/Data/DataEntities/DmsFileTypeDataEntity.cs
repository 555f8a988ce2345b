using System.ComponentModel.DataAnnotations;
using MelvoZa.Document;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A registered file type.
    /// </summary>
    public class DmsFileTypeDataEntity : IFileType
    {
        [Key]
        public string ExtensionName { get; set; }

        public string IconType { get; set; }

        public bool CustomIcon { get; set; }

        public string Remark { get; set; }

        public string ContentType { get; set; }

        public bool CanExtEdit { get; set; }

        public bool CanLocalPreview { get; set; }

        public int State { get; set; }
    }
}
