using MelvoZa.Website;

namespace MelvoZa.Encryption
{
    /// <summary>
    /// The encryption engine that files sent out encrypted (PublishController) are packed with: its name and address
    /// are settings EncryptInfo:Name and EncryptInfo:Uri (the DRM engine, "Drm", as shipped). Without a name no engine
    /// is installed and EncryptInfo is null. Downloads are written as they are stored unless the engine is "Tipray".
    /// </summary>
    public class EncryptedEngine
    {
        public EncryptInfo EncryptInfo { get; private set; }

        public EncryptedEngine()
        {
            string name = PageHelper.GetConfigurationSettingsValue("EncryptInfo:Name", string.Empty);
            if (!string.IsNullOrEmpty(name))
            {
                EncryptInfo = new EncryptInfo { Name = name, Uri = PageHelper.GetConfigurationSettingsValue("EncryptInfo:Uri", string.Empty) };
            }
        }

        /// <summary>
        /// Starts the engine's library before it packs a file; with no engine there is nothing to start.
        /// </summary>
        public void CreateInstance()
        {
        }
    }
}
