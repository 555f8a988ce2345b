namespace MelvoZa.Api.Document
{
    /// <summary>
    /// The version kinds the document API sets (the values of EDoc2ApiConst.FileCreateType): an online draft
    /// whose editor could not be told to save it is marked OnlineDraft1.
    /// </summary>
    public enum FileCreateType
    {
        OnlineDraft = 1,
        OnlineDraft1 = 2
    }
}
