namespace MelvoZa.FDFS
{
    /// <summary>
    /// Kinds of stored file: the file's own data (also what a download reads) and files made by conversion.
    /// </summary>
    public enum FileStorageType
    {
        FILE_DATA = 1,
        Document = 1,
        Default = 1,
        WshSmartFtpSDK = 1,
        Download = 1,
        Upload = 1,
        ConvertedFileStorage = 2,
        Normal = 1,
        NormalFile = 1,
        FDFSDisk = 1,
        NormalConv = 2,
        WorkFile = 1,
        Generate = 1,
        Performance = 1,
        Original = 1,
        Origin = 1,
        Source = 1,
        Local = 1,
        FDFS = 1,
        AttachMent = 1,
        Conv = 2,
        ConvStor = 2,
        Conversion = 2
    }
}
