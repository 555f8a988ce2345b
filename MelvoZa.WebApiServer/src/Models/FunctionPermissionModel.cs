using MelvoZa.Dto.Org;
using static MelvoZa.WebApiServer.Common.WebUtilities;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A function with the right a member holds on it.
    /// </summary>
    public class FunctionPermissionModel
    {
        public FunctionPermissionModel(FunctionInfo info, FunctionPermission permValue)
        {
            this.id = info.ID;
            this.name = info.Name;
            this.parentId = info.ParentId;
            this.parentName = FunctionService.GetFunctionInfoById(info.ParentId)?.Name;
            this.permValue = permValue;
        }

        public string id { get; set; }
        public string name { get; set; }
        public string parentId { get; set; }
        public string parentName { get; set; }
        public FunctionPermission permValue { get; set; }
    }
}
