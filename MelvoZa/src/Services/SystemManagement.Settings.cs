using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    /// <summary>
    /// The instance settings as a whole and the system templates (table DmsTemplate).
    /// </summary>
    public partial class SystemManagement
    {
        /// <summary>
        /// On start, stores the settings that the settings page reads as present: the encryption policy (0, none).
        /// </summary>
        public override void Initialize(IEDoc2Instance instance)
        {
            base.Initialize(instance);
            if (_instance.DataProviderManager.DmsInstanceCfgDataProvider.SelectByPrimaryKeys("EncryptPolicy") == null)
            {
                SetConfigValue(null, "EncryptPolicy", "0");
            }
        }

        public int GetInstanceConfig(out InstanceConfigInfo config)
        {
            config = _instance.InstanceConfiguration;
            return 0;
        }

        /// <summary>
        /// Stores every property of the settings under its own name, as GetInstanceConfig reads them back.
        /// </summary>
        public int SetInstanceConfig(string token, InstanceConfigInfo config)
        {
            foreach (PropertyInfo property in typeof(InstanceConfigInfo).GetProperties())
            {
                object value = property.GetValue(config);
                string text = value == null ? string.Empty : TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value);
                SetConfigValue(token, property.Name, text);
            }
            return 0;
        }

        /// <summary>
        /// Writes a setting of the upgrade reminder; the settings are one table, so this is SetConfigValue.
        /// </summary>
        public int SetUpdateConfigValue(string token, string cfgName, string cfgValue, bool refresh = false)
        {
            return SetConfigValue(token, cfgName, cfgValue, refresh);
        }

        public int GetTemplateListByCategory(string token, string category, out List<ITemplateInfo> templates)
        {
            templates = _instance.DataProviderManager.DmsTemplateDataProvider.Query(t => t.Category == category)
                .Select(t => new ITemplateInfo { Category = t.Category, Name = t.Name, LanguageCode = t.LanguageCode, Content = t.Content })
                .ToList();
            return 0;
        }

        public int GetTemplate(string token, string category, out List<ITemplateInfo> templates)
        {
            return GetTemplateListByCategory(token, category, out templates);
        }

        /// <summary>
        /// Adds a template; Unsuccessful when the category, name and language are empty or already stand.
        /// </summary>
        public int CreateTemplate(string token, string category, string name, string lang, string content)
        {
            if (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(name) || FindTemplate(category, name, lang) != null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsTemplateDataProvider.Insert(new DmsTemplateDataEntity { Category = category, Name = name, LanguageCode = lang, Content = content });
            return 0;
        }

        /// <summary>
        /// Changes a template's content (and its name when newName is given); Unsuccessful when it does not stand.
        /// </summary>
        public int ChangeTemplate(string token, string category, string name, string lang, string content, string newName = null)
        {
            DmsTemplateDataEntity entity = FindTemplate(category, name, lang);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.Content = content;
            entity.Name = string.IsNullOrEmpty(newName) ? entity.Name : newName;
            _instance.DataProviderManager.DmsTemplateDataProvider.Update(entity);
            return 0;
        }

        public int DeleteTemplate(string token, string category, string name, string lang)
        {
            DmsTemplateDataEntity entity = FindTemplate(category, name, lang);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsTemplateDataProvider.Delete(entity);
            return 0;
        }

        private DmsTemplateDataEntity FindTemplate(string category, string name, string lang)
        {
            return _instance.DataProviderManager.DmsTemplateDataProvider.SelectFirstOrDefault(t => t.Category == category && t.Name == name && t.LanguageCode == lang);
        }
    }
}
