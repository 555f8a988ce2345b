using MelvoZa.Search;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The index states of files, file contents and folders (table DmsIndex).
    /// </summary>
    public class DmsIndexDataEntity : EDoc2IndexInfo
    {
    }
}
