namespace MelvoZa.Document
{
    /// <summary>
    /// How a publication is opened (IEDoc2FilePublish.PublishAuthType): 1 by anyone with its link, 2 with its password.
    /// </summary>
    public enum PublishFileAuthType
    {
        DOC_PUBFILE_AUTHTYPE_NONE = 1,
        DOC_PUBFILE_AUTHTYPE_VERIRY_CODE = 2
    }
}
