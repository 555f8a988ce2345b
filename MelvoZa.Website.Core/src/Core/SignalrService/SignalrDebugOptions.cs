namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// The paths that switch the SignalR debug log on and off.
    /// </summary>
    public class SignalrDebugOptions
    {
        public string OpenEndpoint { get; set; }

        public string CloseEndpoint { get; set; }
    }
}
