using MelvoZa.Common.Cache;

namespace MelvoZa.Form.Core.Utility
{
    /// <summary>
    /// The cache of the form templates' resource files, by their storage id (a FileResourceCache each).
    /// </summary>
    public static class FormAllFileResourceDataCacheManger
    {
        private static readonly EDoc2CacheManager cache = new EDoc2CacheManager("FormAllFileResourceData", true);

        public static object Get(string key)
        {
            return cache.Get(key);
        }
    }
}
