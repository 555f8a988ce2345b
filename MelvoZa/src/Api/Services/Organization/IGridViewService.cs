using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The saved column views of the user lists.
    /// </summary>
    public interface IGridViewService
    {
        /// <summary>
        /// The user's default view, else the user's first or a shared one, else the view of all the columns.
        /// </summary>
        GridViewInfo GetFirstOrDefaultGridView(string userId);
    }
}
