namespace MelvoZa.Document
{
    /// <summary>
    /// The editor that saves a file version's temp copies; each keeps them in its own temp folder.
    /// </summary>
    public enum EDoc2EditType
    {
        OpenLocal = 0,
        Word = 1,
        Excel = 2,
        DocOffice = 3
    }
}
