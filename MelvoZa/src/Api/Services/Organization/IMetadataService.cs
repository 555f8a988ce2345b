using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Extra named values kept on organisation objects.
    /// </summary>
    public partial interface IMetadataService
    {
        void SetMetadata(string operatorId, string objectId, MetadataType metadataType, string name, MetadataObject metadata);

        /// <summary>
        /// Keeps the object's customised attributes (JSON) in place of those it had.
        /// </summary>
        void SetMetadata(string operatorId, string objectId, MetadataType metadataType, string json);
    }
}
