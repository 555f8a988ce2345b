namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the document calls.
    /// </summary>
    public enum EDocErrorCode
    {
        Success = 0,
        Unsuccessful = 1,
        ExistsFileEditInSubsequentVersion = 3041,
        CheckInVersionExists = 3042
    }
}
