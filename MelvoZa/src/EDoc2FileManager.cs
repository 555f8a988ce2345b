using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa
{
    /// <summary>
    /// Files of a folder as the publication pages list them.
    /// </summary>
    public class EDoc2FileManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FileManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The files (not deleted) directly in the folder, newest first.
        /// </summary>
        public int GetNewFileList(int folderId, out List<IEDoc2FileSimple> fileList)
        {
            fileList = instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == folderId && !f.IsDeleted)
                .OrderByDescending(f => f.FileId).Select(f => new IEDoc2FileSimple { FileId = f.FileId, FileName = f.FileName }).ToList();
            return 0;
        }
    }
}
