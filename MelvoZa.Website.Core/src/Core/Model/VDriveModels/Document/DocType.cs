namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// The kinds of a document as DocumentInfo.DocType holds them (BuilderInfoUtil sets 1 for a folder, 2 for a file).
    /// </summary>
    public enum DocType
    {
        None = 0,
        Folder = 1,
        File = 2
    }
}
