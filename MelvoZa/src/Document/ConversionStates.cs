namespace MelvoZa.Document
{
    /// <summary>
    /// The states of a file version's preview conversion.
    /// </summary>
    public enum PreviewConversionStates
    {
        WaittingPreview = 5000,
        WaittingConversion = 5002,
        /// <summary>
        /// Being converted; a paged conversion shows its pages done so far.
        /// </summary>
        FileConverting = 5100,
        FileConverted = 5200,
        ConversionFailed = 5300,
        Unauthorized = 5400
    }

    /// <summary>
    /// The conversion states as the conversion service names them.
    /// </summary>
    public enum OdcState
    {
        NotConvert = 0,
        ConversionWait = PreviewConversionStates.WaittingPreview,
        ConversionSuccess = PreviewConversionStates.FileConverting,
        ConversionBakSuccess = PreviewConversionStates.FileConverted,
        ConversionDeleted = 5500
    }

    /// <summary>
    /// The client devices a conversion serves (bits).
    /// </summary>
    public enum ClientDevice
    {
        None = 0,
        PC = 1,
        Phone = 2,
        H5 = 4
    }

    public enum EnumBoolean
    {
        False = 0,
        True = 1
    }

    /// <summary>
    /// The kinds of converted output a preview asks for.
    /// </summary>
    public enum OutFileTypes
    {
        Image = 1
    }

    /// <summary>
    /// The states of an encrypted file (beside EDoc2FileStatus) that its preview waits on.
    /// </summary>
    public enum FileStates
    {
        ENCRYPTED = 4,
        DECRYPT_FREEZE = 5,
        DECRYPT_APPLIED = 6
    }

    /// <summary>
    /// The results of the document operations.
    /// </summary>
    public static class OperatingResult
    {
        public const int OperateSuccess = 0;
    }

    /// <summary>
    /// The states of a version's decryption (FileDecryptInfo.DecryptState): started at 5100, done at 5200.
    /// </summary>
    public static class fileDecryptState
    {
        public const int Success = 5200;
    }
}
