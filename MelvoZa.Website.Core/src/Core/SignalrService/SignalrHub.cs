using MelvoZa.Package.Log;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Threading.Tasks;

namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// The SignalR hub (route /signalr) that pushes the server's notices to connected clients.
    /// </summary>
    public class SignalrHub : Hub
    {
        public override Task OnConnectedAsync()
        {
            LogManager.Debug("SignalrHub connected: " + Context.ConnectionId);
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            LogManager.Debug("SignalrHub disconnected: " + Context.ConnectionId);
            return base.OnDisconnectedAsync(exception);
        }
    }
}
