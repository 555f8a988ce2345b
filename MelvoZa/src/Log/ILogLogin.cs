using System;

namespace MelvoZa.Log
{
    /// <summary>
    /// One sign-in of the sign-in log.
    /// </summary>
    public interface ILogLogin
    {
        int LoginId { get; set; }

        string InstanceId { get; set; }

        /// <summary>
        /// The account that signed in.
        /// </summary>
        string UserLoginName { get; set; }

        string LoginIp { get; set; }

        /// <summary>
        /// 0 when the sign-in succeeded, else the reason it failed (LogLoginResult).
        /// </summary>
        int LoginResult { get; set; }

        DateTime LoginTime { get; set; }
    }
}
