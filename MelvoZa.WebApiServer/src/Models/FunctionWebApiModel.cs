namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A function as the function permission page sends it to be saved.
    /// </summary>
    public class FunctionWebApiModel
    {
        public string id { get; set; }
        public string parentId { get; set; }
        public string name { get; set; }
        public string command { get; set; }
        public string iconClass { get; set; }
        public string functionUrl { get; set; }
        public bool target { get; set; }
        public string func_name_cn { get; set; }
        public string func_name_tw { get; set; }
        public string func_name_ja { get; set; }
        public string func_name_en { get; set; }
    }
}
