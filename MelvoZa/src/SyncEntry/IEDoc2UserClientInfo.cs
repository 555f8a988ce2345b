namespace MelvoZa.SyncEntry
{
    /// <summary>
    /// A computer a user's sync client runs on.
    /// </summary>
    public class IEDoc2UserClientInfo
    {
        public int UserId { get; set; }

        public string ClientName { get; set; }

        public string ClientIp { get; set; }

        public string ClientMacAddress { get; set; }
    }
}
