/*
 * One grid column as sent to the client: its field key, display name, width and formatter.
 */
namespace MelvoZa.WebApiServer.Models
{
    public class GridViewFieldModel
    {
        public string field { get; set; }
        public string name { get; set; }
        public string width { get; set; }
        public string formatter { get; set; }
    }
}
