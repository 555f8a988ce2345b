using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A named set of metadata: values (MetadataValue) or nested sets.
    /// </summary>
    public class MetadataObject : Dictionary<string, object>
    {
    }
}
