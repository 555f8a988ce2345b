/*
 * Renders each user's personal space usage, given as one string-keyed dictionary per user, to a
 * single-sheet .xls workbook. As in the other report exports, arrShowColumns selects and orders
 * the columns. Used space and the space limit become readable text through two different
 * formatters, HumanReadableFilesize and GetFolderSize, and useRateCalculate turns the pair into a
 * percentage. RenderDataToExcel(list, columns) builds the rewound stream, and the other two public
 * methods wrap it, one writing a file and one returning the stream.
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
using MelvoZa.Website;

namespace MelvoZa.WebApiServer.Models
{
    public class RptUserPersonalSizeExcel
    {
        /// <summary>
        /// Creates FileName, or truncates it if it exists, and writes the whole workbook into it.
        /// The cast holds because RenderDataToExcel returns a MemoryStream.
        /// </summary>
        public void RenderDataToExcel(List<Dictionary<string, object>> listUserPersonalSpaceSize, string FileName, string[] arrShowColumns)
        {

            MemoryStream ms = (MemoryStream)RenderDataToExcel(listUserPersonalSpaceSize, arrShowColumns);
            FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            byte[] data = ms.ToArray();
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
            data = null;
            ms = null;
            fs = null;
        }
        /// <summary>
        /// Returns the rendered stream, positioned at 0, without touching the file system.
        /// </summary>
        public MemoryStream RenderDataToStream(List<Dictionary<string, object>> listUserPersonalSpaceSize, string FileName, string[] arrShowColumns)
        {

            MemoryStream ms = (MemoryStream)RenderDataToExcel(listUserPersonalSpaceSize, arrShowColumns);
            return ms;
        }
        public Stream RenderDataToExcel(List<Dictionary<string, object>> listUserPersonalSpaceSize, string[] arrShowColumns)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            ISheet sheet = workbook.CreateSheet("Sheet1");
          
            IRow rowHead = sheet.CreateRow(0);

            int iCount = 0;
            for (int i = 0; i < arrShowColumns.Length; i++)
            {
                string str = arrShowColumns[i];
                switch (str)
                {
                    case ("userName"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("loginUserLoginName"));
                        iCount++;
                        break;
                    case ("deptName"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("department"));
                        iCount++;
                        break;
                    case ("userState"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("folderBasicInfo_state"));
                        iCount++;
                        break;
                    case ("folderMaxFolderSize"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("storageSpace"));
                        iCount++;
                        break;
                    case ("folderSize"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("usedSpace"));
                        iCount++;
                        break;
                    case ("usageRate"):
                        rowHead.CreateCell(iCount).SetCellValue(MelvoZa.Website.SR.GetString("spaceUtilization"));
                        iCount++;


                        break;
                    default:

                        break;
                }
               
            }

            
            int iDataRow = 1;
            // Each dictionary must contain userRealName and userLoginName, plus the key of every
            // requested data column. The indexer throws KeyNotFoundException for a missing key.
            foreach (Dictionary<string, object> userSpaceSize in listUserPersonalSpaceSize)
            {
                IRow rowData = sheet.CreateRow(iDataRow);
                iCount = 0;
                object objCellValue;
                // object.Equals compares strings by value, so the cell is empty only when both
                // names are exactly "". Otherwise the text is the real name followed by the login
                // name in brackets. "Admin" and "admin" give "Admin(admin)"; a null or empty part
                // leaves its place blank, as in "(admin)".
                if (object.Equals(userSpaceSize["userRealName"], "") && object.Equals(userSpaceSize["userLoginName"], ""))
                {
                    objCellValue = null;
                }
                else
                {
                    objCellValue = userSpaceSize["userRealName"]?.ToString() + "(" + userSpaceSize["userLoginName"]?.ToString() + ")";
                }
                // objCellValue is reused by later cases, so the user name is kept apart for the
                // userName case wherever it stands in arrShowColumns.
                object userNameValue = objCellValue;
                for (int i = 0; i < arrShowColumns.Length; i++)
                {
                    switch (arrShowColumns[i])
                    {
                        case ("userName"):
                            rowData.CreateCell(iCount).SetCellValue(userNameValue != null ? userNameValue.ToString() : string.Empty);
                            iCount++;
                            break;
                        case ("deptName"):
                            objCellValue = userSpaceSize["deptName"];
                            rowData.CreateCell(iCount).SetCellValue(objCellValue != null ? objCellValue.ToString() : string.Empty);
                            iCount++;
                            break;
                        case ("userState"):
                            objCellValue = userSpaceSize["userState"];
                            rowData.CreateCell(iCount).SetCellValue(objCellValue != null ? objCellValue.ToString() : string.Empty);
                            iCount++;
                            break;
                        case ("folderSize"):
                            string folderSize = userSpaceSize["folderSize"] != null ? userSpaceSize["folderSize"].ToString() : "0";
                            var folderSizeDouble = Convert.ToDouble(folderSize);
                            objCellValue = HumanReadableFilesize(folderSizeDouble);
                            rowData.CreateCell(iCount).SetCellValue(objCellValue.ToString());
                            iCount++;
                            break;
                        case ("folderMaxFolderSize"):
                            string folderMaxFolderSize = userSpaceSize["folderMaxFolderSize"] != null ? userSpaceSize["folderMaxFolderSize"].ToString() : "0";
                            // Convert.ToInt64 requires the limit to be an integer string. The
                            // value is then widened to decimal for GetFolderSize, which puts a
                            // space before the unit.
                            var folderMaxFolderSizeLong = Convert.ToInt64(folderMaxFolderSize);
                            objCellValue = GetFolderSize(folderMaxFolderSizeLong);
                            rowData.CreateCell(iCount).SetCellValue(objCellValue.ToString());
                            iCount++;
                            break;
                        case ("usageRate"):
                            string bili = "";
                            // A limit of 0 leaves the rate cell empty, which avoids dividing by
                            // zero. A null folderMaxFolderSize is treated as "0", as it is
                            // above.
                            if ((userSpaceSize["folderMaxFolderSize"]?.ToString() ?? "0") != "0")
                            {
                                bili = useRateCalculate(Convert.ToDouble(userSpaceSize["folderSize"]), Convert.ToDouble(userSpaceSize["folderMaxFolderSize"]));
                            }
                            else
                            {
                                bili = "";
                            }

                            rowData.CreateCell(iCount).SetCellValue(bili);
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
            ms.Position = 0;
            sheet = null;
            rowHead = null;
            workbook = null;
            return ms;
        }
        /// <summary>
        /// Returns use/max as a percentage string rounded to one decimal. Positive usage at or
        /// below a 0.001 share is shown as "0.1%", so it never reads as zero. Larger shares are
        /// multiplied by 100, rounded and capped at "100%". Example: use 256, max 1024 gives 0.25,
        /// then 25, then "25%". Zero or negative usage gives "0%".
        /// </summary>
        private string useRateCalculate(double use, double max)
        {

            if (use > 0)
            {
                double n0 = use / max;
                if (n0 <= 0.001)
                {
                    return "0.1%";
                }
                if (use == 0)
                {
                    return "0%";
                }

                n0 *= 100;
                n0 = Math.Round(n0, 1);
                //限制利用率最大100%，系统可能统计数据有误导致利用率超过100%
                if (n0 > 100)
                {
                    return "100%";
                }
                return n0 + "%";
            }
            else
            {
                return "0%";
            }
        }
        /// <summary>
        /// Divides by 1024 until the value drops below 1024, counting the steps to pick the unit.
        /// It then rounds to a whole number with Math.Round's round-to-even rule and adds no space.
        /// Example: 5,000,000 becomes 4882.8 and then 4.77 after two steps, giving "5MB". Values
        /// under 1024 stay in Bytes.
        /// </summary>
        private string HumanReadableFilesize(double size)
        {
            string[] units = new string[] { "Bytes", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            return Math.Round(size) + units[i];
        }
        /// <summary>
        /// Divides by 1024 while the value exceeds 900, so the unit changes as soon as the value
        /// passes 900 rather than at 1024. The decimal text is then cut, not rounded, to two digits
        /// after the point. Example: 1000 becomes 0.9765625 after one step, giving "0.97 KB". A
        /// step count with no matching case returns an empty string.
        /// </summary>
        public string GetFolderSize(decimal size)
        {
            int count = 0;
            while (size > 900)
            {
                size /= 1024;
                count++;
            }
            var str = size + "";
            // Keeps at most the point and the two characters after it, never reading past the end
            // of the string. A value with no point is kept whole.
            var sizeDouble = $"{str.Substring(0, str.IndexOf(".") > -1 ? Math.Min(str.IndexOf(".") + 3, str.Length) : str.Length)}";
            string t = "";
            switch (count)
            {
                case 0:
                    t = sizeDouble + " Bytes";
                    break;
                case 1:
                    t = sizeDouble + " KB";
                    break;
                case 2:
                    t = sizeDouble + " MB";
                    break;
                case 3:
                    t = sizeDouble + " GB";
                    break;
                case 4:
                    t = sizeDouble + " TB";
                    break;
                case 5:
                    t = sizeDouble + " EB";
                    break;
            }
            return t;
        }
        /// <summary>
        /// Keeps the integer part and floors the fractional part to s digits. Example: 3.14159 with
        /// s = 2 gives 3 + 14/100 = 3.14.
        /// </summary>
        public decimal ToFixed(decimal d, int s)
        {
            decimal scale = Convert.ToDecimal(Math.Pow(10, s));
            return Math.Truncate(d) + Math.Floor((d - Math.Truncate(d)) * scale) / scale;
        }
    }
}
