using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        public IList<IEDoc2File> SelectPageByfileSearchInfo(FileSearchInfo searchInfo, ref int totalCount)
        {
            throw new NotImplementedException();
        }

        public List<IEdoc2AllPersonFileFolder> GetAllPersonFolderMapper(int pageIndex, int pageLength, out int total)
        {
            throw new NotImplementedException();
        }
    }
}
