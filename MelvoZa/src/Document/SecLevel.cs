namespace MelvoZa.Document
{
    /// <summary>
    /// A security level of documents.
    /// </summary>
    public class SecLevel
    {
        public int SecLevelId { get; set; }

        public string SecLevelName { get; set; }

        public int SecLevelDegree { get; set; }
    }
}
