using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The positions of the organisation.
    /// </summary>
    public interface IPositionService
    {
        /// <summary>
        /// The position with no parent.
        /// </summary>
        PositionInfo GetTopPosition();

        PositionInfo GetParentPositionByIdentityId(int identityId);
    }
}
