namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One page of a list: the items of the page and the size of the whole list.
    /// </summary>
    public class PageResult<T>
    {
        public T Info { get; set; }

        /// <summary>
        /// The number of items in the whole list.
        /// </summary>
        public int Total { get; set; }

        public int PageSize { get; set; }

        public int PageCount { get; set; }
    }
}
