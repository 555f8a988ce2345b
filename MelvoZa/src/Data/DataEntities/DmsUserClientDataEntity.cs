using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A computer a user's sync client runs on.
    /// </summary>
    public class DmsUserClientDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int UserId { get; set; }

        public string ClientName { get; set; }

        public string ClientIp { get; set; }

        public string ClientMacAddress { get; set; }
    }
}
