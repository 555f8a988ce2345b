using MelvoZa.Conversion;

namespace MelvoZa.Services
{
    /// <summary>
    /// The preview server addresses of the regions.
    /// </summary>
    public partial interface IConversionManagement
    {
        int AddPreviewUrlInfo(ConverterRegionPreviewUrl previewUrl);

        System.Threading.Tasks.Task UpdateOnlineEditingUrlCacheAsync(int configId);
    }
}
