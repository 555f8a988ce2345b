using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The picture of a user (table UserFaceModel): its bytes as Base64 and its file extension.
    /// </summary>
    public class UserFaceModel
    {
        [Key]
        public string UserId { get; set; }

        [StringLength(16777215)]
        public string Data { get; set; }

        public string Extension { get; set; }
    }
}
