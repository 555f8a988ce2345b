using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Reads the metadata that SetMetadata keeps as JSON: named sets of values, read back as MetadataObject.
    /// </summary>
    public partial class MetadataService
    {
        /// <summary>
        /// The metadata of the object; null when it has none.
        /// </summary>
        public MetadataInfo GetMetadata(string objectId, MetadataType metadataType)
        {
            int type = (int)metadataType;
            OrgMetadataModel model = OrgServiceMgr.DataProviderManager.OrgMetadataDataProvider.SelectFirstOrDefault(m => m.ObjectId == objectId && m.MetadataType == type);
            return model == null ? null : ToInfo(model);
        }

        /// <summary>
        /// The metadata of every object that has a value of the name in one of its sets.
        /// </summary>
        public List<MetadataInfo> GetMetadatas(string token, string name)
        {
            return OrgServiceMgr.DataProviderManager.OrgMetadataDataProvider.Query(m => m.Value.Contains("\"" + name + "\"")).Select(ToInfo)
                .Where(info => info.Value.Values.OfType<MetadataObject>().Any(set => set.ContainsKey(name))).ToList();
        }

        private static MetadataInfo ToInfo(OrgMetadataModel model)
        {
            return new MetadataInfo { ObjectId = model.ObjectId, Type = (MetadataType)model.MetadataType, Value = ToObject(JObject.Parse(model.Value ?? "{}")) };
        }

        private static MetadataObject ToObject(JObject json)
        {
            var result = new MetadataObject();
            foreach (JProperty property in json.Properties())
            {
                result[property.Name] = property.Value is JObject set ? ToObject(set) : new MetadataValue(((JValue)property.Value).Value);
            }
            return result;
        }
    }
}
