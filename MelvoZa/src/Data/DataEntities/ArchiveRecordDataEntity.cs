using MelvoZa.Log;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The log archives (table ArchiveRecord).
    /// </summary>
    public class ArchiveRecordDataEntity : ArchiveRecordModel
    {
    }
}
