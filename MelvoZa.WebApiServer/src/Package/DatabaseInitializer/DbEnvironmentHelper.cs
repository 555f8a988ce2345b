using MelvoZa.Api.Configuration;

namespace MelvoZa.Package.DatabaseInitializer
{
    /// <summary>
    /// Reads the settings of the database-init wait.
    /// </summary>
    public static class DbEnvironmentHelper
    {
        /// <summary>
        /// The setting of that key (environment variable, then appsettings.json), or the default.
        /// </summary>
        public static string GetConfigurationSettingsValue(string key, string defaultValue)
        {
            return ConfigManager.Get(key, defaultValue);
        }
    }
}
