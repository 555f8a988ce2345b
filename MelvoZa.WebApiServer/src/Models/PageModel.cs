/*
 * A page entry for the client: its id, name, URL and icon class.
 */
namespace MelvoZa.WebApiServer.Models
{
    public class PageModel
    {
        public string id { get; set; } 
        public string name { get; set; }
        public string url { get; set; }
        public string iconClass { get; set; }
    }
}
