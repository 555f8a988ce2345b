/*
 * Exports folder-permission records, given as dictionaries, to an .xls sheet with a localized
 * header row and one row per dictionary. The static RenderDataToExcel(list, columns) builds the
 * workbook into a rewound MemoryStream. The instance overload with a file name calls it and copies
 * the bytes into that file. Only the five known column names are exported; any other name is
 * skipped in both header and body. Because nColCount advances only on a match, header cells and
 * body cells stay aligned. Every selected column reads its value by the same key from each
 * dictionary, so a missing key throws KeyNotFoundException.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.IO;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 文件夹权限记录报表导出功能相关功能
    /// </summary>
    public class RptFolderPermissionsRecordExportExcel
    {
        public void RenderDataToExcel(List<Dictionary<string, object>> permFolderList, string FileName, string[] arrShowColumns)
        {
            // Resolves to the static two-argument overload, which always returns a MemoryStream,
            // so the cast succeeds.
            var ms = RenderDataToExcel(permFolderList, arrShowColumns) as MemoryStream;
            // FileMode.Create replaces any existing file at FileName.
            var stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);

            var bytes = ms.ToArray();
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            stream.Close();
            bytes = null;
            ms = null;
            stream = null;
        }
        //举反三写导出excel的文件。
        public static Stream RenderDataToExcel(List<Dictionary<string, object>> permFolderList, string[] arrShowColumns)
        {
            //1.构造工作簿，工作表
            var workbook = new HSSFWorkbook();
            var ms = new MemoryStream();
            var sheet = workbook.CreateSheet("Sheet1");

            //2.构造表头数据行，填充数据
            var dataRow = sheet.CreateRow(0);
            // Counts only recognized columns, so an unknown name in arrShowColumns leaves no empty
            // column.
            var nColCount = 0;
            for (var i = 0; i < arrShowColumns.Length; i++)
            {
                var colName = arrShowColumns[i];
                // Captions use SR keys that differ from the column names; for example,
                // "memberName" is shown with the text of "Org_QueryConditionAreaTitle_User".
                switch (colName)
                {
                    case "folderPathName":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("RptFolderName"));
                        nColCount++;
                        break;
                    case "memberName":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("Org_QueryConditionAreaTitle_User"));
                        nColCount++;
                        break;
                    case "userName":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("userGroup"));
                        nColCount++;
                        break;
                    case "permCateName":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("pi_admin_perm_cate_name"));
                        nColCount++;
                        break;
                    case "expiredTime":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("folderSceurityPolicyTimeRange"));
                        nColCount++;
                        break;
                    default:
                        break;
                }
            }

            //3.填充行数据
            int rowIndex = 1;

            // Each dictionary becomes one row, starting at row 1; an empty list yields only the
            // header.
            foreach (var item in permFolderList)
            {
                dataRow = sheet.CreateRow(rowIndex);
                nColCount = 0;
                object value;
                for (var i = 0; i < arrShowColumns.Length; i++)
                {
                    switch (arrShowColumns[i])
                    {
                        case "folderPathName":
                            // Each dictionary must contain the key of every selected column;
                            // Convert.ToString turns a null value into an empty cell.
                            value = item["folderPathName"];
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "memberName":
                            value = item["memberName"];
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "userName":
                            value = item["userName"];
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "permCateName":
                            value = item["permCateName"];
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "expiredTime":
                            // expiredTime is written with Convert.ToString of whatever object the
                            // dictionary holds, so its text format depends on that object's type.
                            value = item["expiredTime"];
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        default:
                            break;
                    }
                }
                rowIndex++;
            }
            //导出数据
            workbook.Write(ms);
            ms.Flush();
            // Rewinds the stream so the caller can read it from the beginning.
            ms.Position = 0;
            //销毁对象。
            sheet = null;
            dataRow = null;
            workbook = null;
            return ms;
        }
    }
}
