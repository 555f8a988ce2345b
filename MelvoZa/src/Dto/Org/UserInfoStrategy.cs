using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user with the personal-space strategy: sharing and sending out allowed, and the quota of the personal folder.
    /// </summary>
    public class UserInfoStrategy : UserInfo
    {
        public bool Share { get; set; }
        public bool outgoing { get; set; }
        public long MaxFolderSzie { get; set; }
    }
}
