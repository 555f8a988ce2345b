using System;
using System.Collections.Generic;

namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// The document permission sets.
    /// </summary>
    public class PermCategoryManager
    {
        private readonly IEDoc2Instance instance;

        public PermCategoryManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public int GetPermCategoryList(int type, string language, out List<PermCategory> permCategories)
        {
            throw new NotImplementedException();
        }
    }
}
