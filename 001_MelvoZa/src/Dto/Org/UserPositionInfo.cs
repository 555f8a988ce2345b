namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user holding a position.
    /// </summary>
    public class UserPositionInfo
    {
        public string UserId { get; set; }

        public string PositionId { get; set; }
    }
}
