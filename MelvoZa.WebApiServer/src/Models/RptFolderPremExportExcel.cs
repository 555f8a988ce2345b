/*
 * Exports folder permissions to an .xls sheet, with localized captions in row 0 and one row per
 * view model, covering only the columns listed in arrShowColumns. The static RenderDataToExcel
 * builds the workbook into a MemoryStream, rewinds it and returns it. The instance overload with a
 * file name calls it and copies the bytes into that file. Exactly five column names are
 * recognized, case-sensitively. Other names create no cells, and because nColCount moves only on a
 * match, the remaining columns shift left together in header and body. All cell values are text
 * from Convert.ToString, which turns null into an empty string.
 */
using MelvoZa.Package.Log;
using MelvoZa.Report.Executor;
using MelvoZa.Website;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.IO;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 文件夹权限报表导出功能相关功能
    /// </summary>
    public class RptFolderPremExportExcel
    {
        /// <summary>
        /// Writes the export to FileName, creating the file or replacing an existing one.
        /// </summary>
        public void RenderDataToExcel(List<RptFolderPermGetCurFolderPermissionResultViewModel> FolderPermList, string FileName, string[] arrShowColumns)
        {
            // The cast is valid because the static overload always returns a MemoryStream.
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
        public static Stream RenderDataToExcel(List<RptFolderPermGetCurFolderPermissionResultViewModel> FolderPermList, string[] arrShowColumns)
        {
            // Logs entry into the export through the application's LogManager.
            LogManager.Info("进入RenderDataToExcel");
            //1.构造工作簿，工作表
            var workbook = new HSSFWorkbook();
            var ms = new MemoryStream();
            var sheet = workbook.CreateSheet("Sheet1");

            //2.构造表头数据行，填充数据
            var dataRow = sheet.CreateRow(0);
            // Counts only recognized columns, so the header and body cell indexes agree even when
            // arrShowColumns contains unknown names.
            var nColCount = 0;
            for (var i = 0; i < arrShowColumns.Length; i++)
            {
                var colName = arrShowColumns[i];
                // The captions come from SR keys; "dirPath", for example, shows the text of
                // "RptUserPrem_dirPath".
                switch (colName)
                {
                    case "dirPath":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptUserPrem_dirPath"));
                        nColCount++;
                        break;
                    case "memberName":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptFolderPrem_memberName"));
                        nColCount++;
                        break;
                    case "userName":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptUserName_userName"));
                        nColCount++;
                        break;
                    case "permisionName":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptUserPrem_PremCateName"));
                        nColCount++;
                        break;
                    case "validTime":
                        dataRow.CreateCell(nColCount).SetCellValue(SR.GetString("RptUserPrem_validTime"));
                        nColCount++;
                        break;
                    default:
                        break;
                }
            }

            //3.填充行数据
            int rowIndex = 1;

            // Each view model becomes one sheet row, starting at row 1; an empty list gives a
            // sheet with only the header.
            foreach (var item in FolderPermList)
            {
                dataRow = sheet.CreateRow(rowIndex);
                nColCount = 0;
                object value;
                for (var i = 0; i < arrShowColumns.Length; i++)
                {
                    // This switch must recognize the same names as the header switch above, or a
                    // body cell would sit under the wrong caption.
                    switch (arrShowColumns[i])
                    {
                        case "dirPath":
                            value = item.DirPath;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "memberName":
                            value = item.MemberName;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "userName":
                            value = item.UserName;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "permisionName":
                            value = item.PermisionName;
                            dataRow.CreateCell(nColCount).SetCellValue(System.Convert.ToString(value));
                            nColCount++;
                            break;
                        case "validTime":
                            // ValidTime is converted with Convert.ToString, so its text format
                            // follows the property's type and the current culture.
                            value = item.ValidTime;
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
            // Rewinds so whoever reads the returned stream starts at the first byte.
            ms.Position = 0;
            //销毁对象。
            sheet = null;
            dataRow = null;
            workbook = null;
            return ms;
        }
    }
}
