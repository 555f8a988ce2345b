using MelvoZa.Package.Log;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Threading.Tasks;

namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// Hub filter that logs each hub method call while the SignalR debug log is on.
    /// </summary>
    public class SignalrDebugFilter : IHubFilter
    {
        public async ValueTask<object> InvokeMethodAsync(HubInvocationContext invocationContext, Func<HubInvocationContext, ValueTask<object>> next)
        {
            if (SignalrDebug.Enabled)
            {
                LogManager.Info("SignalrDebug", $"{invocationContext.Context.ConnectionId} calls {invocationContext.HubMethodName}");
            }
            return await next(invocationContext);
        }
    }
}
