using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Which sign-ins of the sign-in log a call concerns: those up to SignInEndDate (all when it is null).
    /// </summary>
    public class SignInLogSearchInfo
    {
        public DateTime? SignInEndDate { get; set; }
    }
}
