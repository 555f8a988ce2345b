/*
 * Groups a current folder with its share records and child items for mobile views; both lists are
 * created empty on first read.
 */
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    public class ShareManageModel
    {
        private List<ShareInfoModel> shareInfoList;
        private List<ItemModel> itemsList;
        /// <summary>
        /// 当前文件夹详细信息
        /// </summary>
        public ItemModel CurrentFolder { get; set; }
        /// <summary>
        /// 分享详细信息
        /// </summary>
        public List<ShareInfoModel> ShareInfoList
        {
            // A null list is swapped for a new one on read, so later reads return that same
            // instance.
            get { return shareInfoList ?? (shareInfoList = new List<ShareInfoModel>()); }
            set { shareInfoList = value; }
        }
        /// <summary>
        /// 当前文件夹中子文档详细信息
        /// </summary>
        public List<ItemModel> ItemsList
        {
            get { return itemsList ?? (itemsList = new List<ItemModel>()); }
            set { itemsList = value; }
        }
    }
}
