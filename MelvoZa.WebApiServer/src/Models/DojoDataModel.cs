namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// Items in the form of a Dojo data store: the field that identifies an item, the field that labels it, the items.
    /// </summary>
    public class DojoDataModel
    {
        public DojoDataModel(object items) : this("id", "name", items) { }

        public DojoDataModel(string identifier, string label, object items)
        {
            this.identifier = identifier;
            this.label = label;
            this.items = items;
        }

        public string identifier { get; set; }
        public string label { get; set; }
        public object items { get; set; }
    }
}
