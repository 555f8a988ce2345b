namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the navigation settings.
    /// </summary>
    public enum RightEnum
    {
        IsSuccess = 0,
        ProgramError = 1,

        /// <summary>
        /// Another entry already has one of the names.
        /// </summary>
        OldNameExist = 2
    }
}
