/*
 * Holds a folder plus its child items for a mobile document listing, with the child list created
 * only when first read.
 */
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    public class DocLibraryModel
    {
        private List<ItemModel> _itemsList;
        /// <summary>
        /// 当前文件夹详细信息
        /// </summary>
        public ItemModel CurrentFolder { get; set; }
        /// <summary>
        /// 当前文件夹中子文档详细信息
        /// </summary>
        public List<ItemModel> ItemsList
        {
            // Assigning null is allowed; the next read replaces it with a new empty list and keeps
            // it.
            get { return _itemsList ?? (_itemsList = new List<ItemModel>()); }
            set { _itemsList = value; }
        }
    }
}
