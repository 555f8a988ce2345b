using System;
using System.ComponentModel.DataAnnotations;
using MelvoZa.Document;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An icon of the file types.
    /// </summary>
    public class DmsIconTypeDataEntity : IIconType
    {
        [Key]
        public string Name { get; set; }

        public DateTime ModifiedTime { get; set; }
    }
}
