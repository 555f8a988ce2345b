namespace MelvoZa.Form.Core.Api.Model
{
    /// <summary>
    /// An attribute of a metadata record and its value.
    /// </summary>
    public class MetaAttrModel
    {
        public string AttrId { get; set; }

        public string AttrName { get; set; }

        public string AttrValue { get; set; }

        public MetaControlModel ControlModel { get; set; }
    }
}
