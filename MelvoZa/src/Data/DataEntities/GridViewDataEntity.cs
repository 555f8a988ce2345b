using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A saved column view of the user lists (table GridViewDataEntity); Fields holds the column names, comma-separated.
    /// </summary>
    public class GridViewDataEntity
    {
        [Key]
        public int ID { get; set; }

        public string UserId { get; set; }

        public string Name { get; set; }

        public bool IsShare { get; set; }

        public bool IsDefault { get; set; }

        public int PageSize { get; set; }

        public string SortBy { get; set; }

        public int SortDirection { get; set; }

        public string Fields { get; set; }
    }
}
