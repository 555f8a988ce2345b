using System.ComponentModel;

namespace MelvoZa.Rule.Parser.Expression.Evaluator
{
    /// <summary>
    /// The file a rule is evaluated for.
    /// </summary>
    [Description("File")]
    public class FileInput
    {
        public FileInput(long fileSize, bool isUpdate)
        {
            FileSize = fileSize;
            IsUpdate = isUpdate;
        }

        [Description("File size")]
        public long FileSize { get; }

        [Description("New version of a file")]
        public bool IsUpdate { get; }
    }
}
