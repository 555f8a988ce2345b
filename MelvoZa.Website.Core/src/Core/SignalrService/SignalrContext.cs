using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Channels;

namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// The app's services and request accessor for the SignalR parts, and the queue of notices that SignalrWork sends.
    /// </summary>
    public static class SignalrContext
    {
        private static readonly Channel<SignalrMessage> messages = Channel.CreateUnbounded<SignalrMessage>();

        public static IHttpContextAccessor Accessor { get; set; }

        public static IServiceProvider Instance { get; set; }

        /// <summary>
        /// The notices waiting for SignalrWork.
        /// </summary>
        public static ChannelReader<SignalrMessage> Messages
        {
            get { return messages.Reader; }
        }

        /// <summary>
        /// Queues a notice for all connected clients.
        /// </summary>
        public static void Publish(string method, object data)
        {
            messages.Writer.TryWrite(new SignalrMessage { Method = method, Data = data });
        }
    }
}
