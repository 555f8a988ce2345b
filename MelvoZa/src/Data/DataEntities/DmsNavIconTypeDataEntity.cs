using System.ComponentModel.DataAnnotations;
using MelvoZa.Document;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An icon of the navigation of the administration, by its file name (table DmsNavIconType).
    /// </summary>
    public class DmsNavIconTypeDataEntity : INavIconType
    {
        [Key]
        public string IconTypeName { get; set; }

        public bool IsSystem { get; set; }
    }
}
