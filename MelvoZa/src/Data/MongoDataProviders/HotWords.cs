namespace MelvoZa.Data.MongoDataProviders
{
    /// <summary>
    /// A word a user searched for, and how often (search index "hotword").
    /// </summary>
    public class HotWords
    {
        public string keyWord { get; set; }

        public int userId { get; set; }

        public int searchCount { get; set; }
    }

    /// <summary>
    /// What the search suggestions read of a file or folder in the search index.
    /// </summary>
    public class DocSuggest
    {
        public string filename_suggest { get; set; }

        public string fileTag { get; set; }

        public string folderName { get; set; }
    }
}
