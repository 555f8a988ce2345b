/*
 * Search response for mobile clients: a total count, page index, status code and message, plus the
 * matched files or folders.
 */
using System.Collections.Generic;
namespace MelvoZa.Website.Core.Model.MobileModels
{
    public class SearchJsonResult
    {
        private List<ItemModel> itemsList;

        /// <summary>
        /// 集合总数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// 当前文件所有子文件
        /// </summary>
        public List<object> DocumentList { get; set; }

        public int ResultCode { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 检索出来的文件或文件夹集合
        /// </summary>
        public List<ItemModel> ItemsList 
        {
            // Reading ItemsList never yields null: an unset or null-assigned list is replaced by a
            // new empty one and kept in the field.
            get { return itemsList ?? (itemsList = new List<ItemModel>()); }
            set { itemsList = value; }
        }
    }
}
