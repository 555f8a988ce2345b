using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A saved column view of the user lists: its columns, page size and sort.
    /// </summary>
    public class GridViewInfo
    {
        public int ID { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public bool IsShare { get; set; }
        public bool IsDefault { get; set; }
        public int PageSize { get; set; }
        public string SortBy { get; set; }
        public SortDirection SortDirection { get; set; }
        public List<string> Fields { get; set; }
    }
}
