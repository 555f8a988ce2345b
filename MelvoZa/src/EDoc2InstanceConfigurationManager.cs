using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// Reads the instance's settings (table DmsInstanceCfg) as a whole: the InstanceConfigInfo and the stored images.
    /// </summary>
    public class EDoc2InstanceConfigurationManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2InstanceConfigurationManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public IList<DmsInstanceCfgDataEntity> GetdmsInstanceCfgDataEntities()
        {
            return instance.DataProviderManager.DmsInstanceCfgDataProvider.Select();
        }

        /// <summary>
        /// The settings as an InstanceConfigInfo: each property takes the stored setting of its name (compared without
        /// regard to case), converted to the property's type; the others keep their defaults.
        /// </summary>
        public InstanceConfigInfo GetInstanceConfiguration()
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DmsInstanceCfgDataEntity entity in GetdmsInstanceCfgDataEntities())
            {
                settings[entity.CfgName] = entity.CfgValue;
            }
            var config = new InstanceConfigInfo();
            foreach (PropertyInfo property in typeof(InstanceConfigInfo).GetProperties())
            {
                string value;
                if (settings.TryGetValue(property.Name, out value) && value != null && (value.Length > 0 || property.PropertyType == typeof(string)))
                {
                    property.SetValue(config, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
                }
            }
            return config;
        }

        /// <summary>
        /// An image of the settings: the stored setting of that name (Base64), else the file wwwroot/images/{name}.ico
        /// that the program ships. Returns 0 when an image was found, else 1 (bytes stay as they were).
        /// </summary>
        public int GetConfigImage(string name, ref byte[] bytes)
        {
            DmsInstanceCfgDataEntity entity = instance.DataProviderManager.DmsInstanceCfgDataProvider.SelectByPrimaryKeys(name);
            if (entity != null && !string.IsNullOrEmpty(entity.CfgValue))
            {
                bytes = Convert.FromBase64String(entity.CfgValue);
                return 0;
            }
            string path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "images", name + ".ico");
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
                return 0;
            }
            return 1;
        }
    }
}
