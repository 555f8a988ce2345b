using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The positions of the organisation and the users who hold them.
    /// </summary>
    public interface IPositionService
    {
        /// <summary>
        /// The position with no parent.
        /// </summary>
        PositionInfo GetTopPosition();

        PositionInfo GetParentPositionByIdentityId(int identityId);

        PositionInfo GetPositionById(string positionId);

        PositionInfo GetPositionByIdentityId(int identityId);

        /// <summary>
        /// The positions right below the parent, in their order.
        /// </summary>
        List<PositionInfo> GetChildPositions(string parentId);

        List<PositionInfo> GetChildPositions(string parentId, string token);

        List<PositionInfo> SearchByName(string name);

        List<PositionInfo> SearchByName(string name, int count);

        /// <summary>
        /// Makes a position below the position info.ParentId names, in that position's department.
        /// </summary>
        PositionInfo Create(string operatorId, PositionCreateInfo info);

        void ChangeInfo(string positionId, string name, string code, string remark, int level);

        void Move(string positionId, string newParentId);

        void Delete(string positionId);

        /// <summary>
        /// The positions the user holds: its main position and the others.
        /// </summary>
        List<PositionInfo> GetPositionsOfUser(string userId);

        /// <summary>
        /// The ids of the users who hold the position.
        /// </summary>
        List<string> GetUserIdsInPosition(string positionId);

        void AddUsersToPosition(string positionId, IEnumerable<string> userIds);

        void RemoveUserFromPosition(string positionId, string userId);

        PositionInfo GetPositionByCode(string code);

        void ChangePositionInfo(string operatorId, PositionChangeInfo info);

        void AddUsersToPosition(string operatorId, List<UserPositionInfo> userPositions);

        void RemoveUserFromPosition(string operatorId, string positionId, string[] userIds);

        List<PositionInfo> GetLeaderPositions(string positionId);

        void AddLeaderPosition(string operatorId, string positionId, string leaderPositionId);

        void RemoveLeaderPosition(string operatorId, string positionId, string leaderPositionId);

        void RemoveAllLeaderPosition(string operatorId, string positionId);

        List<PositionImportInfo> ExportPositions(string positionId);

        void DeletePositionById(string operatorId, string positionId);

        void MoveUp(string operatorId, string positionId);

        void MoveDown(string operatorId, string positionId);

        /// <summary>
        /// The position with the code, with the name of its department.
        /// </summary>
        PositionInfo GetPositionExtByCode(string code);

        /// <summary>
        /// The positions the user holds, the main one marked.
        /// </summary>
        List<UserPositionInfo> GetUserPositionsOfUser(string userId);

        /// <summary>
        /// Makes or changes (by code) the positions of the sheet, each row on its own.
        /// </summary>
        IList<PositionImportInfo> ImportPositions(string operatorId, IList<PositionImportInfo> positions);

        IList<UserPositionInfo> GetPositionsOfLogoffUser(string userId);

        bool IsUserInPosition(string positionId, List<string> userIds, out List<string> errorUserIds);

        void ChangeUserPosition(string operatorId, string positionId, string changePositionId, List<string> userIds);
    }
}
