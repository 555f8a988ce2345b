using System.Collections;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A list in the form of a dojo data store: the item field that identifies an item, the one that labels it,
    /// and the items.
    /// </summary>
    public class DojoDataModel
    {
        public DojoDataModel(IEnumerable items) : this("id", "name", items)
        {
        }

        public DojoDataModel(string identifier, string label, IEnumerable items)
        {
            this.identifier = identifier;
            this.label = label;
            this.items = items;
        }

        public string identifier { get; set; }

        public string label { get; set; }

        public IEnumerable items { get; set; }
    }
}
