using System.Collections.Generic;
using MelvoZa.Favor;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Services
{
    /// <summary>
    /// The knowledge map's nodes and their members, and a favorite or category by its id.
    /// </summary>
    public partial interface ISystemManagement
    {
        int GetMapChildNodes(string token, int mnParentId, int mnPermission, out List<IMapNodeEntity> nodes);

        int AddMapNode(string token, string mnName, string mnData, int mnType, int mnParentId, out int mnId);

        int ChangeMapNode(string token, string mnName, string mnData, int mnType, int mnParentId, int mnId);

        int DeleteMapNode(string token, int mnId);

        int GetMapNodeMemberByMnId(string token, int mnId, out List<IMapNodeMemberEntity> members);

        int AddMapNodeMember(string token, int mnId, int mnmMemberId, int mnmMemberType, int mnmPermission);

        int ChangeMapNodeMember(string token, int mnId, int mnmMemberId, int mnmMemberType, int mnmPermission, int mnmId);

        int DeleteMapNodeMember(string token, int mnmId);

        int AssignKMapNode(string token, int assignedUserId, int assignUserId);

        int GetFavoriteById(string token, int fvId, out IFavoriteEntity favorite);

        int GetFavoriteClassifyById(string token, int fsId, out IFavoriteClassifyEntity classify);
    }
}
