namespace MelvoZa.Document
{
    /// <summary>
    /// The kinds of a file's relation rule: a text to search, or a search of properties.
    /// </summary>
    public enum EnumFileRelationType
    {
        STRING = 1,
        PROPERTY = 2
    }

    /// <summary>
    /// A rule that finds the files related to a file.
    /// </summary>
    public interface IEDoc2FileRelateRule
    {
        int FileId { get; }

        int RuleType { get; }

        string RuleContent { get; }
    }

    public class EDoc2FileRelateRule : IEDoc2FileRelateRule
    {
        public EDoc2FileRelateRule(int fileId, int ruleType, string ruleContent)
        {
            FileId = fileId;
            RuleType = ruleType;
            RuleContent = ruleContent;
        }

        public int FileId { get; }

        public int RuleType { get; }

        public string RuleContent { get; }
    }
}
