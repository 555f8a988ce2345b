namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// The answer of an administration action: its result, message and data.
    /// </summary>
    public class ActionResultModel
    {
        public ActionResultType result { get; set; }

        public string message { get; set; }

        public object data { get; set; }
    }
}
