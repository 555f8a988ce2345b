namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a new position is made from.
    /// </summary>
    public class PositionCreateInfo
    {
        public string ParentId { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Remark { get; set; }

        public int LevelId { get; set; }

        public System.DateTime? EnableTime { get; set; }

        public System.DateTime? ExpirationTime { get; set; }
    }
}
