using MelvoZa.Data.DataEntities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Extra named values kept on organisation objects.
    /// </summary>
    public partial class MetadataService : EDoc2ServiceBase, IMetadataService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public MetadataService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        /// <summary>
        /// Keeps the named set among the object's attributes, in place of the set of that name it had.
        /// </summary>
        public void SetMetadata(string operatorId, string objectId, MetadataType metadataType, string name, MetadataObject metadata)
        {
            JObject attributes = GetAttributes(objectId, metadataType);
            attributes[name] = ToJson(metadata);
            SetMetadata(operatorId, objectId, metadataType, attributes.ToString(Formatting.None));
        }

        /// <summary>
        /// The object's attributes: each named set an object of its values.
        /// </summary>
        internal JObject GetAttributes(string objectId, MetadataType metadataType)
        {
            int type = (int)metadataType;
            OrgMetadataModel model = OrgServiceMgr.DataProviderManager.OrgMetadataDataProvider.SelectFirstOrDefault(m => m.ObjectId == objectId && m.MetadataType == type);
            return string.IsNullOrEmpty(model?.Value) ? new JObject() : JObject.Parse(model.Value);
        }

        private static JObject ToJson(MetadataObject metadata)
        {
            var json = new JObject();
            foreach (var item in metadata)
            {
                json[item.Key] = item.Value is MetadataObject set ? ToJson(set) : new JValue(((MetadataValue)item.Value).Value);
            }
            return json;
        }

        public void SetMetadata(string operatorId, string objectId, MetadataType metadataType, string json)
        {
            int type = (int)metadataType;
            var provider = OrgServiceMgr.DataProviderManager.OrgMetadataDataProvider;
            OrgMetadataModel model = provider.SelectFirstOrDefault(m => m.ObjectId == objectId && m.MetadataType == type);
            if (model == null)
            {
                provider.Insert(new OrgMetadataModel { ObjectId = objectId, MetadataType = type, Value = json });
                return;
            }
            model.Value = json;
            provider.Update(model);
        }
    }
}
