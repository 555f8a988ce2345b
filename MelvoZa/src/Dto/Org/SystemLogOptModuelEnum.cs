namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The part of the system a system-log entry concerns.
    /// </summary>
    public enum SystemLogOptModuelEnum
    {
        Others = 0
    }

    /// <summary>
    /// What the operation of a system-log entry did.
    /// </summary>
    public enum SystemLogOptTypeEnum
    {
        Update = 0
    }
}
