namespace MelvoZa.Api.Docker
{
    /// <summary>
    /// A server of the cluster and its address.
    /// </summary>
    public class ServerNode
    {
        public string Address { get; set; }
    }
}
