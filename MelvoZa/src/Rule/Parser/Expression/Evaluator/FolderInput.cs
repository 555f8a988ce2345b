using System.ComponentModel;

namespace MelvoZa.Rule.Parser.Expression.Evaluator
{
    /// <summary>
    /// The folder a rule is evaluated for (where a file is uploaded). FolderPath holds the ids of the folder and
    /// its parents, so "contains" finds the folders under a folder.
    /// </summary>
    [Description("Folder")]
    public class FolderInput
    {
        public FolderInput(int folderId, string folderName, string folderPath)
        {
            FolderId = folderId;
            FolderName = folderName;
            FolderPath = folderPath;
        }

        [Description("Folder id")]
        public int FolderId { get; }

        [Description("Folder name")]
        public string FolderName { get; }

        [Description("Folder path")]
        public string FolderPath { get; }
    }
}
