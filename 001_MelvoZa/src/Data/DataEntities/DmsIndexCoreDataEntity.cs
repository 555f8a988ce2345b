using MelvoZa.Search;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The index stores of the search sites (table DmsIndexCore).
    /// </summary>
    public class DmsIndexCoreDataEntity : IEDoc2IndexCore
    {
    }
}
