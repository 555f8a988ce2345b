/*
 * Caches one XmlStringResouceProvider per language, built on first request from the
 * Lang/org/<lang>.xml file under the content root. GetProvider holds a lock while it checks the
 * dictionary, creates and stores a provider when none is cached, and then returns the cached one
 * or null. A missing file is not remembered, so each later call for that language checks the disk
 * again. The lock object is static, so all instances share one lock though each instance has its
 * own dictionary.
 */
using Jalravo;
using MelvoZa.Dto.Org;
using System.Collections.Generic;
using System.IO;

namespace MelvoZa.WebApiServer.Common
{
    /// <summary>
    /// 字符串资源文件管理类
    /// </summary>
    public class XmlStringResouceManagement
    {
        /// <summary>
        /// 字符串资源Providers
        /// </summary>
        private Dictionary<string, XmlStringResouceProvider> _providers;

        /// <summary>
        /// 构造函数
        /// </summary>
        public XmlStringResouceManagement()
        {
            _providers = new Dictionary<string, XmlStringResouceProvider>();
        }

        /// <summary>
        /// 获取字符串资源Provider
        /// </summary>
        /// <param name="lang">语言</param>
        /// <returns>字符串资源Provider</returns>
        public XmlStringResouceProvider GetProvider(string lang)
        {
            lock (LockProvider)
            {
                // lang must not be null, because Dictionary.ContainsKey throws on a null key.
                if (!_providers.ContainsKey(lang))
                {
                    XmlStringResouceProvider provider = Create(lang);

                    if (provider != null)
                    {
                        _providers.Add(lang, provider);
                    }
                }

                if (_providers.ContainsKey(lang))
                {
                    return _providers[lang];
                }

                return null;
            }
        }

        /// <summary>
        /// 创建字符串资源Provider
        /// </summary>
        /// <param name="lang">语言</param>
        /// <returns>字符串资源Provider</returns>
        private XmlStringResouceProvider Create(string lang)
        {
            // For lang "en-US" this gives <content root>/Lang/org/en-US.xml.
            string path = Path.Combine(WebUtilities.ContentRootPath, "Lang", "org", string.Format("{0}.xml", lang));

            if (!File.Exists(path))
            {
                return null;
            }

            // The file is parsed inside the provider constructor, so a malformed file throws out
            // of GetProvider and nothing is cached for that language.
            return new XmlStringResouceProvider(path);
        }

        /// <summary>
        /// 锁对象，用于线程同步
        /// </summary>
        private static object LockProvider = new object();
    }
}
