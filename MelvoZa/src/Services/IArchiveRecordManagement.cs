using System.Collections.Generic;
using MelvoZa.Log;

namespace MelvoZa.Services
{
    /// <summary>
    /// The records of the log archives.
    /// </summary>
    public interface IArchiveRecordManagement
    {
        int GetArchiveRecordList(string fileName, int pageIndex, int pageSize, out int total, out List<ArchiveRecordModel> list);

        int Insert(string token, ArchiveRecordModel model);
    }
}
