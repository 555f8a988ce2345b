namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The client a sign-in comes from.
    /// </summary>
    public class AuthenticationClientInfo
    {
        /// <summary>
        /// The client's own id (kept in its "clientId" cookie).
        /// </summary>
        public string ID { get; set; }

        public string IP { get; set; }

        public AuthenticationClientType ClientType { get; set; }
    }
}
