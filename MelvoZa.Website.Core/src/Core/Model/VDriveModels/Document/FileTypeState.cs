namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// The state of a registered file type, the number its record keeps (IFileType.State); the code names no value of it.
    /// </summary>
    public enum FileTypeState
    {
    }
}
