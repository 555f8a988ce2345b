using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A function as a menu entry.
    /// </summary>
    public class TopFunctionModel
    {
        public TopFunctionModel() { }

        public TopFunctionModel(FunctionInfo info)
        {
            this.id = info.ID;
            this.name = info.Name;
            this.url = info.Url;
            this.iconClass = info.IconClass;
        }

        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string iconClass { get; set; }
    }
}
