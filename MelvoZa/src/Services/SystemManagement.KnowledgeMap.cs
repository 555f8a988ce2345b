using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Favor;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Services
{
    /// <summary>
    /// The knowledge map: its nodes (table DmsMapNode) and the members' permissions on them (DmsMapNodeMember,
    /// MnmMemberType 1 for a user); and a favorite or a category of favorites by its id.
    /// </summary>
    public partial class SystemManagement
    {
        /// <summary>
        /// The nodes under the parent (0: the top ones), each with the token's user's permission on it (-1 where the
        /// node names no member); with mnPermission, only those that name no member or give the user those bits.
        /// </summary>
        public int GetMapChildNodes(string token, int mnParentId, int mnPermission, out List<IMapNodeEntity> nodes)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            nodes = new List<IMapNodeEntity>();
            foreach (DmsMapNodeDataEntity node in _instance.DataProviderManager.DmsMapNodeDataProvider.Query(n => n.MnParentId == mnParentId))
            {
                var members = _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Query(m => m.MnId == node.MnId);
                int permission = members.Count == 0 ? -1 : members.Where(m => m.MnmMemberType == 1 && m.MnmMemberId == userId).Select(m => m.MnmPermission).DefaultIfEmpty(0).Aggregate((a, p) => a | p);
                if (mnPermission == 0 || permission == -1 || (permission & mnPermission) == mnPermission)
                {
                    nodes.Add(new IMapNodeEntity { MnId = node.MnId, MnName = node.MnName, MnType = node.MnType, MnData = node.MnData, MnParentId = node.MnParentId, UserId = node.UserId, MnmPermission = permission });
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a node under the parent (0 at the top); InvalidArgument for an empty name or a parent that is no node.
        /// </summary>
        public int AddMapNode(string token, string mnName, string mnData, int mnType, int mnParentId, out int mnId)
        {
            mnId = 0;
            if (string.IsNullOrWhiteSpace(mnName) || (mnParentId != 0 && _instance.DataProviderManager.DmsMapNodeDataProvider.SelectByPrimaryKeys(mnParentId) == null))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            mnId = (int)_instance.DataProviderManager.DmsMapNodeDataProvider.Insert(new DmsMapNodeDataEntity { MnName = mnName, MnData = mnData, MnType = mnType, MnParentId = mnParentId, UserId = userId });
            return (int)EDocErrorCode.Success;
        }

        public int ChangeMapNode(string token, string mnName, string mnData, int mnType, int mnParentId, int mnId)
        {
            DmsMapNodeDataEntity node = _instance.DataProviderManager.DmsMapNodeDataProvider.SelectByPrimaryKeys(mnId);
            if (node == null || string.IsNullOrWhiteSpace(mnName))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            node.MnName = mnName;
            node.MnData = mnData;
            node.MnType = mnType;
            node.MnParentId = mnParentId;
            _instance.DataProviderManager.DmsMapNodeDataProvider.Update(node);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the node with the nodes under it and their members' permissions.
        /// </summary>
        public int DeleteMapNode(string token, int mnId)
        {
            if (_instance.DataProviderManager.DmsMapNodeDataProvider.DeleteByPrimaryKeys(mnId) == 0)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            foreach (DmsMapNodeMemberDataEntity member in _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Query(m => m.MnId == mnId))
            {
                _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Delete(member);
            }
            foreach (DmsMapNodeDataEntity child in _instance.DataProviderManager.DmsMapNodeDataProvider.Query(n => n.MnParentId == mnId))
            {
                DeleteMapNode(token, child.MnId);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetMapNodeMemberByMnId(string token, int mnId, out List<IMapNodeMemberEntity> members)
        {
            members = _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Query(m => m.MnId == mnId).Cast<IMapNodeMemberEntity>().ToList();
            return (int)EDocErrorCode.Success;
        }

        public int AddMapNodeMember(string token, int mnId, int mnmMemberId, int mnmMemberType, int mnmPermission)
        {
            if (_instance.DataProviderManager.DmsMapNodeDataProvider.SelectByPrimaryKeys(mnId) == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Insert(new DmsMapNodeMemberDataEntity { MnId = mnId, MnmMemberId = mnmMemberId, MnmMemberType = mnmMemberType, MnmPermission = mnmPermission });
            return (int)EDocErrorCode.Success;
        }

        public int ChangeMapNodeMember(string token, int mnId, int mnmMemberId, int mnmMemberType, int mnmPermission, int mnmId)
        {
            DmsMapNodeMemberDataEntity member = _instance.DataProviderManager.DmsMapNodeMemberDataProvider.SelectByPrimaryKeys(mnmId);
            if (member == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            member.MnId = mnId;
            member.MnmMemberId = mnmMemberId;
            member.MnmMemberType = mnmMemberType;
            member.MnmPermission = mnmPermission;
            _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Update(member);
            return (int)EDocErrorCode.Success;
        }

        public int DeleteMapNodeMember(string token, int mnmId)
        {
            return _instance.DataProviderManager.DmsMapNodeMemberDataProvider.DeleteByPrimaryKeys(mnmId) == 1 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.InvalidArgument;
        }

        /// <summary>
        /// Hands the permissions on the nodes of one user (assignedUserId) over to another (assignUserId).
        /// </summary>
        public int AssignKMapNode(string token, int assignedUserId, int assignUserId)
        {
            foreach (DmsMapNodeMemberDataEntity member in _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Query(m => m.MnmMemberType == 1 && m.MnmMemberId == assignedUserId))
            {
                member.MnmMemberId = assignUserId;
                _instance.DataProviderManager.DmsMapNodeMemberDataProvider.Update(member);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One of the token's user's favorites; InvalidArgument when it is not one.
        /// </summary>
        public int GetFavoriteById(string token, int fvId, out IFavoriteEntity favorite)
        {
            int userId = FavoriteUserId(token);
            favorite = _instance.DataProviderManager.DmsFavoriteDataProvider.SelectFirstOrDefault(f => f.FvId == fvId && f.UserId == userId);
            return favorite == null ? (int)EDocErrorCode.InvalidArgument : (int)EDocErrorCode.Success;
        }

        public int GetFavoriteClassifyById(string token, int fsId, out IFavoriteClassifyEntity classify)
        {
            int userId = FavoriteUserId(token);
            classify = _instance.DataProviderManager.DmsFavoriteClassifyDataProvider.SelectFirstOrDefault(c => c.FsId == fsId && c.UserId == userId);
            return classify == null ? (int)EDocErrorCode.InvalidArgument : (int)EDocErrorCode.Success;
        }
    }
}
