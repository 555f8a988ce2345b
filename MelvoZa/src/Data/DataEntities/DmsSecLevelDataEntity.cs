using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A security level that folders and files are given: its name and degree (table DmsSecLevel).
    /// </summary>
    public class DmsSecLevelDataEntity
    {
        [Key]
        public int SecLevelId { get; set; }

        public string SecLevelName { get; set; }

        public int SecLevelDegree { get; set; }
    }
}
