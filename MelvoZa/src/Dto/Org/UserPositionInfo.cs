namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user holding a position.
    /// </summary>
    public class UserPositionInfo
    {
        public string UserId { get; set; }

        public string PositionId { get; set; }

        public string PositionName { get; set; }

        /// <summary>
        /// The user's main position.
        /// </summary>
        public bool Main { get; set; }
    }
}
