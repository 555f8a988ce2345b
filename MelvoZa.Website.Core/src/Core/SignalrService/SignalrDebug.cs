namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// The switch of the SignalR debug log (turned on and off through the endpoints of UseSignalrDebug).
    /// </summary>
    public static class SignalrDebug
    {
        public static bool Enabled { get; set; }
    }
}
