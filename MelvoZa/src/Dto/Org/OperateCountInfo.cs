namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The operations of one type on one day in the operation log: how many, and by how many users.
    /// </summary>
    public class OperateCountInfo
    {
        public string Date { get; set; }

        public int OptType { get; set; }

        public int Count { get; set; }

        public int UserCount { get; set; }
    }
}
