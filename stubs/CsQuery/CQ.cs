// Stand-in for the CsQuery package: CQ documents and elements (the calls the preview makes), on HtmlAgilityPack.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using HtmlAgilityPack;

namespace CsQuery
{
    public enum DomRenderingOptions
    {
        None = 0,
        RemoveComments = 1
    }

    /// <summary>
    /// How a rendered document encodes its text: not at all (the only encoding the preview sets).
    /// </summary>
    public static class HtmlEncoders
    {
        public static readonly object None = new object();
    }

    public static class OutputFormatters
    {
        public static readonly object HtmlEncodingNone = new object();
    }

    /// <summary>
    /// The rendering settings (rendering keeps the text as the document holds it).
    /// </summary>
    public static class Config
    {
        public static object HtmlEncoder { get; set; }

        public static object OutputFormatter { get; set; }
    }

    /// <summary>
    /// A document, or elements of one.
    /// </summary>
    public class CQ
    {
        private readonly HtmlDocument document;
        private readonly List<HtmlNode> nodes;

        private CQ(HtmlDocument document, IEnumerable<HtmlNode> nodes)
        {
            this.document = document;
            this.nodes = nodes.ToList();
        }

        public static CQ CreateDocument(Stream stream, Encoding encoding)
        {
            var document = new HtmlDocument();
            document.Load(stream, encoding);
            return new CQ(document, new[] { document.DocumentNode });
        }

        public static CQ CreateDocument(string html)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);
            return new CQ(document, new[] { document.DocumentNode });
        }

        public static CQ CreateFromFile(string path)
        {
            var document = new HtmlDocument();
            document.Load(path);
            return new CQ(document, new[] { document.DocumentNode });
        }

        public DomDocument Document
        {
            get { return new DomDocument(document.DocumentNode); }
        }

        public string Attr(string name)
        {
            return nodes.Count == 0 ? null : nodes[0].GetAttributeValue(name, null);
        }

        public CQ Attr(string name, string value)
        {
            nodes.ForEach(n => n.SetAttributeValue(name, value));
            return this;
        }

        /// <summary>
        /// Adds the HTML as the last content of each element.
        /// </summary>
        public CQ Append(string html)
        {
            foreach (HtmlNode node in nodes)
            {
                foreach (HtmlNode child in HtmlNode.CreateNode("<div>" + html + "</div>").ChildNodes.ToList())
                {
                    node.AppendChild(child);
                }
            }
            return this;
        }

        public string Render(DomRenderingOptions options)
        {
            if (options == DomRenderingOptions.RemoveComments)
            {
                foreach (HtmlNode comment in document.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Comment).ToList())
                {
                    comment.Remove();
                }
            }
            return document.DocumentNode.OuterHtml;
        }

        internal static CQ Of(HtmlNode node)
        {
            return new CQ(node.OwnerDocument, new[] { node });
        }
    }

    /// <summary>
    /// A document node or an element, searched from.
    /// </summary>
    public class DomDocument
    {
        private readonly HtmlNode node;

        internal DomDocument(HtmlNode node)
        {
            this.node = node;
        }

        public DomElement GetElementById(string id)
        {
            HtmlNode found = node.OwnerDocument.GetElementbyId(id);
            return found == null ? null : new DomElement(found);
        }

        public DomElement[] GetElementsByTagName(string name)
        {
            return node.Descendants(name).Select(n => new DomElement(n)).ToArray();
        }
    }

    public class DomElement
    {
        private readonly HtmlNode node;

        internal DomElement(HtmlNode node)
        {
            this.node = node;
        }

        /// <summary>
        /// Its own elements, searched from.
        /// </summary>
        public DomDocument Document
        {
            get { return new DomDocument(node); }
        }

        public string Value
        {
            get { return node.GetAttributeValue("value", null); }
            set { node.SetAttributeValue("value", value); }
        }

        public string InnerHTML
        {
            get { return node.InnerHtml; }
        }

        public bool HasClass(string name)
        {
            return node.HasClass(name);
        }

        public void Remove()
        {
            node.Remove();
        }

        public CQ Cq()
        {
            return CQ.Of(node);
        }
    }
}
