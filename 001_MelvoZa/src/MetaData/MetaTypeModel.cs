using System.Collections.Generic;

namespace MelvoZa.MetaData
{
    /// <summary>
    /// A metadata type with the attribute values of one record.
    /// </summary>
    public class MetaTypeModel
    {
        public string TypeId { get; set; }

        public List<MetaAttrModel> MetaAttrList { get; set; }
    }
}
