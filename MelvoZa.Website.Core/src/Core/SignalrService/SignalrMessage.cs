namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// A notice waiting to be sent to all SignalR clients: the client method and its argument.
    /// </summary>
    public class SignalrMessage
    {
        public string Method { get; set; }

        public object Data { get; set; }
    }
}
