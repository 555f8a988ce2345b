/*
 * Exports file-update statistics to an .xls sheet, with a localized header row and one row per
 * view model, limited to the columns named in arrShowColumns. The static _RenderDataToExcel builds
 * the workbook into a rewound MemoryStream, and RenderDataToExcel calls it and copies the bytes
 * into a file. Column names are matched exactly and case-sensitively against four known keys.
 * Unknown names produce no header cell and no body cell, and nColCount advances only on a match,
 * so known columns stay packed and aligned. Every value is written as text through
 * Convert.ToString, which turns null into an empty string.
 */
using MelvoZa.Website;
using MelvoZa.Website.WebControls;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.IO;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 文件更新统计报表导出功能相关功能
    /// </summary>
    public class RptFileUpdateCountExportExcel
    {
        public void RenderDataToExcel(List<RptFileUpdateFileUpdateAndPathResultViewModel> FileUpdateList, string FileName, string[] arrShowColumns)
        {
            // The cast succeeds because _RenderDataToExcel always returns a MemoryStream.
            var ms = _RenderDataToExcel(FileUpdateList, arrShowColumns) as MemoryStream;
            // FileMode.Create overwrites an existing file or creates a new one.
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
        public static Stream _RenderDataToExcel(List<RptFileUpdateFileUpdateAndPathResultViewModel> FileUpdateList, string[] arrShowColumns)
        {
            //1.构造工作簿，工作表
            var workbook = new HSSFWorkbook();
            var ms = new MemoryStream();
            var sheet = workbook.CreateSheet("Sheet1");

            //2.构造表头数据行，填充数据
            var dataRow = sheet.CreateRow(0);
            // Kept separate from i so that skipped names leave no gaps; for example, columns
            // ["fileName","x","updateCount"] fill cells 0 and 1.
            var nColCount = 0;
            for (var i = 0; i < arrShowColumns.Length; i++)
            {
                var colName = arrShowColumns[i];
                // The header captions come from SR keys, and the body switch below must list the
                // same names in the same way, or header and body columns drift apart.
                switch (colName)
                {
                    case "fileName":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptFileName"));
                        nColCount++;
                        break;
                    case "updateCount":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptFileUpdate_updateCount"));
                        nColCount++;
                        break;
                    case "resentModifPerson":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptFileUpdate_resentModifPerson"));
                        nColCount++;
                        break;
                    case "resentModifTime":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptFileUpdate_resentModifTime"));
                        nColCount++;
                        break;
                    default:
                        break;
                }
            }

            //3.填充行数据
            int rowIndex = 1;

            foreach (var item in FileUpdateList)
            {
                // One sheet row per list item, starting at row 1 below the header; an empty list
                // gives a header-only sheet.
                dataRow = sheet.CreateRow(rowIndex);
                nColCount = 0;
                object value;
                for (var i = 0; i < arrShowColumns.Length; i++)
                {
                    switch (arrShowColumns[i])
                    {
                        case "fileName":
                            value = item.FileName;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "updateCount":
                            value = item.UpdateCount;
                            // The count is stored as a text cell, not a number.
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "resentModifPerson":
                            value = item.ResentModifPerson;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "resentModifTime":
                            value = item.ResentModifTime;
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
            // Rewinds so the caller reads the returned stream from the start.
            ms.Position = 0;
            //销毁对象。
            sheet = null;
            dataRow = null;
            workbook = null;
            return ms;
        }
    }
}
