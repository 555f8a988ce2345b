namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Whether a user may share (or send out) from the personal folder.
    /// </summary>
    public enum ShareFolderEnum
    {
        Disable = 0,
        Enable = 1
    }

    /// <summary>
    /// What setting a user's strategy answers.
    /// </summary>
    public enum EntityInfoServiceStatus
    {
        Success = 0,
        Failure = 1
    }
}
