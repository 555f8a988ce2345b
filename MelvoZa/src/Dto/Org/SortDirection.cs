using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The direction a list is sorted in.
    /// </summary>
    public enum SortDirection
    {
        Asc = 0,
        Desc = 1
    }
}
