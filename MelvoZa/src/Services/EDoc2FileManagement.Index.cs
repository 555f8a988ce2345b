using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The files by the index state of their content.
    /// </summary>
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// A page (from 1) of the files whose content is in the index state, sorted by the file's property that
        /// sortField names (by file id when it names none).
        /// </summary>
        public int SelectPageByIndexState(int indexState, string sortField, bool sortDesc, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files)
        {
            List<IEDoc2File> all = FilesInContentState(indexState);
            var property = typeof(IEDoc2File).GetProperty(sortField ?? string.Empty) ?? typeof(IEDoc2File).GetProperty(nameof(IEDoc2File.FileId));
            all = (sortDesc ? all.OrderByDescending(f => property.GetValue(f)) : all.OrderBy(f => property.GetValue(f))).ToList();
            totalCount = all.Count;
            files = all.Skip((System.Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// At most maxCount files whose content is in the index state.
        /// </summary>
        public int GetIndexFileList(int indexState, int maxCount, ref List<IEDoc2File> files)
        {
            files = FilesInContentState(indexState).Take(maxCount).ToList();
            return (int)EDocErrorCode.Success;
        }

        private List<IEDoc2File> FilesInContentState(int indexState)
        {
            var files = new List<IEDoc2File>();
            foreach (int fileId in _instance.DataProviderManager.DmsIndexDataProvider.Query(e => e.ObjectType == SearchManagement.ContentObject && e.IndexState == indexState).Select(e => e.ObjectId))
            {
                _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
                if (file != null)
                {
                    files.Add(file);
                }
            }
            return files;
        }
    }
}
