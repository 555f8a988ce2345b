namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The state of a user account.
    /// </summary>
    public enum UserStatus
    {
        Normal = 0,
        Lock = 1,

        Locked = Lock,
        Logoff = 2,
        PasswordExpired = 3,

        /// <summary>
        /// A user that registered and waits for an administrator to check it.
        /// </summary>
        WaitingForCheck = 4,

        /// <summary>
        /// An activated user is one in the Normal state.
        /// </summary>
        Activated = Normal,

        /// <summary>
        /// A user that is not activated (or no longer) is locked.
        /// </summary>
        Inactivated = Lock,

        /// <summary>
        /// A user that may sign in: one in the Normal state.
        /// </summary>
        Enabled = Normal,

        /// <summary>
        /// A user an administrator disabled is locked: it may not sign in until it is enabled again.
        /// </summary>
        Disabled = Lock,

        /// <summary>
        /// A user whose account was cancelled (logged off for good).
        /// </summary>
        Cancelled = Logoff,

        /// <summary>
        /// A user not (or no longer) activated, as the organisation component's search names it.
        /// </summary>
        NotActivated = Inactivated,

        /// <summary>
        /// A user that left the company: its account is logged off.
        /// </summary>
        Resignation = Logoff
    }
}
