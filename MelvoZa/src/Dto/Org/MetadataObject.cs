using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A named set of metadata: values (MetadataValue) or nested sets; as a value, the set itself.
    /// </summary>
    public class MetadataObject : Dictionary<string, IMetadataValue>, IMetadataValue
    {
        public object Value
        {
            get { return this; }
        }
    }

    /// <summary>
    /// A metadata entry: a value or a nested set.
    /// </summary>
    public interface IMetadataValue
    {
        object Value { get; }
    }
}
