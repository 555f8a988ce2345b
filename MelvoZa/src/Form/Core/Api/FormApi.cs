using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.MetaData;
using MelvoZa.Services;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Form.Core.Api
{
    /// <summary>
    /// The form engine of metadata: a metadata type is a form, and the values a folder or file holds for it are a
    /// record of that form. A record's data set is a JSON object of attribute id to value.
    /// </summary>
    public static class FormApi
    {
        private static IEDoc2Instance Instance
        {
            get
            {
                EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out IEDoc2Instance instance);
                return instance;
            }
        }

        /// <summary>
        /// The type with its attributes (and their values when fillMetaAttr); null when there is no such type.
        /// </summary>
        public static MetaTypeModel GetMetaType(string metaTypeId, string formVer, bool fillMetaAttr)
        {
            MetaTypeModel model = GetMetaTypeRecordData(metaTypeId, null, formVer);
            if (model != null && !fillMetaAttr)
            {
                model.MetaAttrList = new List<MetaAttrModel>();
            }
            return model;
        }

        /// <summary>
        /// The type with every attribute and its value in the record (empty when the record holds none); null when
        /// there is no such type.
        /// </summary>
        public static MetaTypeModel GetMetaTypeRecordData(string metaTypeId, string metaRecordId, string formVer = "", string token = "")
        {
            DmsMetaTypeDataEntity type = Instance.DataProviderManager.DmsMetaTypeDataProvider.SelectByPrimaryKeys(metaTypeId ?? string.Empty);
            if (type == null)
            {
                return null;
            }
            var values = string.IsNullOrEmpty(metaRecordId) ? new List<DmsMetaValueDataEntity>()
                : Instance.DataProviderManager.DmsMetaValueDataProvider.Query(v => v.RecordId == metaRecordId);
            return new MetaTypeModel
            {
                TypeId = type.TypeId,
                TypeName = type.TypeName,
                RecordId = metaRecordId,
                MetaAttrList = Attributes(metaTypeId).Select(a => new MetaAttrModel
                {
                    AttrId = a.AttrId.ToString(),
                    AttrName = a.AttrName,
                    AttrValue = values.FirstOrDefault(v => v.AttrId == a.AttrId)?.AttrValue ?? string.Empty,
                    ControlModel = new MetaControlModel
                    {
                        ControlType = MetaDataManagement.AttrTypes.FirstOrDefault(t => t.AttrTypeId == a.AttrType)?.AttrTypeAssembly,
                        Setting = Settings(a.AttrConfig)
                    }
                }).ToList()
            };
        }

        /// <summary>
        /// Saves the data set in the record (a new record when recordId is empty) and returns the record's id; an
        /// empty string when the type does not exist, the data set names an attribute the type lacks, a value is not
        /// of its attribute's kind, or a required attribute stays empty.
        /// </summary>
        public static string SaveMetaTypeRecordData(string dataset, string formId, string formVer, string recordId, string operate, string token)
        {
            var provider = Instance.DataProviderManager.DmsMetaValueDataProvider;
            List<DmsMetaAttrDataEntity> attrs = Attributes(formId);
            JObject data;
            try
            {
                data = JObject.Parse(dataset);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return string.Empty;
            }
            if (Instance.DataProviderManager.DmsMetaTypeDataProvider.SelectByPrimaryKeys(formId ?? string.Empty) == null)
            {
                return string.Empty;
            }
            var values = string.IsNullOrEmpty(recordId) ? new List<DmsMetaValueDataEntity>() : provider.Query(v => v.RecordId == recordId).ToList();
            var newValues = new Dictionary<int, string>();
            foreach (var property in data.Properties())
            {
                DmsMetaAttrDataEntity attr = attrs.FirstOrDefault(a => a.AttrId.ToString() == property.Name);
                string value = property.Value.Type == JTokenType.Null ? string.Empty : property.Value.ToString();
                if (attr == null || !IsOfKind(attr.AttrType, value))
                {
                    return string.Empty;
                }
                newValues[attr.AttrId] = value;
            }
            if (attrs.Any(a => a.AttrMandatory && string.IsNullOrEmpty(newValues.TryGetValue(a.AttrId, out string v) ? v : values.FirstOrDefault(x => x.AttrId == a.AttrId)?.AttrValue)))
            {
                return string.Empty;
            }
            recordId = string.IsNullOrEmpty(recordId) ? Guid.NewGuid().ToString() : recordId;
            foreach (var pair in newValues)
            {
                DmsMetaValueDataEntity value = values.FirstOrDefault(x => x.AttrId == pair.Key);
                if (value == null)
                {
                    provider.Insert(new DmsMetaValueDataEntity { TypeId = formId, RecordId = recordId, AttrId = pair.Key, AttrPath = pair.Key.ToString(), AttrValue = pair.Value });
                }
                else
                {
                    value.AttrValue = pair.Value;
                    provider.Update(value);
                }
            }
            return recordId;
        }

        public static bool DeleteMetaTypeRecordData(string metaTypeId, string metaRecordId, string formVer)
        {
            var provider = Instance.DataProviderManager.DmsMetaValueDataProvider;
            foreach (var value in provider.Query(v => v.RecordId == metaRecordId && v.TypeId == metaTypeId))
            {
                provider.Delete(value);
            }
            return true;
        }

        /// <summary>
        /// Deletes the form: the type with its attributes and records.
        /// </summary>
        public static bool DeleteForm(string metaTypeId, string isDeleteTable)
        {
            return Instance.MetaDataManagement.DeleteMetaType(string.Empty, metaTypeId) == 0;
        }

        private static List<DmsMetaAttrDataEntity> Attributes(string metaTypeId)
        {
            Instance.MetaDataManagement.GetAllMetaAttrByTypeId(string.Empty, metaTypeId, out List<IEDoc2MetaAttr> attrs);
            var ids = attrs.Select(a => a.AttrId).ToList();
            return Instance.DataProviderManager.DmsMetaAttrDataProvider.Query(a => ids.Contains(a.AttrId)).OrderBy(a => ids.IndexOf(a.AttrId)).ToList();
        }

        /// <summary>
        /// Whether the text is a value of the attribute kind: a number, a date, a boolean, a file or folder id.
        /// </summary>
        private static bool IsOfKind(string attrType, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            switch (attrType)
            {
                case MetaDataManagement.NumberAttrType:
                    return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
                case MetaDataManagement.DateAttrType:
                    return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
                case MetaDataManagement.BoolAttrType:
                    return bool.TryParse(value, out _) || value == "0" || value == "1";
                case MetaDataManagement.FileAttrType:
                case MetaDataManagement.FolderAttrType:
                    return value.Split(',').All(id => int.TryParse(id, out _));
                default:
                    return true;
            }
        }

        private static List<MetaControlSetting> Settings(string attrConfig)
        {
            try
            {
                return XDocument.Parse(attrConfig).Descendants("metaAttrConfigItem").Select(i => new MetaControlSetting
                {
                    id = (string)i.Element("metaAttrConfigItemLabel"),
                    value = (string)i.Element("metaAttrConfigItemText")
                }).ToList();
            }
            catch (System.Xml.XmlException)
            {
                return new List<MetaControlSetting>();
            }
        }
    }
}
