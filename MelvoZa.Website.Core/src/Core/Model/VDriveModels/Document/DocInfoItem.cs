/*
 * Mirrors the library's DocInfo.DocInfoItem as a plain class. Parser copies its four string fields
 * one to one, and DocListInfo.Parse calls it for each info item.
 */
using MelvoZa.Document;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class DocInfoItem
    {
        public string DataType { get; set; }

        public string Name { get; set; }

        public string Remark { get; set; }

        public string Title { get; set; }

        internal static DocInfoItem Parser(DocInfo.DocInfoItem item)
        {
            return new DocInfoItem
            {
                DataType = item.DataType,
                Name = item.Name,
                Remark = item.Remark,
                Title = item.Title
            };
        }
    }
}
