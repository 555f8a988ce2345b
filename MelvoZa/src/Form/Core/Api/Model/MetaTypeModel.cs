using System.Collections.Generic;

namespace MelvoZa.Form.Core.Api.Model
{
    /// <summary>
    /// A metadata type with the attribute values of one record.
    /// </summary>
    public class MetaTypeModel
    {
        public string TypeId { get; set; }

        public string TypeName { get; set; }

        public string RecordId { get; set; }

        public List<MetaAttrModel> MetaAttrList { get; set; }
    }
}
