/*
 * Carries one user's position for the web API under lower-case property names, and can be filled
 * from either of two org DTOs. Neither constructor sets deptId, so it stays null unless assigned
 * afterwards.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class UserPositionModel
    {
        public UserPositionModel()
        {

        }
        public UserPositionModel(UserPositionInfo info)
        {
            userId = info.UserId;
            positionId=info.PositionId;
            positionName = info.PositionName;
            main = info.Main;
        }
        public string userId { get; set; }
        public string positionId { get; set; }
        public string positionName { get; set; }
        public string deptId { get; set; }
        public bool main { get; set; }

        public UserPositionModel(LogoffUserPositionInfo info)
        {
            userId = info.UserId;
            // The logoff DTO spells its id field PostionId and names the position Name.
            positionId = info.PostionId;
            positionName = info.Name;
            main = info.Main;
        }
    }
}
