using MelvoZa.Data.DataEntities;
using System;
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

        public void SetMetadata(string operatorId, string objectId, MetadataType metadataType, string name, MetadataObject metadata)
        {
            throw new NotImplementedException();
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
