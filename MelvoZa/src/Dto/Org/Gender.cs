namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user's gender.
    /// </summary>
    public enum Gender
    {
        None = 0,
        Male = 1,
        Female = 2,

        /// <summary>
        /// No gender given.
        /// </summary>
        Unspecified = None,

        Unknown = None
    }
}
