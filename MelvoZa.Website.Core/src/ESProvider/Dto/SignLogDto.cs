namespace MelvoZa.ESProvider.Dto
{
    /// <summary>
    /// An entry of the sign-in log index: who signed in (account, name), when, from where, with which client
    /// type and result.
    /// </summary>
    public class SignLogDto
    {
        public string Account { get; set; }

        public string UserName { get; set; }

        public string SignInTime { get; set; }

        public string IP { get; set; }

        public int ClientType { get; set; }

        public int Result { get; set; }
    }
}
