/*
 * Action result that returns a created grid view as both the plain and the strong model.
 */
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.Models
{
    public class GridViewCreateResult : ActionResultModel
    {
        public GridViewModel gridViewModel { get; set; }
        public GridViewStrongModel gridViewStrongModel { get; set; }
    }
}
