// Stand-in for the InBiz client factory. No InBiz form platform is to be had here, so the service is a plain
// stand-in that holds no form record and no WeChat application: it has none to copy or find.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelvoZa.InBiz.Grpc;

namespace MelvoZa.InBizGrpcClient
{
    public static class InBizGrpcServerFactory
    {
        public static T Create<T>()
        {
            if (typeof(T) == typeof(IEFormServiceGrpc))
            {
                return (T)(object)new EFormServiceStandin();
            }
            throw new NotSupportedException(typeof(T).FullName);
        }

        private class EFormServiceStandin : IEFormServiceGrpc
        {
            public Task<string> CopyMetaTypeRecordDataAsync(string metaTypeId, string metaRecordId, string appId, string formId, string token)
            {
                return Task.FromResult<string>(null);
            }

            public Task<WeChatApp> GetWeChatAppByAppIDAsync(string appId, string token)
            {
                return Task.FromResult<WeChatApp>(null);
            }

            public Task<List<WeChatApp>> GetByWebSiteIdAsync(string webSiteId, string token)
            {
                return Task.FromResult(new List<WeChatApp>());
            }
        }
    }
}
