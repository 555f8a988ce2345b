namespace MelvoZa.Core.Message
{
    /// <summary>
    /// The JSON content of a team's operation message: the team, the operation, its object (a user's id) and text.
    /// </summary>
    public class AllOperationMessage
    {
        public int TeamId { get; set; }

        public string Operation { get; set; }

        public string OperationObject { get; set; }

        public string OperationContent { get; set; }
    }
}
