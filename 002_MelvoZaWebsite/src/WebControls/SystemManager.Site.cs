using System;
using System.Collections.Generic;
using MelvoZa.Common.Cache;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The members of SystemManager that its other parts use and that no part of the first commit defines.
    /// </summary>
    public partial class SystemManager
    {
        /// <summary>
        /// Stands in for the field of SystemManager.7.cs (not in the build yet): delete this one when that file joins.
        /// </summary>
        protected static readonly EDoc2CacheManager menuinfoCache = new EDoc2CacheManager("menuinfoCache", false);

        /// <summary>
        /// Stands in for the member of SystemManager.2.cs (not in the build yet): delete this one when that file joins.
        /// </summary>
        protected List<ITemplateInfo> GetSysAllTemplate()
        {
            throw new NotImplementedException();
        }
    }
}
