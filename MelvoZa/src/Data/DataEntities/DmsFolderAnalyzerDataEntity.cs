using MelvoZa.Document;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The content analyzers of folders (table DmsFolderAnalyzer).
    /// </summary>
    public class DmsFolderAnalyzerDataEntity : EDoc2FolderAnalyzer
    {
    }
}
