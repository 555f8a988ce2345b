/*
 * Exports folder permission details to an .xls sheet in which each column entry is either the
 * folder-path caption or a "caption:categoryId" pair. The header shows the text before the first
 * colon. In the body, the path column gets FolderPath, and every other column gets the personNames
 * of the first FolderPagerModelList entry whose PerimCateId matches the id after the last colon.
 * The static method returns a rewound MemoryStream, and the instance overload writes those bytes
 * to a file.
 */
using MelvoZa.Report.Executor;
using MelvoZa.Website;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.IO;
using System.Linq;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 文件夹权限明细报表导出功能相关功能
    /// </summary>
    public class RptFolderPrem2ExportExcel
    {
        public void RenderDataToExcel(System.Collections.Generic.List<RptFolderPermGetCurFolderPermissionWithDetailViewModel> FolderPermList, string FileName, string[] arrShowColumns)
        {
            // The static overload always returns a MemoryStream, so this cast succeeds.
            var ms = RenderDataToExcel(FolderPermList, arrShowColumns) as MemoryStream;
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
        public static Stream RenderDataToExcel(System.Collections.Generic.List<RptFolderPermGetCurFolderPermissionWithDetailViewModel> FolderPermList, string[] arrShowColumns)
        {
            //1.构造工作簿，工作表
            var workbook = new HSSFWorkbook();
            var ms = new MemoryStream();
            var sheet = workbook.CreateSheet("Sheet1");

            //2.构造表头数据行，填充数据
            var dataRow = sheet.CreateRow(0);
            var nColCount = 0;
            for (var i = 0; i < arrShowColumns.Length; i++)
            {
                // Every entry produces a header cell, unlike the other exporters; for example,
                // "Read:3" shows "Read", and an entry without a colon is shown whole.
                dataRow.CreateCell(nColCount).SetCellValue(arrShowColumns[i].Split(':').First());
                nColCount++;
            }
            //3.填充行数据
            int rowIndex = 1;

            foreach (var item in FolderPermList)
            {
                dataRow = sheet.CreateRow(rowIndex);
                nColCount = 0;
                for (int i = 0; i < arrShowColumns.Length; i++)
                {
                    // The path column is recognized only when the whole entry equals the localized
                    // "RptUserPrem_dirPath" text, so it must carry no ":id" suffix.
                    if (arrShowColumns[i] == SR.GetString("RptUserPrem_dirPath"))
                    {
                        // Convert.ToString writes a null FolderPath as an empty cell.
                        dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(item.FolderPath));
                        nColCount++;
                    }
                    else
                    {
                        // The first entry whose PerimCateId matches the part after the last colon fills
                        // the cell; with no match the cell is left empty, so every column gets one cell.
                        var cateId = arrShowColumns[i].Split(':').Last();
                        // For example, "Read:3" fills the cell with the personNames of the first
                        // entry whose PerimCateId prints as "3".
                        var names = item.FolderPagerModelList
                            .Where(x => x.PerimCateId.ToString() == cateId)
                            .Select(x => System.Convert.ToString(x.personNames))
                            .FirstOrDefault();
                        dataRow.CreateCell(nColCount).SetCellValue(names ?? string.Empty);
                        nColCount++;
                    }
                }
                rowIndex++;
            }
            //导出数据
            workbook.Write(ms);
            ms.Flush();
            // Rewinds the stream so the caller reads the workbook from the start.
            ms.Position = 0;
            //销毁对象。
            sheet = null;
            dataRow = null;
            workbook = null;
            return ms;
        }
    }
}
