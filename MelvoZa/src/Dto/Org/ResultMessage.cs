namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Whether an operation succeeded, and the message when it did not.
    /// </summary>
    public class ResultMessage
    {
        public bool Successed { get; set; }

        public string Message { get; set; }
    }
}
