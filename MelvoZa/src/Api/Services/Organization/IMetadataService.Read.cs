using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    public partial interface IMetadataService
    {
        MetadataInfo GetMetadata(string objectId, MetadataType metadataType);

        List<MetadataInfo> GetMetadatas(string token, string name);
    }
}
