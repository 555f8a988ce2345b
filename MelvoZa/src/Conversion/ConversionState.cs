namespace MelvoZa.Conversion
{
    /// <summary>
    /// The states of the preview conversions (as DmsFileConversion.ConversionState keeps them) and of the thumbnail
    /// tasks (whose DmsThumbnailTask.State 0, 1, 2 are THUMBNAIL_WAITING, THUMBNAIL_CONVERTED, THUMBNAIL_ERROR), as the
    /// preview diagnostics count and list them: the errors of both lie from ERROR_USER to ERROR_INTERNAL.
    /// </summary>
    public enum ConversionState
    {
        WAITING = 5000,
        THUMBNAIL_WAITING = 5001,
        CONVERTING = 5100,
        THUMBNAIL_CONVERTING = 5101,
        CONVERTED = 5200,
        THUMBNAIL_CONVERTED = 5201,
        ERROR_USER = 5300,
        THUMBNAIL_ERROR = 5301,
        ERROR_INTERNAL = 5398,
        ERROR_UNKNOWN = 5399
    }
}
