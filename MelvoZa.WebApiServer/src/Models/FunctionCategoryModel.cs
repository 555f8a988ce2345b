using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using static MelvoZa.WebApiServer.Common.WebUtilities;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A category of functions with its functions, as the function permission page shows it.
    /// </summary>
    public class FunctionCategoryModel
    {
        public FunctionCategoryModel(FunctionInfo info)
        {
            this.id = info.ID;
            this.name = info.Name;
            this.sort = info.Sort;
            this.functions = FunctionService.GetChildren(info.ID).Select(x => new TopFunctionModel(x)).ToList();
        }

        public string id { get; set; }
        public string name { get; set; }
        public int sort { get; set; }
        public List<TopFunctionModel> functions { get; set; }
    }
}
