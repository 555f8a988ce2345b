using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A position a user holds (table UserPositionModel).
    /// </summary>
    public class UserPositionModel
    {
        [Key]
        public int Id { get; set; }

        public string UserId { get; set; }

        public string PositionId { get; set; }
    }
}
