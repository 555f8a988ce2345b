using System.Linq;
using System.Threading.Tasks;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Conversion;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    public partial class ConversionManagement
    {
        /// <summary>
        /// The preview addresses of each converter setting by region, as last read.
        /// </summary>
        private static readonly EDoc2CacheManager previewUrlCache = new EDoc2CacheManager("regionPreviewUrlCache");

        /// <summary>
        /// Sets the region's preview address for the converter setting.
        /// </summary>
        public int AddPreviewUrlInfo(ConverterRegionPreviewUrl previewUrl)
        {
            var provider = _instance.DataProviderManager.ConverterRegionPreviewUrlDataProvider;
            ConverterRegionPreviewUrlDataEntity entity = provider.SelectFirstOrDefault(u => u.RegionId == previewUrl.RegionId && u.ConfigId == previewUrl.ConfigId)
                ?? new ConverterRegionPreviewUrlDataEntity { RegionId = previewUrl.RegionId, ConfigId = previewUrl.ConfigId };
            entity.PreviewerUrl = previewUrl.PreviewerUrl;
            if (entity.Id == 0)
            {
                provider.Insert(entity);
            }
            else
            {
                provider.Update(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Reads the regions' addresses of the converter setting into the cache again.
        /// </summary>
        public Task UpdateOnlineEditingUrlCacheAsync(int configId)
        {
            return Task.Run(() => previewUrlCache.Add(configId.ToString(), _instance.DataProviderManager.ConverterRegionPreviewUrlDataProvider
                .Query(u => u.ConfigId == configId)
                .ToDictionary(u => u.RegionId, u => u.PreviewerUrl)));
        }
    }
}
