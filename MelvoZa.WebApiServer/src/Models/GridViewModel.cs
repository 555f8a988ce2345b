/*
 * Carries a saved grid view's id, name, share and default flags, page size and sort settings
 * between GridViewInfo and the web API. Values come in through the constructor and go back out
 * through MapGridViewInfo.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class GridViewModel
    {
        public GridViewModel()
        {

        }

        public GridViewModel(GridViewInfo gridViewInfo)
        {
            id = gridViewInfo.ID;
            name = gridViewInfo.Name;
            isShare = gridViewInfo.IsShare;
            isDefault = gridViewInfo.IsDefault;
            pageSize = gridViewInfo.PageSize;
            sortBy = gridViewInfo.SortBy;
            sortDirection = gridViewInfo.SortDirection;
        }

        public int id { get; set; }
        public string name { get; set; }
        public bool isShare { get; set; }
        public bool isDefault { get; set; }
        public int pageSize { get; set; }
        public string sortBy { get; set; }
        public SortDirection sortDirection { get; set; }

        /// <summary>
        /// Builds a new GridViewInfo from the current values and leaves Fields untouched. The
        /// method is virtual so that subclasses call it first and then add their own field list.
        /// </summary>
        public virtual GridViewInfo MapGridViewInfo()
        {
            return new GridViewInfo
                {
                    ID = id,
                    IsDefault = isDefault,
                    IsShare = isShare,
                    Name = name,
                    PageSize = pageSize,
                    SortBy = sortBy,
                    SortDirection = sortDirection
                };
        }
    }
}
