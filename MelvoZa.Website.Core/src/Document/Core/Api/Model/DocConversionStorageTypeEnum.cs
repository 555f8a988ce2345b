namespace MelvoZa.Document.Core.Api.Model
{
    /// <summary>
    /// Kinds of file a conversion stores.
    /// </summary>
    public enum DocConversionStorageTypeEnum
    {
        PreviewStream = 1
    }
}
