using MelvoZa.Document;

namespace MelvoZa.Api
{
    /// <summary>
    /// A folder as the search index "folder" keeps it: its record, and its name again for the suggestions of folder
    /// names (field suggest).
    /// </summary>
    public class FolderData : IEDoc2Folder
    {
        public string Suggest { get; set; }
    }
}
