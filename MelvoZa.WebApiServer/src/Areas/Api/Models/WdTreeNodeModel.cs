/*
 * Describes one node of a client-side tree, with id, shown text, a value of any type, check and
 * expand flags, and ChildNodes nesting nodes of the same type.
 */
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Areas.Api.Models
{
    public class WdTreeNodeModel
    {
        public string id { get; set; }
        public string text { get; set; }
        public object value { get; set; }
        public bool showcheck { get; set; }
        public bool complete { get; set; }
        public bool isexpand { get; set; }
        public int checkstate { get; set; }
        public bool hasChildren { get; set; }
        public string classes { get; set; }

        public List<WdTreeNodeModel> ChildNodes { get; set; }
    }
}
