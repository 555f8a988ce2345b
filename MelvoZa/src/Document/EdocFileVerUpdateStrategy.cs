namespace MelvoZa.Document
{
    /// <summary>
    /// How a finished upload updates the file's versions.
    /// </summary>
    public enum EdocFileVerUpdateStrategy
    {
        NotSelectUpdateStrategy = 0,
        None = 0,
        OverlayLatestVersion = 1,
        OverlayLatestFileVersion = 1,
        OverlayCurrentVersion = 1,
        OverLay = 1,
        MajorUpgrade = 2,
        UpdateMajorFileVersion = 2,
        MinorUpgrade = 3,
        UpdateMinorFileVersion = 3,
        PublishMajorVersion = 4,
        Publish = 4,

        /// <summary>
        /// The version made elsewhere (such as OCR's result) joins the file as its new current version.
        /// </summary>
        CopyToAnother = 5
    }
}
