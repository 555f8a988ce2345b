using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// The chapters (of file versions) kept as favorites by the InWriter clients, as stored.
    /// </summary>
    public class InWriterFavoriteChapterManager
    {
        private readonly IEDoc2Instance instance;

        public InWriterFavoriteChapterManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The favorite chapter of that id; null when there is none.
        /// </summary>
        public IwFavoriteChapterDataEntity GetByChapterId(string chapterId)
        {
            return instance.DataProviderManager.IwFavoriteChapterDataProvider.SelectFirstOrDefault(c => c.ChapterId == chapterId);
        }
    }
}
