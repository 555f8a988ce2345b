namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// The closed accounts to open again and their positions, as the users page sends them (ids joined by ',').
    /// </summary>
    public class ActivateUserModel
    {
        public string UserIds { get; set; }

        public string PositionIds { get; set; }

        public string MainPositionId { get; set; }
    }
}
