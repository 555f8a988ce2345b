namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The sign-ins of one day from one client type: how many users signed in, and how often.
    /// </summary>
    public class UserLoginCountInfo
    {
        public string Date { get; set; }

        public int ClientType { get; set; }

        public int UserCount { get; set; }

        public int LoginCount { get; set; }
    }
}
