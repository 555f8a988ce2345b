namespace MelvoZa.ESProvider.Dto
{
    /// <summary>
    /// An entry of the organisation operation log index: who (operator and account) did which operation to
    /// which user, when.
    /// </summary>
    public class OrgLogDto
    {
        public string OperatorName { get; set; }

        public string Account { get; set; }

        public int OperationType { get; set; }

        public string OperationTime { get; set; }

        public string UserRealName { get; set; }
    }
}
