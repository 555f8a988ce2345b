/*
 * Grid view model whose fields are full column models. Field names from GridViewInfo are resolved
 * against the shared UserViewModels list, and MapGridViewInfo reduces them back to names.
 */
using MelvoZa.Dto.Org;
using static MelvoZa.WebApiServer.Common.WebUtilities;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.WebApiServer.Models
{
    public class GridViewStrongModel : GridViewModel
    {
        public GridViewStrongModel()
        {

        }

        public GridViewStrongModel(GridViewInfo gridViewInfo)
        {
            base.id = gridViewInfo.ID;
            base.name = gridViewInfo.Name;
            base.isShare = gridViewInfo.IsShare;
            base.isDefault = gridViewInfo.IsDefault;
            base.pageSize = gridViewInfo.PageSize;
            base.sortBy = gridViewInfo.SortBy;
            base.sortDirection = gridViewInfo.SortDirection;

            if (gridViewInfo.Fields != null)
                this.fields = gridViewInfo.Fields.Select(field => (GridViewFieldModel)UserViewModels.Find(x => x.field == field)).Where(x => x != null).ToList();
        }

        public List<GridViewFieldModel> fields { get; set; }

        public override GridViewInfo MapGridViewInfo()
        {
            var result = base.MapGridViewInfo();

            // When fields is null, no field list is written into the result.
            if (fields != null) {
                result.Fields = new List<string>();
                foreach (var field in fields) {
                    result.Fields.Add(field.field);
                }
            }

            return result;
        }
    }
}
