/*
 * Exports folder permission entries to a single-sheet .xls workbook through NPOI, following the
 * same layout rules as the operation report. arrShowColumns picks and orders the columns, unknown
 * names are skipped in both the header and data loops, and row 0 holds the headers. The file
 * overload renders to a rewound MemoryStream and copies its bytes to FileName. Every data cell is
 * written as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using System.Data;

using System.Data.Common;
namespace MelvoZa.WebApiServer.Models
{
    public class RptUserPermExportExcel
    {
        /// <summary>
        /// Creates FileName, or truncates it if it exists, and writes the whole rendered workbook
        /// into it. The cast holds because the static overload returns its MemoryStream.
        /// </summary>
        public void RenderDataToExcel(List<Website.WebControls.RptUserPermManagerGetCurFolderPermissionResultViewModel> FolderPermList, string FileName, string[] arrShowColumns)
        {

            MemoryStream ms = (MemoryStream)RenderDataToExcel(FolderPermList, arrShowColumns);
            FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            byte[] data = ms.ToArray();
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
            data = null;
            ms = null;
            fs = null;
        }
        public static Stream RenderDataToExcel(List<Website.WebControls.RptUserPermManagerGetCurFolderPermissionResultViewModel> FolderPermList, string[] arrShowColumns)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            ISheet sheet = workbook.CreateSheet("Sheet1");

            IRow rowHead = sheet.CreateRow(0);

            // iCount advances only for recognised names, which keeps header and data columns
            // aligned. Example: ["dirPath", "x", "validTime"] fills columns 0 and 1.
            int iCount = 0;
            for (int i = 0; i < arrShowColumns.Length; i++)
            {
                string str = arrShowColumns[i];
                switch (str)
                {
                    case ("userName"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptUserName_userName"));
                        iCount++;
                        break;
                    case ("dirPath"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptUserPrem_dirPath"));
                        iCount++;
                        break;
                    // The column name is matched as the exact string "permisionName". Any other
                    // spelling drops the column.
                    case ("permisionName"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptUserPrem_PremCateName"));
                        iCount++;
                        break;
                    case ("validTime"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptUserPrem_validTime"));
                        iCount++;
                        break;
                    default:

                        break;
                }
            }


            int iDataRow = 1;

            foreach (Website.WebControls.RptUserPermManagerGetCurFolderPermissionResultViewModel folderPerm in FolderPermList)
            {
                IRow rowData = sheet.CreateRow(iDataRow);
                iCount = 0;
                // It is declared without a value, and every recognised case assigns it before
                // reading it.
                object objCellValue;
                for (int i = 0; i < arrShowColumns.Length; i++)
                {
                    switch (arrShowColumns[i])
                    {
                        case ("userName"):
                            objCellValue = folderPerm.UserName;
                            // Convert.ToString turns a null field into an empty string, so a
                            // missing value gives an empty cell rather than an exception.
                            rowData.CreateCell(iCount).SetCellValue(Convert.ToString(objCellValue));
                            iCount++;
                            break;
                        case ("dirPath"):
                            objCellValue = folderPerm.DirPath;
                            rowData.CreateCell(iCount).SetCellValue(Convert.ToString(objCellValue));
                            iCount++;
                            break;
                        case ("permisionName"):
                            objCellValue = folderPerm.PermisionName;                          

                            rowData.CreateCell(iCount).SetCellValue(Convert.ToString(objCellValue));
                            iCount++;
                            break;
                        case ("validTime"):
                            objCellValue = folderPerm.ValidTime;
                            // ValidTime goes through Convert.ToString, so the cell holds the
                            // value's default text form rather than a numeric or date cell.
                            rowData.CreateCell(iCount).SetCellValue(Convert.ToString(objCellValue));
                            iCount++;
                            break;
                        default:

                            break;
                    }
                }

                iDataRow += 1;

            }
            workbook.Write(ms);

            ms.Flush();
            // Rewound so the caller reads the workbook from its first byte.
            ms.Position = 0;
            sheet = null;
            rowHead = null;
            workbook = null;
            return ms;
        }
    }
}
