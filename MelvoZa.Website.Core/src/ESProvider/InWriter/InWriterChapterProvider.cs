using System.Linq;
using MelvoZa.ESProvider.Dto;
using MelvoZa.Package.ElasticSearch;

namespace MelvoZa.ESProvider.InWriter
{
    /// <summary>
    /// The chapters of file versions kept in the search index "iwfilechapter".
    /// </summary>
    public static class InWriterChapterProvider
    {
        private const string Index = "iwfilechapter";

        /// <summary>
        /// The chapter of that id; null when none is kept.
        /// </summary>
        public static IwFileChapterDto GetByChapterId(string chapterId)
        {
            string query = "chapterid:\"" + (chapterId ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            return ESClientProvider.GetESSearchClient().SearchByQueryString<IwFileChapterDto>(Index, query, 0, 1, out long total).FirstOrDefault();
        }
    }
}
