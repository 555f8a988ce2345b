namespace MelvoZa.Document
{
    /// <summary>
    /// What a publication's page answers when it refuses a visitor: 5 for a wrong password, as PublishManager answers it.
    /// </summary>
    public enum PublishFileErrCode
    {
        DOC_PUBFILE_ERR_PWD = 5
    }
}
