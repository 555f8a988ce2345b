using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A category with its function tree, as the functions are exported.
    /// </summary>
    public class ExportFunctionModel : FunctionDataModel
    {
        public ExportFunctionModel(FunctionInfo info) : base(info) { }
    }
}
