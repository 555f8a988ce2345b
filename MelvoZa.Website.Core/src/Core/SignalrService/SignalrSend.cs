namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// Tells the connected clients and servers that a strategy of the system settings changed, through the notice queue of SignalrContext.
    /// </summary>
    public class SignalrSend
    {
        /// <summary>
        /// The strategies whose change is announced.
        /// </summary>
        public enum Strategy
        {
            UpdateStreaming,
            UpdateCaCheOptions,
            UpdateVdriveProcessStrategy,
            UpdateProhibitCopy
        }

        /// <summary>
        /// Queues the notice "SendStrategy" with the strategy's name for all clients.
        /// </summary>
        public void SendStrategy(Strategy strategy)
        {
            SignalrContext.Publish("SendStrategy", strategy.ToString());
        }
    }
}
