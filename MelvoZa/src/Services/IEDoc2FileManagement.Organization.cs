using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The files of a user and the personal folders, as the organisation administration lists them.
    /// </summary>
    public partial interface IEDoc2FileManagement
    {
        IList<IEDoc2File> SelectPageByfileSearchInfo(FileSearchInfo searchInfo, ref int totalCount);

        List<IEdoc2AllPersonFileFolder> GetAllPersonFolderMapper(int pageIndex, int pageLength, out int total);
    }
}
