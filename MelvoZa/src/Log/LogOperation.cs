using MelvoZa.Data.DataEntities;

namespace MelvoZa.Log
{
    /// <summary>
    /// An operation log entry built outside the database (from the log index), with the fields of the table's entry.
    /// </summary>
    public class LogOperation : LogOperationDataEntity
    {
    }
}
