using System;

namespace MelvoZa.WebApiServer.DingModel
{
    /// <summary>
    /// The DingTalk application of the instance (instance settings ding_CorpID and ding_SuitSecret).
    /// </summary>
    public class DingConfig
    {
        public string CorpID { get; set; }

        public string SuitSecret { get; set; }
    }

    /// <summary>
    /// A DingTalk access token kept in the cache with the time it was had.
    /// </summary>
    public class Cache_AccessToken
    {
        public string access_token { get; set; }

        public DateTime tick { get; set; }
    }
}

namespace MelvoZa.WebApiServer.DingModel.Models
{
    public class TokenModel
    {
        public int errcode { get; set; }

        public string errmsg { get; set; }

        public string access_token { get; set; }
    }

    /// <summary>
    /// The DingTalk user a sign-in code stands for (no userid when the code is not known).
    /// </summary>
    public class UserModel
    {
        public int errcode { get; set; }

        public string errmsg { get; set; }

        public string userid { get; set; }

        public string deviceId { get; set; }

        public int sys_level { get; set; }
    }
}
