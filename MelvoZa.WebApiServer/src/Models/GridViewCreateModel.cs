/*
 * Grid view model that also carries the view's field names as plain strings. It copies them from
 * GridViewInfo and writes them back when mapped.
 */
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class GridViewCreateModel : GridViewModel
    {
        public GridViewCreateModel()
        {

        }

        public GridViewCreateModel(GridViewInfo gridViewInfo) : base(gridViewInfo)
        {
            fields = gridViewInfo.Fields;
        }

        public List<string> fields { get; set; }

        public override GridViewInfo MapGridViewInfo()
        {
            var result = base.MapGridViewInfo();
            result.Fields = fields;
            return result;
        }
    }
}
