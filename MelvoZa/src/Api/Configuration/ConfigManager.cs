using System;
using System.IO;
using Microsoft.Extensions.Configuration;

namespace MelvoZa.Api.Configuration
{
    /// <summary>
    /// The program's settings: an environment variable of the key's name wins, then appsettings.json
    /// in the working folder (keys as written there, such as "MelvoZa.UploadUrl" or "ConnectionStrings:MelvoZa"),
    /// which environment variables override in the usual form (ConnectionStrings__MelvoZa).
    /// </summary>
    public static class ConfigManager
    {
        private static IConfiguration configuration;

        public static IConfiguration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    configuration = new ConfigurationBuilder()
                        .SetBasePath(Directory.GetCurrentDirectory())
                        .AddJsonFile("appsettings.json", optional: true)
                        .AddEnvironmentVariables()
                        .Build();
                }
                return configuration;
            }
            set { configuration = value; }
        }

        public static string Get(string key)
        {
            return Get(key, null);
        }

        public static string Get(string key, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(key);
            if (string.IsNullOrEmpty(value))
            {
                value = Configuration[key];
            }
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
