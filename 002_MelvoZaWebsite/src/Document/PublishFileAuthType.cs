namespace MelvoZa.Document
{
    /// <summary>
    /// How a publication is opened (IEDoc2FilePublish.PublishAuthType): 2 with its password.
    /// </summary>
    public enum PublishFileAuthType
    {
        DOC_PUBFILE_AUTHTYPE_VERIRY_CODE = 2
    }
}
