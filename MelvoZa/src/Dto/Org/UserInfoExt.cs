using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user with the name of the user's security level.
    /// </summary>
    public class UserInfoExt : UserInfo
    {
        public string SecLevelName { get; set; }
    }
}
