using MelvoZa.Package.Log;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// Hosted worker that sends the queued notices of SignalrContext to all clients of SignalrHub.
    /// </summary>
    public class SignalrWork : BackgroundService
    {
        private readonly IHubContext<SignalrHub> _hubContext;

        public SignalrWork(IHubContext<SignalrHub> hubContext)
        {
            _hubContext = hubContext;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                while (await SignalrContext.Messages.WaitToReadAsync(stoppingToken))
                {
                    while (SignalrContext.Messages.TryRead(out SignalrMessage message))
                    {
                        try
                        {
                            if (SignalrDebug.Enabled)
                            {
                                LogManager.Info("SignalrWork", "send " + message.Method);
                            }
                            await _hubContext.Clients.All.SendAsync(message.Method, message.Data, stoppingToken);
                        }
                        catch (Exception ex)
                        {
                            LogManager.Error("SignalrWork", ex.Message, ex);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
