/*
 * Builds an .xls workbook with NPOI from a list of per-user operation counts, showing only the
 * columns named in arrShowColumns and in the order given. The static renderer writes one header
 * row, then one row per list item, and returns a MemoryStream rewound to position 0. The instance
 * method calls it and copies the bytes to a file. The header loop and the data loop must recognise
 * the same column names, because each one moves the cell index only on a known name and skips
 * unknown names.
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
using MelvoZa.Document;
namespace MelvoZa.WebApiServer.Models
{
    public class RptUserOperationExportExcel
    {
        /// <summary>
        /// Creates FileName, or truncates it if it exists, and writes the whole rendered workbook
        /// into it. The cast to MemoryStream holds because the static overload returns the
        /// MemoryStream it built. ToArray copies the full content whatever the stream's Position
        /// is.
        /// </summary>
        public void RenderDataToExcel(List<IEDoc2UserOptCount> userOptCountList, string FileName, string[] arrShowColumns)
        {
         
            MemoryStream ms = (MemoryStream)RenderDataToExcel(userOptCountList, arrShowColumns);
            FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            byte[] data = ms.ToArray();
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
            data = null;
            ms = null;
            fs = null;
        }
        public static Stream RenderDataToExcel(List<IEDoc2UserOptCount> userOptCountList, string[] arrShowColumns)
        {
            // HSSF writes the legacy binary .xls format, whose sheets hold at most 65,536 rows, so
            // the header row plus one row per list item must fit within that limit.
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            ISheet sheet = workbook.CreateSheet("Sheet1");

            IRow rowHead = sheet.CreateRow(0);

            // iCount is the next free column and rises only when a name matches a case. Example:
            // ["userName", "foo", "sharedCount"] puts headers in columns 0 and 1 and writes
            // nothing for "foo".
            int iCount = 0;
            for (int i = 0; i < arrShowColumns.Length; i++)
            {
                string str = arrShowColumns[i];

                // Names are matched exactly and case-sensitively, and a name repeated in
                // arrShowColumns produces a repeated column.
                switch (str)
                {
                    case ("userName"):
                        // Each header cell holds the string SR.GetString returns for that column's
                        // key. The label therefore depends on that lookup, not on the text in
                        // arrShowColumns.
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("loginUserLoginName"));
                        iCount++;
                        break;
                    case ("createFileCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_CreateFileCount"));
                        iCount++;
                        break;
                    case ("createFolderCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_CreateFolderCount"));
                        iCount++;
                        break;
                    case ("downloadFileCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_DownloadFileCount"));
                        iCount++;
                        break;
                    case ("previewFileCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_PreviewFileCount"));
                        iCount++;
                        break;
                    case ("updateFileCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_UpdateFileCount"));
                        iCount++;
                        break;
                     case ("commentFileCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_CommentFileCount"));
                        iCount++;
                        break;
                    case ("sharedCount"):                       
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_ShareCount"));
                        iCount++;
                        break;
                    case ("outgoingCount"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_OutgoingCount"));
                        iCount++;
                        break;
                    case ("collectCount"):

                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("RptOpt_CollectCount"));
                        iCount++;

                        break;
                    // An unknown name adds no header cell and leaves iCount unchanged, which
                    // mirrors the default case in the data loop.
                    default:

                        break;
                }
               
            }

        
            // Data rows start at index 1 because row 0 holds the headers. An empty list yields a
            // workbook with only the header row.
            int iDataRow = 1;

            foreach (IEDoc2UserOptCount userOptCount in userOptCountList)
            {
                IRow rowData = sheet.CreateRow(iDataRow);
                // iCount is reset for each row, so a given column name lands in the same column
                // index as its header on every row.
                iCount = 0;
                // The user name is read up front and again in its case. Each later case overwrites objCellValue,
                // which is fine because every case sets its value before use.
                Object objCellValue = userOptCount.UserName;
                for (int i = 0; i < arrShowColumns.Length; i++)
                {  
                    switch (arrShowColumns[i])
                    {
                        case ("userName"):                      
                             objCellValue = userOptCount.UserName;
                             // The user name is written as text. UserName must be non-null, since
                             // calling ToString on a null objCellValue throws.
                             rowData.CreateCell(iCount).SetCellValue(objCellValue.ToString());
                             iCount++;
                            break;
                        case ("createFileCount"):
                             objCellValue = userOptCount.CreateFileCount;                         
                             rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("createFolderCount"):
                             objCellValue = userOptCount.CreateFolderCount;
                             rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("downloadFileCount"):                            
                             objCellValue = userOptCount.DownloadFileCount;
                                   rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("previewFileCount"):                        
                             objCellValue = userOptCount.PreviewFileCount;
                             rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("updateFileCount"):
                             objCellValue = userOptCount.UpdateFileCount;
                              rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("commentFileCount"):

                             objCellValue = userOptCount.CommentFileCount;
                              rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("sharedCount"):

                             objCellValue = userOptCount.SharedCount;
                              rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("outgoingCount"):

                             objCellValue = userOptCount.OutgoingCount;
                             rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                             iCount++;
                            break;
                        case ("collectCount"):                         
                            objCellValue = userOptCount.CollectCount;
                            rowData.CreateCell(iCount).SetCellValue(Convert.ToDouble(objCellValue));
                            iCount++;
                            break;
                        default:

                            break;
                    }                   
                }
               
                iDataRow += 1;

            }
            // The workbook is serialised into ms only at this point, after every row is built, so
            // later changes to the sheet would not reach the stream.
            workbook.Write(ms);

            ms.Flush();
            // Rewinding lets the caller read from the first byte. Without it, a read would start
            // at the end of the stream and return nothing.
            ms.Position = 0;
            sheet = null;
            rowHead = null;
            workbook = null;
            return ms;
        }
    }
}
