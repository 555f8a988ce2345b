namespace MelvoZa
{
    public partial class EDoc2Managers
    {
        private InWriterFavoriteChapterManager inWriterFavoriteChapterManager;

        public InWriterFavoriteChapterManager InWriterFavoriteChapterManager
        {
            get { return inWriterFavoriteChapterManager ?? (inWriterFavoriteChapterManager = new InWriterFavoriteChapterManager(instance)); }
        }
    }
}
