/*
 * Exports metadata counts per metadata type to an .xls sheet, with localized captions in row 0 and
 * one row per view model. The static _RenderDataToExcel builds the workbook into a rewound
 * MemoryStream, and the instance RenderDataToExcel copies that stream's bytes into a file. Only
 * "MetaDataType", "FolderNum" and "FileNum" are recognized, case-sensitively. Other names are
 * skipped in both header and body, and nColCount advances only on a match, so the columns stay
 * aligned. Values, including the counts, are written as text through Convert.ToString.
 */
using MelvoZa.Website.WebControls;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.IO;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 元数据统计报表导出功能相关功能
    /// </summary>
    public class RptMetaDataExportExcel
    {
        public void RenderDataToExcel(List<RptMetaDataFolderFileMetaDataNumViewModel> FolderFileMetdata, string FileName, string[] arrShowColumns)
        {
            // The cast holds because _RenderDataToExcel always returns a MemoryStream.
            var ms = _RenderDataToExcel(FolderFileMetdata, arrShowColumns) as MemoryStream;
            // FileMode.Create truncates an existing file before the bytes are written.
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
        public static Stream _RenderDataToExcel(List<RptMetaDataFolderFileMetaDataNumViewModel> FileUpdateList, string[] arrShowColumns)
        {
            //1.构造工作簿，工作表
            var workbook = new HSSFWorkbook();
            var ms = new MemoryStream();
            var sheet = workbook.CreateSheet("Sheet1");

            //2.构造表头数据行，填充数据
            var dataRow = sheet.CreateRow(0);
            // Tracks the next cell index separately from i so that unknown names leave no empty
            // column.
            var nColCount = 0;
            for (var i = 0; i < arrShowColumns.Length; i++)
            {
                var colName = arrShowColumns[i];
                switch (colName)
                {
                    case "MetaDataType":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("RptMetaData_MetaDataType"));
                        nColCount++;
                        break;
                    case "FolderNum":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("RptMetaData_FolderNum"));
                        nColCount++;
                        break;
                    case "FileNum":
                        dataRow.CreateCell(nColCount).SetCellValue(MelvoZa.Website.SR.GetString("RptMetaData_FileNum"));
                        nColCount++;
                        break;
                    default:
                        break;
                }
            }

            //3.填充行数据
            int rowIndex = 1;

            // Each view model becomes one row from row 1 on; an empty list gives a header-only
            // sheet.
            foreach (var item in FileUpdateList)
            {
                dataRow = sheet.CreateRow(rowIndex);
                nColCount = 0;
                object value;
                for (var i = 0; i < arrShowColumns.Length; i++)
                {
                    switch (arrShowColumns[i])
                    {
                        case "MetaDataType":
                            value = item.MetaDataType;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "FolderNum":
                            value = item.FolderNum;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "FileNum":
                            // Numeric counts end up in text cells, so spreadsheet formulas see
                            // them as strings.
                            value = item.FileNum;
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
            // Rewinds the stream so the caller reads it from the beginning.
            ms.Position = 0;
            //销毁对象。
            sheet = null;
            dataRow = null;
            workbook = null;
            return ms;
        }
    }
}
