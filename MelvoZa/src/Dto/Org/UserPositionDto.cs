namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A position a user holds, and whether it is the user's main one.
    /// </summary>
    public class UserPositionDto
    {
        public string UserId { get; set; }

        public string PositionId { get; set; }

        public bool Main { get; set; }
    }
}
