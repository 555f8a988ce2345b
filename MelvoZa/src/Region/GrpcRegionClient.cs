using MelvoZa.Decryption.IShared;

namespace MelvoZa.Region
{
    /// <summary>
    /// Clients of the gRPC services of a region. Every region of this server keeps its storages on this machine (as
    /// FA.Create does), so a region's client is the default client.
    /// </summary>
    public class GrpcRegionClient
    {
        public GrpcRegionClient(int regionId, RegionTypes type)
        {
        }

        public T CreateClient<T>()
        {
            return GrpcClient.CreateClient<T>();
        }
    }
}
