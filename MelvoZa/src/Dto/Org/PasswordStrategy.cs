namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The password rules of the instance.
    /// </summary>
    public class PasswordStrategy
    {
        /// <summary>
        /// The least number of characters of a password.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// A password must mix letters, digits and other characters.
        /// </summary>
        public bool Complicated { get; set; }

        /// <summary>
        /// Wrong passwords allowed before the account is locked; 0 allows any number.
        /// </summary>
        public int AllowTryTimes { get; set; }

        /// <summary>
        /// How long a check is refused after AllowTryTimes wrong passwords.
        /// </summary>
        public int LockMinutes { get; set; }

        public string DefaultPassword { get; set; }

        public int InvalidNotifyDays { get; set; }

        public bool IsForcedModify { get; set; }

        public int ValidDays { get; set; }
    }
}
